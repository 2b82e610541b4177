/*
 * Parses currency text as decimal with NumberStyles.Any, which allows symbols, grouping and signs,
 * in the current culture.
 */
using System.Globalization;

namespace Brineria.Game.IAP {
	public static class CurrencyUtils {
		public static bool TryParse(string text, out decimal value) {
			return decimal.TryParse(text, NumberStyles.Any, null, out value);
		}

		public static decimal Parse(string text) {
			return decimal.Parse(text, NumberStyles.Any);
		}
	}
}

/*
 * Formats log text with the invariant culture. Without arguments the format string comes back
 * unparsed, so stray braces in it cannot throw.
 */
using System.Globalization;

namespace Brineria.Serialization.Json
{
	/// <summary>
	/// Formats log lines.
	/// </summary>
	public static class XLog
	{
		public static string Message(string format, params object[] args)
		{
			return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
		}
	}
}

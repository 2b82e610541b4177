using BRARIMEX;

namespace Brineria.Game
{
	public static class GameUtils
	{
		/// <summary>
		/// The chance (in percent) raised by the item's delta, at most 100.
		/// </summary>
		public static int CalculateChanceByItemDelta(int chance, int itemDelta)
		{
			return BRARIMEXMath.Min(100, chance + itemDelta);
		}
	}
}

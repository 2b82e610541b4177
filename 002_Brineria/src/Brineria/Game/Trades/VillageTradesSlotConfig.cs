using BRARIMEX;

namespace Brineria.Game.Trades
{
	/// <summary>
	/// How many village trade slots are open from a player level on.
	/// </summary>
	public struct VillageTradesSlotConfig
	{
		public int level;
		public RangeInt32 count;
	}
}

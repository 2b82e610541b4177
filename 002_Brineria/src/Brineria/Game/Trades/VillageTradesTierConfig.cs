using BRARIMEX.Collections;

namespace Brineria.Game.Trades
{
	/// <summary>
	/// From a player level on, the most items of each tier (maxCount[tier]) a village order asks.
	/// </summary>
	public class VillageTradesTierConfig
	{
		public int level;
		public DynamicArray<int> maxCount;
	}
}

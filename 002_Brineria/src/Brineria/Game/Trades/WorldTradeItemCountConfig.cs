namespace Brineria.Game.Trades
{
	/// <summary>
	/// The item count bound (exclusive) of a world trade for a kind and tier of item.
	/// </summary>
	public class WorldTradeItemCountConfig
	{
		public WorldTradeItemType type;
		public int tier;
		public int maxCount;
	}
}

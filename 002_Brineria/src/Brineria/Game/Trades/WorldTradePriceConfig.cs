namespace Brineria.Game.Trades
{
	/// <summary>
	/// How far (as a fraction) a world trade's unit price may fall below the item's top sale price.
	/// </summary>
	public class WorldTradePriceConfig
	{
		public WorldTradeItemType type;
		public int tier;
		public float percent;
	}
}

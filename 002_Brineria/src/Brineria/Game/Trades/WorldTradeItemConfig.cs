namespace Brineria.Game.Trades
{
	/// <summary>
	/// How likely a world trade offers an item of this kind.
	/// </summary>
	public class WorldTradeItemConfig : IHaveChance
	{
		public WorldTradeItemType type;

		public float Chance { get; set; }
	}
}

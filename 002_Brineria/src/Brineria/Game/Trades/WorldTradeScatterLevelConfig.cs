namespace Brineria.Game.Trades
{
	/// <summary>
	/// How likely an emulated trader's level lies up to this far from the player's.
	/// </summary>
	public class WorldTradeScatterLevelConfig : IHaveChance
	{
		public int level;

		public float Chance { get; set; }
	}
}

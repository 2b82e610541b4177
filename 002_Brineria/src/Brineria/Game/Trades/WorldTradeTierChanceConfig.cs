/*
 * Pairs an item tier with its chance, as an IHaveChance entry.
 */
namespace Brineria.Game.Trades
{
	public class WorldTradeTierChanceConfig : IHaveChance
	{
		public int tier;

		public float Chance { get; set; }
	}
}

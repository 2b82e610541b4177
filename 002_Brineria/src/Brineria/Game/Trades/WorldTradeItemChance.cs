/*
 * Pairs an item ID with a settable Chance, as IHaveChance requires.
 */
namespace Brineria.Game.Trades
{
	public class WorldTradeItemChance : IHaveChance
	{
		public int itemID;

		public float Chance { get; set; }
	}
}

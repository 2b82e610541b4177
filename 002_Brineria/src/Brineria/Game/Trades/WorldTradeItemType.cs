/*
 * Item kinds that the world trade chance, count and price configs key on.
 */
namespace Brineria.Game.Trades
{
	public enum WorldTradeItemType
	{
		Default,
		Tools,
		Special,
		Night
	}
}

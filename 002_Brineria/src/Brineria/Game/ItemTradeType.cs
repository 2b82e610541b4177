/*
 * Whether an item trade buys or sells; Buy is the zero value.
 */
namespace Brineria.Game
{
	public enum ItemTradeType
	{
		Buy,
		Sell
	}
}

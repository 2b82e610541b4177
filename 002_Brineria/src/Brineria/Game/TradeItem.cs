using Brineria.Game.Jobs;

namespace Brineria.Game
{
	/// <summary>
	/// A trade a trader offers the player: the job that is the deal, whether the player buys or
	/// sells, the reputation it earns with the trader, and how long it takes (seconds).
	/// </summary>
	public struct TradeItem
	{
		public JobEntity trade;
		public ItemTradeType type;
		public float reputation;
		public int tradeTime;
	}
}

namespace Brineria.Game.Trades
{
	/// <summary>
	/// Emitted on the game context when a home trader's trade has come off its cooldown: the
	/// cooldown contract is gone and the trade is offered again.
	/// </summary>
	public struct PlayerHomeTraderTradeReadyEvent
	{
		public PlayerTraderTrade trade;
	}
}

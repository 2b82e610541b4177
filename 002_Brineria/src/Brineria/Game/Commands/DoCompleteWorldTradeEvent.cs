using Brineria.Game.Trades;

namespace Brineria.Game.Commands
{
    /// <summary>
    /// Asks to complete a world market trade.
    /// </summary>
    public struct DoCompleteWorldTradeEvent
    {
        public PlayerTrade trade;
    }
}

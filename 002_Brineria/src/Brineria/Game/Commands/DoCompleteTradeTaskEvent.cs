using Brineria.Game.Trades;

namespace Brineria.Game.Commands
{
    /// <summary>
    /// Asks to complete a village trade task with the given trade.
    /// </summary>
    public struct DoCompleteTradeTaskEvent
    {
        public PlayerTrade trade;
    }
}

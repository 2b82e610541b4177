/*
 * View model for the village trade tasks window. It exposes the active player's village trades and
 * turns confirm, skip and speed-up requests into game events or player service calls.
 */
namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    using Brineria.Game.Commands;
    using Brineria.MVCS;
    using Brineria.Game.Trades;
    using BRARIMEX.Collections;
    using Brineria.Game.UI.Windows;

    public class TradeTaskViewModel : PlayerViewModel
    {
        protected static readonly DynamicArray<PlayerTrade> EmptyTrades = new DynamicArray<PlayerTrade>();

        /// <summary>
        /// Returns the shared empty array when the player, its trades or its village trade list is
        /// null, so callers can read Count without checks.
        /// </summary>
        public DynamicArray<PlayerTrade> AvailableTasks
        {
            get
            {
                var player = GameService.ActivePlayer;
                if (player == null) return EmptyTrades;
                if (player.Trades == null) return EmptyTrades;
                if (player.Trades.ActiveVillageTrades == null) return EmptyTrades;
                return player.Trades.ActiveVillageTrades;
            }
        }

        public void ConfirmTrade(PlayerTrade trade)
        {
            Context.Game.Emit(new DoCompleteTradeTaskEvent
            {
                trade = trade
            });
        }

        public void SkipSpeedupTrade(PlayerTrade trade)
        {
            var playerService = GameService.ActivePlayerService;
            // The speed-up is bought with coins at the skip timer's forcing price. SpeedupSkip
            // runs only if the exchange succeeds.
            var skipPrice = trade.SkipTimer.GetCoinsPriceToForce();

            var deal = Deal.PriceOnly(new GameEntityCount(GameEntity.Coins, skipPrice));
            new Exchange<PlayerTrade>()
                .Deal(deal)
                .Context(trade)
                .Success(context => playerService.SpeedupSkip(context))
                .ResolveNew();
        }

        public void SkipTrade(PlayerTrade trade)
        {
            GameService.ActivePlayerService.SkipTrade(trade);
        }
    }
}

/*
 * Completes a world trade by resolving the trade as its own deal and context, then calling the
 * player service's trade exchange when the checks pass.
 */
using Brineria.UI.uGUI;
using Brineria.UI;
using Brineria.MVCS;
using Brineria.Game.Trades;
using Brineria.Game.Analytics;
using Brineria.Collections;
using Brineria.Game.UI.uGUI.Windows;

namespace Brineria.Game.Commands
{
	public class CompleteWorldTradeCommand : EventCommand<DoCompleteWorldTradeEvent>
	{
		static CompleteWorldTradeCommand()
		{
			BRARIMEX.Factory.Initialize(typeof(CompleteWorldTradeCommand), () => new CompleteWorldTradeCommand());
		}

		public override void Execute(IEvent evt, DoCompleteWorldTradeEvent eventData)
		{
            var ex = new Exchange<PlayerTrade>();
            // DeltaHC is set just before the success callback runs, so paid reflects any coin
            // change since this exchange was constructed.
            ex.ContextAsDeal(eventData.trade)
                .Success(x => SuccessResourceCheck(x, ex.DeltaHC != 0))
                .ResolveNew();
        }

        private void SuccessResourceCheck(PlayerTrade trade, bool paid)
        {
            GameService.ActivePlayerService.ExchangeTrade(trade, paid);
        }
    }
}

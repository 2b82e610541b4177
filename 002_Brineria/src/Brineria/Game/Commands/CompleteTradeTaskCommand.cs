/*
 * Completes a trade task: the trade serves as both deal and context of an exchange. Once the
 * exchange manager reports success, the player service exchanges the trade, and any non-zero error
 * code it returns is logged.
 */
using Brineria.UI.uGUI;
using Brineria.UI;
using Brineria.MVCS;
using Brineria.Game.Trades;
using BRARIMEX;
using Brineria.Game.Analytics;
using Brineria.Collections;
using Brineria.Game.UI.uGUI.Windows;

namespace Brineria.Game.Commands
{
	public class CompleteTradeTaskCommand : EventCommand<DoCompleteTradeTaskEvent>
	{	
		private DoCompleteTradeTaskEvent eventData;

		static CompleteTradeTaskCommand()
		{
			BRARIMEX.Factory.Initialize(typeof(CompleteTradeTaskCommand), () => new CompleteTradeTaskCommand());
		}

		public override void Execute(IEvent evt, DoCompleteTradeTaskEvent eventData)
		{
            var ex = new Exchange<PlayerTrade>();
            // paid is true when the coin balance at success differs from the balance when the
            // exchange was built, e.g. 500 then 450 gives DeltaHC -50.
            ex.ContextAsDeal(eventData.trade)
                .Success(x => CheckExcahngeComplete(x, ex.DeltaHC != 0))
                .ResolveNew();
        }

        private void CheckExcahngeComplete(PlayerTrade trade, bool paid)
        {
            int error = GameService.ActivePlayerService.ExchangeTrade(trade, paid);
            if (error != 0)
            {
                UnityEngine.Debug.LogError("Can't exchange trade, error code: " + error);
            }
        }
   }
}

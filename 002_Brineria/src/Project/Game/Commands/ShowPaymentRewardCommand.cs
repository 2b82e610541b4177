/*
 * Shows the full bounty of a payment in the rewards splash, queued through the window system at
 * priority -1000 with the payment's localized name as title. The bounty is written as transfers
 * into one pooled buffer, then mapped to the item of each transfer in a second pooled array. Both
 * arrays go back to their pools right after the splash is set up, and the queue entry completes
 * when the splash closes.
 */
using System;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.Commands;
using Project.Game.UI.uGUI.Windows.RewardSplash;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using DynamicArray = global::BRARIMEX.Collections.DynamicArray<Brineria.Game.GameEntityTransfer>;
using DynamicArrayCount = global::BRARIMEX.Collections.DynamicArray<Brineria.Game.GameEntityCount>;

namespace Project.Game.Commands
{
    public struct PaymentRewardEvent
    {
        /// <summary>
        /// Payment whose FullBounty and Name feed the splash.
        /// </summary>
        public PaymentBountyEntity payment;

        private readonly static IEventScope events = EventScopeFactory.OfType(typeof(PaymentRewardEvent));
        public readonly static EventTemplate<PaymentRewardEvent> SHOW_PAYMENT_REWARDS = (EventTemplate<PaymentRewardEvent>)events.Require("SHOW_PAYMENT_REWARDS");
    }

	public class ShowPaymentRewardCommand : EventCommand<PaymentRewardEvent>
	{
        static ShowPaymentRewardCommand()
        {
            #region Command Factory
            BRARIMEX.Factory.Initialize(typeof(ShowPaymentRewardCommand), () => new ShowPaymentRewardCommand());
            #endregion
        }

		public override void Execute(IEvent evt, PaymentRewardEvent offerRewardData)
		{
            // Both buffers come from pools and are taken when the command runs, not when the queue
            // entry starts.
            var buffer = DynamicArray.Lazy.Get();
            offerRewardData.payment.FullBounty(buffer);

            var rewardsTmp = DynamicArrayCount.Lazy.Get();
            buffer.Map(rewardsTmp, (transfer) => transfer.item);

            WindowSystem.Mono.Queue.Enqueue(new GameQueueObject()
            {
                Priority = -1000,
                Context = WindowService.RewardsSplash,
                Func = x =>
                {
                    var ui = WindowService.RewardsSplash;
                    ui.SetRewardsState(rewardsTmp)
                        .SetLabels(TextService.GetText(offerRewardData.payment.Name), GameLang.OFFER_REWARDS_TAP_TO_CONTINUE)
                        .Open(true).ToFront();

                    // After these returns, neither rewardsTmp nor buffer may be used.
                    DynamicArrayCount.Lazy.Return(ref rewardsTmp);
                    DynamicArray.Lazy.Return(ref buffer);

                    ui.Events.AddEvent(uGUIObject.EVENT_CLOSE, (uGUIObject d) =>
                    {
                        x.Complete();
                    }, EventList.Extra.YOLO);
                }
            });
		}
	}
}

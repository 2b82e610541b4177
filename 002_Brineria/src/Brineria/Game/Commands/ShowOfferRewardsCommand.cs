/*
 * Shows an offer's rewards in the rewards splash, queued through the window system at priority
 * -1000 with the offer's localized title and a tap-to-continue label. The rewards are copied into
 * a pooled array when the command runs. That array goes back to the pool once the splash has been
 * set up, and the queue entry completes when the splash closes.
 */
using Project.Game.UI.uGUI.Windows.RewardSplash;
using Brineria.Game.Commands;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.Collections;
using Brineria.UI.uGUI;

namespace Brineria.Game.Commands
{
    public struct OfferRewardsEvent
    {
        public DynamicArray<GameEntityCount> rewards;
        public OfferEntity offer;

        private readonly static IEventScope events = EventScopeFactory.OfType(typeof(OfferRewardsEvent));
        /// <summary>
        /// Event template resolved by name from this struct's event scope when the type is first
        /// initialized.
        /// </summary>
        public readonly static EventTemplate<OfferRewardsEvent> SHOW_REWARDS = (EventTemplate<OfferRewardsEvent>)events.Require("SHOW_REWARDS");
    }

	public class ShowOfferRewardsCommand : EventCommand<OfferRewardsEvent>
	{
        static ShowOfferRewardsCommand()
        {
            #region Command Factory
            BRARIMEX.Factory.Initialize(typeof(ShowOfferRewardsCommand), () => new ShowOfferRewardsCommand());
            #endregion
        }

		public override void Execute(IEvent evt, OfferRewardsEvent offerRewardData)
		{
            var rewardsTmp = DynamicArray<GameEntityCount>.Lazy.Get();
            rewardsTmp.AddRange(offerRewardData.rewards);

            WindowSystem.Mono.Queue.Enqueue(new GameQueueObject()
            {
                Priority = -1000,
                Context = WindowService.RewardsSplash,
                Func = x =>
                {
                    var ui = WindowService.RewardsSplash;
                    ui.SetRewardsState(rewardsTmp)
                        .SetLabels(TextService.GetText(offerRewardData.offer.title), GameLang.OFFER_REWARDS_TAP_TO_CONTINUE)
                        .Open(true).ToFront();

                    // rewardsTmp is given back to the pool here, so it must not be used after this
                    // line.
                    DynamicArray<GameEntityCount>.Lazy.Return(ref rewardsTmp);

                    ui.Events.AddEvent(uGUIObject.EVENT_CLOSE, (uGUIObject d) =>
                    {
                        x.Complete();
                    }, EventList.Extra.YOLO);
                }
            });
		}
	}
}

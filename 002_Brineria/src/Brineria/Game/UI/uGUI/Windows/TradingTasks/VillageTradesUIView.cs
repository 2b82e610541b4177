/*
 * Acts as the trading window. It joins the task list, the details panel and the villager message,
 * and turns their button presses and tab picks into signals that carry the selected trade. When a
 * trade succeeds, the window starts a timed wait, plays the message and reward animations, and
 * flies rewards to the HUD. While the wait is pending, the confirm and skip buttons are drawn
 * disabled and confirm cannot run. ShowDetails records the selected trade that later button
 * signals use, and it cancels any pending wait.
 */
using System.Collections.Generic;
using Brineria.Game.Trades;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using Promise = BRARIMEX.Promise;

namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    public class VillageTradesUIView : View<VillageTradesUIView.Links>, IFlyResourcesReceiver
    {
        public class Links : UILinksStore
        {
            public VillageTradeTaskDataGroup TaskList
            {
                get { return this.RequireView<VillageTradeTaskDataGroup>("TASKS"); }
            }

            public VillageTradeDetailsWindowView Details
            {
                get { return this.RequireView<VillageTradeDetailsWindowView>("DETAILS"); }
            }

            public VillagerTradeMessageView Message
            {
                get { return this.RequireView<VillagerTradeMessageView>("MESSAGE"); }
            }
        }

        /// <summary>
        /// Pending delay that starts when a trade succeeds. Null or done means confirming is
        /// allowed again.
        /// </summary>
        protected Deferred waitAnimation;
        public Signal<PlayerTrade> onTradeSelected = new Signal<PlayerTrade>();

        public Signal<PlayerTrade> onConfirm = new Signal<PlayerTrade>();

        public Signal<PlayerTrade> onSkip = new Signal<PlayerTrade>();

        public Signal<PlayerTrade> onSpeedup = new Signal<PlayerTrade>();

        public Signal onAnimationComplete = new Signal();
        /// <summary>
        /// Set by ShowDetails and dispatched by the confirm, skip and speed-up buttons. It stays
        /// null until the first call to ShowDetails.
        /// </summary>
        protected PlayerTrade selectedTrade;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            _.Details._.CloseButton.SubscribeClick(NotifyClose);

            // Confirm goes through a command whose can-execute check blocks a second confirm while
            // the success animation is still running.
            _.Details._.ConfirmButton.SubscribeClick(
                Command.Create(
                    () => { onConfirm.Dispatch(selectedTrade); },
                    ConfirmCanExecute));
            _.Details._.SkipButton.SubscribeClick(() => { onSkip.Dispatch(selectedTrade); });
            _.Details._.SpeedupSkipButton.SubscribeClick(() => { onSpeedup.Dispatch(selectedTrade); });

            // The tab handler is attached before the list is initialized, so selections made from
            // then on raise onTradeSelected.
            _.TaskList.tabGroup.onTabSelected += (tab => { onTradeSelected.Dispatch(tab.Data); });
            _.TaskList.Initialize();
        }

        private bool ConfirmCanExecute()
        {
            return waitAnimation == null || waitAnimation.IsDone();
        }

        /// <summary>
        /// The button look is refreshed every frame so it follows the animation wait. The skip
        /// button only changes colour here, because its click has no can-execute check.
        /// </summary>
        protected void LateUpdate()
        {
            var canConfirmTrade = ConfirmCanExecute();
            _.Details._.ConfirmButton.Style.SetState(canConfirmTrade ? ColorState.NORMAL : ColorState.DISABLED);
            _.Details._.SkipButton.Style.SetState(canConfirmTrade ? ColorState.NORMAL : ColorState.DISABLED);
        }

        public void SetTasks(IList<PlayerTrade> availableTasks)
        {
            _.TaskList.SetData(availableTasks);
        }

        /// <summary>
        /// Does nothing when the task has no view in the list. The force flag is passed straight to
        /// the tab group.
        /// </summary>
        public void SelectTask(PlayerTrade task, bool force = false)
        {
            var taskView = _.TaskList.GetViewBy(task);
            if (taskView == null)
            {
                return;
            }

            _.TaskList.tabGroup.SelectTab(taskView, force);
        }

        public void ShowDetails(PlayerTrade playerTrade, bool isAssisted)
        {
            selectedTrade = playerTrade;
            _.Details.SetData(playerTrade, isAssisted);
            _.Message.SetData(playerTrade);

            // Showing new details cancels any pending success wait and stops the reputation bar
            // from receiving flying resources.
            ClearWaitPromise();
            _.Message._.Reputation.canAccept = false;
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();

            foreach (var view in _.Details._.Requirements.itemViews)
            {
                view.ReleaseResources();
            }

            _.Details.ReleaseResources();

            foreach (VillageTradeTaskView tab in _.TaskList.itemViews)
            {
                // Removes the hero icon sprite override from each tab.
                GameResources.NextOverrideSprite(tab._.HeroIcon, null);
            }

            _.Message.ReleaseResources();
            ClearWaitPromise();
        }

        private void ClearWaitPromise()
        {
            if (waitAnimation != null)
            {
                waitAnimation.RejectClear();
            }

            waitAnimation = null;
        }

        /// <summary>
        /// The finger is released first, so the tutorial pointer does not stay over the confirm
        /// button during the animation.
        /// </summary>
        public void ShowSuccessTradeAnimation(PlayerTrade trade)
        {
            _.Details.ReleaseFinger();

            const float animationTime = 2.2f;
            // onAnimationComplete fires 2.2 seconds later, unless ShowDetails or ReleaseResources
            // clears the wait first.
            waitAnimation = (Deferred)PromiseHelpers.Delay(animationTime);
            waitAnimation.Done(onAnimationComplete.Dispatch);

            _.Message.ShowSuccessTradeAnimations();
            // Lets the reputation bar accept incoming resources while the success animation plays.
            _.Message._.Reputation.canAccept = true;
            ShowResourceAnimations();
        }

        protected void ShowResourceAnimations()
        {
            var service = WindowService.FlyResources;
            // Only active reward views fly. Each one bursts from its own centre towards the HUD
            // destination for its item, and this view is passed as the receiver.
            foreach (var reward in _.Details._.Rewards.itemViews)
            {
                if (reward.isActiveAndEnabled)
                {
                    var item = reward.Data;

                    var origin = reward.TryRectTransform().CenterPoint();
                    var destenation = WindowService.PlayerPropertiesHUD.GetDestenationPoint(item.item.entity, this);
                    service.Burst(item.item, origin, destenation);
                }
            }
        }

        /// <summary>
        /// Returns the reputation bar as the target for reputation resources and null for every
        /// other item.
        /// </summary>
        public IFlyResourceDestenation GetDestenationPoint(GameEntity item)
        {
            var result = item.ID == GameEntity.REPUTATION_ID
                ? _.Message._.Reputation
                : null as IFlyResourceDestenation;

            return result;
        }
    }
}

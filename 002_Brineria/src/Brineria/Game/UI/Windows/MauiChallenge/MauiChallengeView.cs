/*
 * The Maui challenge window's view: task list, reward widget, progress widget, time-left label,
 * close button and reward panel. Task rows and the reward widget are given this view's dispatcher,
 * so their events reach the handlers that MauiChallengeUI ties to it. UpdateData pushes a
 * refreshed model to the three data parts, and TIME_LEFT events rewrite the remaining time.
 * ShowReward reveals the reward panel, and ReleaseResources hides and releases it.
 */
using Project.Game.UI.uGUI.Elements;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Windows.MauiChallenge;

namespace Brineria.Game.UI.Windows.MauiChallenge
{
    public class MauiChallengeView : View<MauiChallengeView.Links>, IStaticRenderer
    {
        public bool IsRewardState = false;
        /// <summary>
        /// Raised on this view's dispatcher for a collect request; MauiChallengeUI subscribes to
        /// it.
        /// </summary>
        public static readonly EventID COLLECT_EVENT = (EventID) "COLLECT_EVENT";

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Runs for each item view the group registers, so every task row forwards its events
            // to this dispatcher.
            @_.TasksDataGroup.RegisterItemViewHandler += item =>
            {
                item.mainDispatcher = Dispatcher;
            };

            @_.RewardWidget.mainDispatcher = Dispatcher;

            @_.XBtn.SubscribeClick(NotifyClose);
            // The reward panel's own close request closes the whole window through the same
            // NotifyClose as the X button.
            @_.RewardState.Dispatcher.Tie(UIEvents.CLOSE, NotifyClose);
            Dispatcher.Tie<DurationEvent>(GameEvents.TIME_LEFT, UpdateTimeHandler);
        }

        public void RenderStatic()
        {
            @_.TitleTxt.SetText(GameLang.MAUI_CHALLENGE_TITLE);
        }

        public void UpdateData(MauiChallengeViewModel model)
        {
            @_.TasksDataGroup.SetData(model.taskViews);
            // reward progress
            @_.RewardWidget.SetData(model);
            // progress bar 
            @_.ProgressWidget.SetData(model);
        }

        private void UpdateTimeHandler(DurationEvent evt)
        {
            @_.TimeLeft.Value.SetText(TextService.Formatters.PrettyTime(evt.value));
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();

            @_.RewardState.SetVisible(false);
            @_.RewardState.ReleaseResources();
        }

        public void ShowReward(GameEntity mainReward)
        {
            @_.RewardState.SetVisible(true);
            @_.RewardState.UpdateState(mainReward);
        }

        /// <summary>
        /// Turns off the confirm state of all current task rows. The mediator calls it on any click
        /// on the window.
        /// </summary>
        public void ResetComfirmSkipTask()
        {
            foreach (var task in @_.TasksDataGroup.itemViews)
            {
                task.SetConfirmState(false);
            }
        }
        
        public class Links : UILinksStore
        {
            public MauiChallengeRewardState RewardState
            {
                get { return RequireView<MauiChallengeRewardState>("reward-state"); }
            }

            public MauisChallengeTaskDataGroup TasksDataGroup
            {
                get { return RequireView<MauisChallengeTaskDataGroup>("tasks-data-group"); }
            }

            public IUIText TitleTxt
            {
                get { return RequireCacheByObject<IUIText>("title-txt", UIFactory.GetTextFunc); }
            }

            public AnimatedButton XBtn
            {
                get { return RequireLinks<AnimatedButton>("x-btn"); }
            }

            public ButtonLinks TimeLeft
            {
                get { return RequireLinks<ButtonLinks>("time-left"); }
            }

            public MauisChallengeRewardWidget RewardWidget
            {
                get { return RequireView<MauisChallengeRewardWidget>("reward-widget"); }
            }

            public MauisChallengeProgressWidget ProgressWidget
            {
                get { return RequireView<MauisChallengeProgressWidget>("progress-widget"); }
            }
        }
    }
}

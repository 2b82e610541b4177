/*
 * Shows a small pop-up widget when an achievement quest completes or advances, with its title,
 * objective, icon, and either a progress bar or a ready badge; the widget hides itself after five
 * seconds. Two game events feed ResolveState, which ignores the primary tutorial and quests that
 * are not achievements. It stores the matched achievement, refreshes the display, and either shows
 * the widget or restarts its countdown. showPromice doubles as the visibility flag: it is non-null
 * while the widget is shown. Clicking the claim button or anywhere on the widget hides it and
 * emits OPEN_ACHIEVEMENT with the stored achievement.
 */
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Achievements;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Project.Game.UI.uGUI.Elements;
using UnityEngine;
using UnityEngine.UI;
using Promises;
using System;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
    public class AchievementsNotifier : View<AchievementsNotifier.Links>, IStaticRenderer
    {
        #region LINKS
        public class Links : UILinksStore
        {
            public IUIText ObjectiveText
            {
                get
                {
                    return RequireCacheByObject<IUIText>("objective-text", UIFactory.GetTextFunc);
                }
            }

            public IUIText TitleText
            {
                get
                {
                    return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);
                }
            }

            public ImageQuick Icon
            {
                get
                {
                    return GetComponentByObject<ImageQuick>("icon");
                }
            }

            public GameObject Ready
            {
                get
                {
                    return this["ready"];
                }
            }

            public FilledProgressBar Progress
            {
                get
                {
                    return RequireLinks<FilledProgressBar>("progress");
                }
            }

            public AnimatedButton ClaimRewardButton
            {
                get
                {
                    return RequireLinks<AnimatedButton>("claim-reward-button");
                }
            }

            public ButtonLinks ReadyBadge
            {
                get
                {
                    return RequireLinks<ButtonLinks>("ready-badge");
                }
            }

            public Animator Animator
            {
                get
                {
                    return RequireComponentByObject<Animator>("animator");
                }
            }
        }
        #endregion

        protected AchievementsData collection;
        protected AchievementsViewModel model;
        /// <summary>
        /// The pending hide countdown; it is null while the widget is hidden, which makes
        /// ClaimRewardClicked ignore clicks.
        /// </summary>
        protected IPromise showPromice;
        /// <summary>
        /// The most recently matched achievement; UpdateData displays it and ClaimRewardClicked
        /// emits it.
        /// </summary>
        protected AchievementEntity achievement;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            this._.Animator.TryInitialize();
            this._.ClaimRewardButton.SubscribeClick(ClaimRewardClicked);
            // Both the button and the widget as a whole lead to the same claim path.
            EventListener.SubscribeClick(e => ClaimRewardClicked());

            model = Context.Game.Get<AchievementsViewModel>();

            // A completed achievement and an advanced quest both end up in ResolveState.
            Context.Game.Tie<QuestData>(AchievementEvent.ACHIEVEMENT_DONE, ResolveState);
            Context.Game.Tie<PlayerQuestEvent>(PlayerQuestEvent.ADVANCE_THIRD, ResolveQuestState);

            UICreationTools.SetupButtonWithColorBurn(gameObject);
        }

        private void ResolveQuestState(PlayerQuestEvent obj)
        {
            ResolveState(obj.quest);
        }

        private void ResolveState(QuestData quest)
        {
            // During the primary tutorial no event changes the widget.
            if (GameService.IsPrimaryTutorial())
            {
                return;
            }

            // Stores the matched achievement in the field that the claim click later emits.
            AchievementEntity matched;
            if (!quest.QuestEntity.IsAchievementQuest(out matched))
            {
                return;
            }
            achievement = matched;

            UpdateData();

            // The first event shows the widget, and any later event restarts the 5-second
            // countdown. For example, events at 0 s and 3 s hide the widget at 8 s.
            if (showPromice == null)
            {
                AppearWidget();
            }
            else
            {
                ResetPromice();
            }
        }

        private void UpdateData()
        {
            // The ready marker shows only in the Ready state, and the progress bar only in
            // InProgress, where it gets min and max (for example 3 of 10).
            AchievementsData aData = model.FillAchievementData(achievement, new AchievementsData());
            UnityTools.Activate(this._.Ready, aData.state == ViewState.Ready);
            this._.Progress.SetVisible(aData.state == ViewState.InProgress);

            if (aData.state == ViewState.InProgress)
            {
                this._.Progress.SetProgress(aData.progress.min, aData.progress.max);
            }

            GameResources.NextOverrideSprite(this._.Icon, aData.mainIcon);
            this._.TitleText.SetText(aData.title);
            this._.ObjectiveText.SetText(aData.description);
        }

        private void ClaimRewardClicked()
        {
            // Ignored while the widget is hidden, such as a click that arrives after the countdown
            // has hidden it.
            if (showPromice == null)
            {
                return;
            }

            HideWidget();
            AchievementsNotifierEvent.OPEN_ACHIEVEMENT.Emit(achievement);
        }

        public void RenderStatic()
        {
            this._.ClaimRewardButton.Label.SetText(TextService.AchievementsUI.AchievementWidgetClaimButton);
            this._.ReadyBadge.Label.SetText(TextService.AchievementsUI.ReadyLabel);
            this._.Progress.Label.SetText(TextService.AchievementsUI.ProgressLabel);
        }

        /// <summary>
        /// The show flag is turned off and the countdown dropped. This also runs as the countdown's
        /// own callback when the five seconds end.
        /// </summary>
        public void HideWidget()
        {
            this._.Animator.TrySetBool("show", false);
            DesrtoyPromice();
        }

        private void AppearWidget()
        {
            this._.Animator.TrySetBool("show", true);
            ResetPromice();
        }

        /// <summary>
        /// The old countdown is always dropped before a new one starts, so only one is referenced
        /// at a time.
        /// </summary>
        private void ResetPromice()
        {
            DesrtoyPromice();
            CreatePromice();
        }

        private void DesrtoyPromice()
        {
            if (showPromice != null)
            {
                (showPromice as Deferred).Clear();
            }
            showPromice = null;
        }

        private void CreatePromice()
        {
            // After five seconds the widget hides itself through HideWidget.
            showPromice = PromiseHelpers.Delay(5.0f);
            showPromice.Done(HideWidget);
        }
    }

}

/*
 * Defines the Maui challenge task list, where each item shows one task's objective, icon and
 * progress and offers skip, confirm-skip, speed-up and assist buttons. Clicks change no data here;
 * they emit MauiTaskEvent templates on mainDispatcher, carrying the task data the item currently
 * shows, for a handler elsewhere. State collections are filled once in OnInitialize, and on each
 * SetData they switch which buttons and panels belong to the task's state. Skipping takes two
 * steps, because the first click only reveals a confirm button. While a task is skipped,
 * LateUpdate refreshes the speed-up cost and the remaining time every frame from the task's skip
 * timer.
 */
using System;
using UnityEngine;
using System.Linq;
using Brineria;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game;
using Brineria.Game.Data;
using BRARIMEX;
using Brineria.Game.Controllers;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.Windows;
using Brineria.Game.UI.Windows.MauiChallenge;
using Brineria.Game.UI.Windows.TimeControl;
using Brineria.ResourceSystem;
using Brineria.Game.Pathfinding;
using DG.Tweening;
using Brineria.Game.Commands;
using Project.Game.UI.uGUI.Windows.MauiChallenge;
using Project.Game.UI.uGUI.Elements;
namespace Project.Game.UI.uGUI.Windows.MauiChallenge
{
    /// <summary>
    /// Payload for the three task actions; each template is fetched once, by name, from the event
    /// scope for this type.
    /// </summary>
    public struct MauiTaskEvent
    {
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(MauiTaskEvent));
        public static EventTemplate<MauiTaskEvent> MauiChallengeSkip = (EventTemplate<MauiTaskEvent>)routes.Require("MauiChallengeSkip");
        public static EventTemplate<MauiTaskEvent> MauiChallengeSpeedUp = (EventTemplate<MauiTaskEvent>)routes.Require("MauiChallengeSpeedUp");
        public static EventTemplate<MauiTaskEvent> MauiChallengeAssist = (EventTemplate<MauiTaskEvent>)routes.Require("MauiChallengeAssist");

        /// <summary>
        /// The task the clicked item was showing when the event was emitted.
        /// </summary>
        public MauiChallengeTaskData data;
    }

    public class MauisChallengeTaskDataGroup : ConstDataGroup<MauisChallengeTaskDataGroup.MauisChallengeTaskItem, MauiChallengeTaskData>
    {

        public class MauisChallengeTaskItem : ItemRenderer<MauiChallengeTaskData>, IStaticRenderer
        {
            public readonly ItemLinks _ = new ItemLinks();

            /// <summary>
            /// Must be set before any button is clicked, since every action event is emitted on it.
            /// </summary>
            public IEventDispatcher mainDispatcher;
            /// <summary>
            /// True only while the shown task is in the Skipped state; it gates the per-frame timer
            /// refresh in LateUpdate.
            /// </summary>
            protected bool updateSpeedup;

            /// <summary>
            /// states picks the content panel, buttonStates picks the action buttons and skipStates
            /// picks between the skip and confirm-skip buttons; each one maps a key to the objects
            /// registered for it.
            /// </summary>
            protected StateCollection states = new ViewCollection();
            protected StateCollection buttonStates = new ViewCollection();
            protected StateCollection skipStates = new ViewCollection();

            public MauisChallengeTaskItem()
            {

            }

            protected override void OnInitialize()
            {
                base.OnInitialize();
                UILinks.InitLinks(_,gameObject);
                // skipStates uses bool keys: false registers the skip button and true registers
                // the confirm button.
                skipStates.SubmitViewState(false, _.SkipButton.GameObject);
                skipStates.SubmitViewState(true, _.ConfirmSkipButton.GameObject);
                // For the buttons, Progress maps to the group of in-progress buttons, Done to the
                // done button and Skipped to the speed-up button.
                buttonStates.SubmitViewState(MauiChallengeTaskData.TaskState.Progress, _.ProgressStateButtons);
                buttonStates.SubmitViewState(MauiChallengeTaskData.TaskState.Done, _.Done.GameObject);
                buttonStates.SubmitViewState(MauiChallengeTaskData.TaskState.Skipped, _.SpeedUpButton.GameObject);

                // Progress and Done share the normal panel; only Skipped switches to the skipped
                // panel.
                states.SubmitViewState(MauiChallengeTaskData.TaskState.Progress, _.NormalState);
                states.SubmitViewState(MauiChallengeTaskData.TaskState.Done, _.NormalState);
                states.SubmitViewState(MauiChallengeTaskData.TaskState.Skipped, _.SkippedState);

                _.SkipButton.SubscribeClick(() =>
                {
                    SetConfirmState(true);
                });

                _.ConfirmSkipButton.SubscribeClick(() =>
                {
                    // Data is read when the click happens, so the event carries whatever task the
                    // item shows at that moment.
                    MauiTaskEvent.MauiChallengeSkip.Emit(new MauiTaskEvent { data = Data }, mainDispatcher);
                });

                _.SpeedUpButton.SubscribeClick(() =>
                {
                    MauiTaskEvent.MauiChallengeSpeedUp.Emit(new MauiTaskEvent { data = Data }, mainDispatcher);
                });

                _.AssistButton.SubscribeClick(() =>
                {
                    MauiTaskEvent.MauiChallengeAssist.Emit(new MauiTaskEvent { data = Data }, mainDispatcher);
                });
            }

            public void RenderStatic()
            {
                _.Done.Label.SetText(GameLang.MAUI_CHALLENGE_TASK_DONE);
                _.SkipButton.Label.SetText( GameLang.MAUI_CHALLENGE_TASK_SKIP);
                _.ConfirmSkipButton.Label.SetText( GameLang.MAUI_CHALLENGE_TASK_SKIP_CONFIRM);
                _.SpeedUpButton.Label.SetText( GameLang.MAUI_CHALLENGE_TASK_SPEED_UP);
                // The rush text comes from the crafting texts, not from a Maui challenge key.
                _.SpeedUpButton.RushText.SetText(TextService.CraftContext.Rush);
            }

            public override void SetData(MauiChallengeTaskData data)
            {
                base.SetData(data);
                // Any pending skip confirmation is reset whenever new data arrives, so an item
                // that gets new data never opens with the confirm button showing.
                SetConfirmState(false);
                _.ObjectiveTxt.SetText(TextService.GetText(data.objective));
                GameResources.NextOverrideSprite(_.ItemIcon, data.icon);
                // Progress is given as a current value and a required count, not as a fraction.
                _.Progress.SetProgress(data.requirement.now, data.requirement.require.count);
                var state = data.GetState();
                // Set together with the state switch below, so LateUpdate starts or stops its
                // timer updates from this same data.
                updateSpeedup = (state == MauiChallengeTaskData.TaskState.Skipped);
                buttonStates.ActivateState(state);
                states.ActivateState(state);

                // The skip button stays visible only if the skip state left it active and the task
                // is skippable; for a task that cannot be skipped it is hidden, even though
                // SetConfirmState(false) just chose it.
                var isVisible = _.SkipButton.GameObject.activeSelf && data.challengeTask.IsSkippable;
                _.SkipButton.GameObject.SetActive(isVisible);
            }

            public void SetConfirmState(bool isConfirmed)
            {
                skipStates.ActivateState(isConfirmed);
            }

            /// <summary>
            /// Runs every frame but does work only for a skipped item that is active and enabled;
            /// the coin price is recomputed from the remaining time each frame, and that same
            /// remaining time is shown as formatted text.
            /// </summary>
            protected void LateUpdate()
            {
                if (updateSpeedup)
                {
                    if (isActiveAndEnabled)
                    {
                        // The null-conditional covers a task with no challengeTask; if there is no
                        // timer, this frame's update is skipped.
                        var timer = Data.challengeTask?.SkipTimer;
                        if (timer != null)
                        {
                            var timeLeft = timer.TimeLeft;
                            var cost = GameBalance.Mono.GetTimeCoinsPrice(timeLeft);
                            _.SpeedUpButton.SetCoinsCost(cost);
                            _.SkipTimeText.SetText(TextService.Formatters.GetTimeLeft(timeLeft, true));
                        }
                    }
                }
            }

            public class ItemLinks : UILinksStore
            {

                public IUIText ObjectiveTxt
                {
                    get { return RequireCacheByObject<IUIText>("objective-txt", UIFactory.GetTextFunc); }
                }

                public IUIText SkipTimeText
                {
                    get { return RequireCacheByObject<IUIText>("skip-time-text", UIFactory.GetTextFunc); }
                }

                public UnityEngine.UI.ImageQuick ItemIcon
                {
                    get { return GetComponentByObject<UnityEngine.UI.ImageQuick>("item-icon"); }
                }

                public FilledProgressBar Progress
                {
                    get { return this.RequireLinks<FilledProgressBar>("progress"); }
                }

                public AnimatedButton SkipButton
                {
                    // The skip button is bound under the key change-button, and its confirm button
                    // under confirm-change-button.
                    get { return this.RequireLinks<AnimatedButton>("change-button"); }
                }

                public AnimatedButton ConfirmSkipButton
                {
                    get { return this.RequireLinks<AnimatedButton>("confirm-change-button"); }
                }

                public GameObject ProgressStateButtons
                {
                    get { return this["progress-state-buttons"]; }
                }

                public ButtonLinks Done
                {
                    get { return this.RequireLinks<ButtonLinks>("done"); }
                }

                public TimeControlView.RushButton SpeedUpButton
                {
                    get { return this.RequireLinks<TimeControlView.RushButton>("speed-up-button"); }
                }

                public AnimatedButton AssistButton
                {
                    get { return this.RequireLinks<AnimatedButton>("assist-button"); }
                }

                public GameObject NormalState
                {
                    get { return this["normal-state"]; }
                }

                public GameObject SkippedState
                {
                    get { return this["skipped-state"]; }
                }
            }
        }

    }
}

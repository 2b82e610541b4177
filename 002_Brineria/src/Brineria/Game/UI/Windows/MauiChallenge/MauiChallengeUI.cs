/*
 * Mediates the Maui challenge window between its view and MauiChallengeViewModel. On
 * initialization it ties view events to handlers for close, collect, skip, speed-up and assist,
 * and any click on the window resets pending skip confirmations. While open it listens to
 * challenge and game-time events, refreshing model and view when a Maui challenge changes and
 * pushing the remaining time to the view. Closing drops these subscriptions and restores the full
 * HUD. Collecting first checks that a chest reward can be deposited, then collects and shows the
 * reward panel.
 */
using System;
using System.Collections.Generic;
using Project.Game.UI.uGUI.Windows.MauiChallenge;
using Brineria.Automation;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.Trades;
using Brineria.Game.UI;
using Brineria.Game.UI.Windows;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.Symbols;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using UnityEngine.EventSystems;
using Object = UnityEngine.Object;

namespace Brineria.Game.UI.Windows.MauiChallenge
{
    public class MauiChallengeUI : UIMediator<MauiChallengeView>
    {
        protected MauiChallengeViewModel model;
        /// <summary>
        /// Holds the subscriptions made in OnOpened. OnClosed clears it, so a reopened window does
        /// not get duplicate handlers.
        /// </summary>
        protected System.Reactive.Disposables.CompositeDisposable dispose = new System.Reactive.Disposables.CompositeDisposable();

        protected override void OnInitialize()
        {
            base.OnInitialize();

            model = Context.Game.Get<MauiChallengeViewModel>();

            view.Dispatcher.Tie(UIEvents.CLOSE, OnCloseEvent);
            view.Dispatcher.Subscribe(MauiChallengeView.COLLECT_EVENT).ToAction(OnCollectClick);
            view.Dispatcher.Tie<MauiTaskEvent>(MauiTaskEvent.MauiChallengeSkip, evt =>
            {
                model.SkipTask(evt.data);
            });
            view.Dispatcher.Tie<MauiTaskEvent>(MauiTaskEvent.MauiChallengeSpeedUp, SpeedupTaskHandler);
            view.Dispatcher.Tie<MauiTaskEvent>(MauiTaskEvent.MauiChallengeAssist, AssistTaskHandler);

            // Any pointer click on the window cancels the skip confirmation in every task row.
            view.EventListener.AddEvent(EventTriggerType.PointerClick, evt =>
            {
                view.ResetComfirmSkipTask();
            });
        }

        /// <summary>
        /// Does nothing for complete rows, for missing or complete quest tasks, and for quests that
        /// are not a StaticQuestEntity.
        /// </summary>
        void AssistTaskHandler(MauiTaskEvent evt)
        {
            var taskData = evt.data;
            if(taskData.complete) return;

            TaskData tData = taskData.task;
            if (tData == null || tData.IsComplete) return;

            var q = tData.Quest.QuestEntity as StaticQuestEntity;
            if (q == null) return;

            TaskService.TaskAssist(tData);
        }

        /// <summary>
        /// Tasks without a skip timer are ignored. The price is the skip timer's coin cost to force
        /// it, and the model applies the speed-up only in the exchange's success callback.
        /// </summary>
        private void SpeedupTaskHandler(MauiTaskEvent evt)
        {
            var taskData = evt.data;
            var skipTimer = taskData.challengeTask.SkipTimer;
            if (skipTimer == null)
            {
                return;
            }

            var coinsPriceToForce = skipTimer.GetCoinsPriceToForce();
            Deal deal = Deal.PriceOnly(new GameEntityCount(GameEntity.Coins, coinsPriceToForce));
            new Exchange<MauiChallengeTaskData>().Context(taskData)
                .Deal(deal)
                .Success(ctx =>
                {
                    model.SpeedUpTask(ctx);
                })
                .ResolveNew();
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.PlayerValues);
            
            dispose.Add(Context.Game.Subscribe<PlayerChallengeEvent>().To(Handler));
            dispose.Add(Context.Game.Subscribe<PlayerChallenge>().To(Handler));
            dispose.Add(Context.Game.Subscribe<GameTimeEvent>().To(UpdateTimeLeft));
            UpdateView();
        }

        /// <summary>
        /// Accepts both a boxed PlayerChallengeEvent and a plain PlayerChallenge as event data, and
        /// refreshes only for Maui challenges.
        /// </summary>
        private void Handler(IEvent obj)
        {
            PlayerChallenge challenge = null;
            if (obj.Data is Box<PlayerChallengeEvent>)
            {
                challenge = ((Box<PlayerChallengeEvent>)obj.Data).Value.challenge;
            }
            if (challenge == null)
                challenge = obj.Data as PlayerChallenge;

            if (challenge == null || challenge.Type != ChallengeType.Maui)
                return;

            UpdateView();
        }

        protected override void OnClosed()
        {
            base.OnClosed();

            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
            dispose.Clear();
        }

        protected void UpdateView()
        {
            model.Update();
            view.UpdateData(model);
        }

        /// <summary>
        /// While the reward panel is showing, closing is refused during the primary tutorial.
        /// Otherwise the window closes and quest progress is advanced with the open-Maui-challenge
        /// action for the player's city.
        /// </summary>
        void OnCloseEvent()
        {
            if (view.IsRewardState && !model.CanExit())
            {
                return;
            }

            WindowService.ContractWindow.Close(true);

            QuestService.Advance(UIAdvanceData.OpenMauiChallenge(GameService.Active.Player.City));
        }

        void UpdateTimeLeft()
        {
            view.Dispatcher.Emit(new DurationEvent {value = model.GetTimeLeft() }, GameEvents.TIME_LEFT);
        }

        /// <summary>
        /// A chest reward that cannot be deposited blocks collecting. The dialog's OK button closes
        /// this window and focuses the chests altar building.
        /// </summary>
        private void OnCollectClick()
        {
            if (!model.CanDepositChest())
            {
                ShowCantCollectChest();
                return;
            }

            TryCollect();
        }

        private void ShowCantCollectChest()
        {
            string header = Lang.GetText("CHESTS_UI_CANT_COLLECT_HEADER");
            string description = Lang.GetText("CHESTS_UI_CANT_COLLECT_TEXT");

            WindowService.InfoDialogWindow
                .SetTexts(header, description)
                .SetButton(ButtonType.Blue, Lang.GetText("BUTTON_OK"), () =>
                {
                    OnCloseEvent();
                    TaskService.FocusChestsAltarBuilding();
                }).Open(true).ToFront();
        }

        private void TryCollect()
        {
            // Read before Collect so the reward shown stays fixed. A later model refresh runs
            // Clear, which sets mainReward to Void.
            GameEntity reward = model.mainReward;

            if (!model.Collect())
                return;

            // Enqueues an entry with an empty Func and priority -999. It is completed only when
            // the close event is raised on Events.
            var queueObject = new GameQueueObject
            {
                Priority = -999,
                Context = this,
                Func = queueObj =>
                {

                }
            };
            
            Brineria.UI.WindowSystem.Mono.Queue.Enqueue(queueObject);
            Events.AddEvent(uGUIObject.EVENT_CLOSE, o => queueObject.Complete(), BRARIMEX.EventList.Extra.YOLO);
            
            view.ShowReward(reward);
        }

        /// <summary>
        /// Automation presses the reward collect button when it is enabled, and the close button
        /// otherwise.
        /// </summary>
        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            var rewardCollectButton = view.@_.RewardWidget.@_.CollectRewardButton;

            if (rewardCollectButton.IsEnabledState)
            {
                return windowUnit.concreteButtonClick.UseButton(rewardCollectButton.GameObject);
            }

            var closeButton = view.@_.XBtn;
            return windowUnit.concreteButtonClick.UseButton(closeButton.GameObject);
        }
    }
}

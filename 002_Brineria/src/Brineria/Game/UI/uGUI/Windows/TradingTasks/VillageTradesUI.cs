/*
 * Mediates the village trades window between its view, TradeTaskViewModel and game events. View
 * callbacks route confirm, skip and speed-up straight to the model, while selection goes through
 * SelectTaskHandler. Game events for skipped, given and sold trades, chest openings and trade list
 * updates are tied on open and cleared on close. A sale starts a success animation and enqueues a
 * window queue lock at priority -1000. While the animation runs, trade updates are ignored, and
 * the lock is completed when the animation ends, a chest opens, a task is selected or the window
 * closes. UpdateView rebuilds the task list and picks selectedTask, and an assisted trade takes
 * precedence.
 */
namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    using Brineria.Collections;
    using Brineria.Game.Commands;
    using Brineria.Game.UI.uGUI.Windows.WorldMap;
    using Brineria.Game.UI.Windows;
    using Brineria.MVCS;
    using Brineria.Game.UI.uGUI.Controllers;
    using Brineria.ResourceSystem;
    using Brineria.UI;
    using Brineria.UI.uGUI;
    using Brineria.Game.Trades;
    using Brineria.Automation;
    using static Brineria.Automation.UnitAction;
    using System;
    using System.Reactive.Disposables;
    using BRARIMEX;
    using BRARIMEX.Collections;
    using BRARIMEX.Extensions;
    using UnityEngine;
    using System.Collections.Generic;
    using BRARIMEX.Serialization;

    public class VillageTradesUI : UIMediator<VillageTradesUIView>, IState
    {
        public readonly TradeTaskViewModel model = new TradeTaskViewModel();
        protected readonly CompositeDisposable dispose = new CompositeDisposable();
        /// <summary>
        /// The trade shown in the details panel; when it is null, UpdateView falls back to the
        /// first available task.
        /// </summary>
        protected PlayerTrade selectedTask;
        /// <summary>
        /// Set through AssistItem. While it is set, UpdateView always selects it, and its details
        /// allow helping.
        /// </summary>
        protected PlayerTrade assistItem;
        protected int indexToUpdate;

        /// <summary>
        /// True from a sale until its success animation ends; TradesUpdated does nothing during
        /// that time.
        /// </summary>
        protected bool waitForAnimationComplete = false;
        /// <summary>
        /// Queue entry created on each sale, with priority -1000 and an empty action. It is
        /// completed on animation end, chest opening, task selection, close, and before a new one
        /// replaces it.
        /// </summary>
        protected GameQueueObject windowQueueLock;
        protected bool isDirtyTrades;

        /// <summary>
        /// Returns the assisted trade if there is one, else the selected task, or null when nothing
        /// is selected.
        /// </summary>
        public object GetData()
        {
            return this.assistItem != null ?
                (object)this.assistItem : this.model == null
                || this.selectedTask == null ? (object)null : (object)this.selectedTask;
        }

        bool IState.Dirty
        {
            get { return Dirty; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);

            view.onConfirm.Add(model.ConfirmTrade);
            view.onTradeSelected.Add(SelectTaskHandler);
            view.onSkip.Add(model.SkipTrade);
            view.onSpeedup.Add(model.SkipSpeedupTrade);
            view.onAnimationComplete.Add(ComplteTradeAnimationHandler);
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            Context.Game.Emit(default(HideQuestHintEvent));
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.PlayerValues);

            dispose.Add(Context.Game.Tie(PlayerChest.OPEN_INSTANTLY, ChestOpenHandler));
            dispose.Add(Context.Game.Tie(PlayerTrade.SKIP, ItemSkipHandler));
            dispose.Add(Context.Game.Tie(PlayerTrade.GIVEN, ItemGivenHandler));
            dispose.Add(Context.Game.Tie<PlayerTrade, IPackObject>(PlayerTrade.SOLD, ItemSoldHandler));
            dispose.Add(Context.Game.Tie(GameEvents.PlayerActiveTradesUpdated, TradesUpdated));

            // Without an assisted trade, opening preselects the first unskipped trade the player
            // can already pay for. If there is none, selectedTask is null and UpdateView picks the
            // first task.
            if (this.assistItem == null)
            {
                this.selectedTask = this.GetReadyToCompleteTrade();
            }

            this.UpdateView();
        }

        private void ChestOpenHandler()
        {
            windowQueueLock.TryComplete();
        }

        private void CreateQueueLock()
        {
            // The previous lock is completed before being replaced, so no earlier lock is left
            // uncompleted in the queue.
            windowQueueLock.TryComplete();
            windowQueueLock = new GameQueueObject { Priority = -1000,
                Context = this,
                Func = x => { }
            };
            Brineria.UI.WindowSystem.Mono.Queue.Enqueue(windowQueueLock);
        }

        protected override void OnClosed()
        {
            base.OnClosed();

            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
            view.ReleaseResources();
            assistItem = null;
            selectedTask = null;
            this.isDirtyTrades = false;
            windowQueueLock.TryComplete();

            // Clear disposes the game subscriptions but leaves the CompositeDisposable usable, so
            // the readonly field serves the next open.
            dispose.Clear();
        }

        public override void AnimateVisibility(bool setVisible)
        {
            base.AnimateVisibility(setVisible);
            // The message's reaction view is cleaned only when hiding a window that is still
            // visible.
            if (!setVisible && Visible)
            {
                view.@_.Message.@_.ReactionView.CleanView();
            }
        }

        private void ComplteTradeAnimationHandler()
        {
            windowQueueLock.TryComplete();

            // Keeps the same list position after a completed trade drops out. With tabs [A, B, C]
            // and B sold, index 1 now gives C. If the index is past the end of the new list, the
            // last task is chosen.
            var tradeItemView = view.@_.TaskList.tabGroup.SelectedTab;
            var previousTrade = tradeItemView.Data;

            int index = view.@_.TaskList.items.IndexOf(previousTrade);
            if (index != -1 && index < model.AvailableTasks.Count)
            {
                selectedTask = model.AvailableTasks[index];
            }
            else
            {
                selectedTask = model.AvailableTasks.GetLast();
            }

            UpdateView();
        }

        private PlayerTrade GetReadyToCompleteTrade()
        {
            foreach(var task in model.AvailableTasks)
            {
                // Skipped trades are passed over even when the player could pay for them.
                if (task.IsSkipped)
                {
                    continue;
                }
                
                if (task.IsRequirementsMet())
                {
                    return task;
                }
            }
            
            return null;
        }

        protected void UpdateView()
        {
            waitForAnimationComplete = false;

            // An assisted trade overrides any selection made before this call.
            if (this.assistItem != null)
            {
                selectedTask = assistItem;
            }

            view.SetTasks(model.AvailableTasks);

            var tasksCount = model.AvailableTasks.Count;
            var hasTasks = tasksCount > 0;
            // The message panel is shown only when there are tasks; otherwise the details area
            // shows the no-quests button.
            view.@_.Message.gameObject.SetActive(hasTasks);
            if (hasTasks)
            {
                selectedTask = selectedTask ?? model.AvailableTasks[0];
                view.SelectTask(selectedTask, true);
            }
            else
            {
                view.@_.Details.SetupNoQuestsButton();
            }

            // The close button is hidden during the primary tutorial, just as OnClickOut ignores
            // outside clicks then.
            view.@_.Details.@_.CloseButton.SetVisible(!this.model.Player.Tutorial.IsPrimaryTutorial());
        }

        public void AssistItem(PlayerTrade trade)
        {
            assistItem = trade;
        }

        private void ItemSoldHandler(PlayerTrade trade)
        {
            if (trade.IsVillageTrade)
            {
                // The assist ends once the assisted trade is sold.
                if (trade == assistItem)
                {
                    assistItem = null;
                }

                CreateQueueLock();
                
                view.ShowSuccessTradeAnimation(trade);
                // TradesUpdated now skips rebuilding until ComplteTradeAnimationHandler runs
                // UpdateView, which clears this flag.
                waitForAnimationComplete = true;
            }
        }

        private void ItemSkipHandler(PlayerTrade trade)
        {
            if (trade.IsVillageTrade)
            {
                // The skipped trade stays selected after the rebuild.
                selectedTask = trade;
                UpdateView();
            }
        }

        private void ItemGivenHandler(PlayerTrade trade)
        {
            if (trade.IsVillageTrade)
            {
                isDirtyTrades = true;
            }
        }

        private void TradesUpdated()
        {
            if (waitForAnimationComplete)
            {
                return;
            }

            isDirtyTrades = false;

            var taskList = view.@_.TaskList;

            var selectedTab = taskList.tabGroup.SelectedTab;
            // Tries to keep the selection at the same tab position in the updated trade list. If
            // the index is out of range, the previous selectedTask is kept.
            var index = taskList.itemViews.IndexOf(selectedTab);
            if (index != -1 && index < model.AvailableTasks.Count)
            {
                selectedTask = model.AvailableTasks[index];
            }

            UpdateView();
        }

        private void SelectTaskHandler(PlayerTrade trade)
        {
            selectedTask = trade;
            // During the sale animation, a selection triggers a full rebuild instead of showing
            // details, and UpdateView clears waitForAnimationComplete.
            if (this.waitForAnimationComplete)
            {
                UpdateView();
                return;
            }
            windowQueueLock.TryComplete();
            
            // Help is offered only when the chosen trade is the assisted one.
            bool canHelp = assistItem != null && selectedTask == assistItem;
            view.ShowDetails(trade, canHelp);
        }

        public void CloseHandler()
        {
            this.Close(true);
            WindowService.ContractWindow.Close(true);

            FocusService.Mono.UI.Blur();
        }

        protected override void OnClickOut(Brineria.UI.uGUI.uGUIEventListener source)
        {
            // During the primary tutorial, clicks outside the window don't close it.
            if (GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
            {
                return;
            }

            base.OnClickOut(source);

            CloseHandler();
        }

        public override bool IsAutomationAvailable()
        {
            return Visible;
        }

        protected override void OnLostFocus(FocusScope scope)
        {
            this.Close(true);
        }

        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            // Automation step. With no trades, it blurs focus if this window holds it and reports
            // success. Otherwise it confirms the first trade in list order whose CanWithdraw
            // result is zero or more, and fails if none can be paid.
            var trades = model.AvailableTasks;
            if (trades == null || trades.Count == 0)
            {
                if (FocusObject.IsFocused)
                {
                    FocusService.Mono.UI.Blur(true);
                }

                return new Constant(UnitActionState.Success);
            }

            for (int i = 0; i < trades.Count; i++)
            {
                // Each trade is selected in the view before the check, so the view ends on the
                // confirmed trade, or on the last trade if none is confirmed.
                view.SelectTask(trades[i], true);
                var trade = trades[i];

                GameEntityCount field;
                var r = trade.CanWithdraw(GameService.ActivePlayer, out field);
                if (r >= 0)
                {
                    model.ConfirmTrade(trade);
                    return UnitAction.Success;
                }
            }

            return UnitAction.Failure;
        }
    }
}

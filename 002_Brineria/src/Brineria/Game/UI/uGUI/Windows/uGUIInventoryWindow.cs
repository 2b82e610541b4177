/*
 * Mediator for the storage inventory window. It keeps the window data current, runs storage
 * upgrades and lets the player buy missing upgrade items for coins. An upgrade request from the
 * view either shows the missing-resources popup or asks the player service to resize storage.
 * Buying the missing items runs a coin deal and then retries the upgrade, with a flag saying
 * whether hard currency was spent. While open, the window listens for the game's storage upgrade
 * event so it can refresh and show congratulations. Opening and closing follow UI focus, and an
 * automation path clicks whichever button fits the current state.
 */
using System;
using System.Reactive.Disposables;
using Brineria.Automation;
using Brineria.Game.Data;
using Brineria.Game.Routing;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Brineria.Game.UI.uGUI.Elements;
using BRARIMEX.Reactive;
using Brineria.Game.Automation;
using Brineria.Game.Commands;
using Brineria.Game.Actions;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using Project.Game.UI.uGUI.Windows.Inventory.View;
using TMPro;
using Brineria.Game.UI.Symbols;
using Debug = UnityEngine.Debug;

namespace Brineria.Game.UI.uGUI.Windows {
    public class uGUIInventoryWindow : UIMediator<Project.Game.UI.uGUI.Windows.Inventory.View.InventoryView> {
        protected PropertyWatch invetoryWatch;
        protected IDisposable resizeStorageMapping;

        protected CompositeDisposable dispose = new CompositeDisposable();

        /// <summary>
        /// Every handler reads the window state through this view data, read as
        /// InventoryWindowData.
        /// </summary>
        public Brineria.Game.UI.Data.InventoryWindowData Data {
            get { return GetLazyViewDataAs<Brineria.Game.UI.Data.InventoryWindowData>(); }
        }

        protected override void OnInitialize() {
            base.OnInitialize();
            view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
            // A click on the upgrade button always starts as unpaid; only the purchase path passes
            // true.
            view.Dispatcher.Tie(Project.Game.UI.uGUI.Windows.Inventory.View.InventoryView.UPGRADE, () => UpgradeClickHandler(false));
            view.Dispatcher.Tie(Project.Game.UI.uGUI.Windows.Inventory.View.InventoryView.BUY_MISSING_RESOUCES, BuyMissingResources);
        }

        /// <summary>
        ///     покупка недостающих ресурсов за донат
        /// </summary>
        private void BuyMissingResources() {
            // The price is MissingResourcesCost in coins and the reward is the whole
            // missingResources set, so one purchase covers every missing item.
            var cost = new GameEntityCount(GameEntity.Coins, Data.MissingResourcesCost);
            var buyCollectablesDeal = new Deal();
            // устанавливаем цену за ресурсы
            buyCollectablesDeal.Price(cost);

            buyCollectablesDeal.Reward(Data.missingResources);

            // выполняем сделку
            var exchange = new Exchange<BuyResourcesAction>();
            exchange
                .Deal(buyCollectablesDeal)
                .Context(new BuyResourcesAction(GameService.ActivePlayer.Inventory, buyCollectablesDeal))
                .AllowOverflow()
                .Success(ctx => {
                    using (var rewardBuffer = DynamicArray<GameEntityTransfer>.Get()) {
                        // получаем результирующий набор от сделки и шлем его на сервер
                        buyCollectablesDeal.GetReward(rewardBuffer);
                        // выполняем апгрейд инвентаря
                        var playerService = GameService.ActivePlayerService;
                        // The resulting transfers are applied through the player service. The data
                        // is then refreshed so the missing check in the retried upgrade sees the
                        // new items. A nonzero DeltaHC marks that upgrade as paid.
                        playerService.MakeExchange(rewardBuffer, true);
                        Data.UpdateData();
                        UpgradeClickHandler(exchange.DeltaHC != 0);
                    }
                }).ResolveNew();
        }

        private void UpgradeClickHandler(bool hcUsed) {
            if (Data.HasMissingResources)
                view.ShowMissingResources(Data);
            else {
                // The PAID flag travels with the resize request in a pack that is disposed right
                // after the call.
                using (var pack = PackFactory.Create()) {
                    pack[GameTokens.PAID.value] = hcUsed;
                    GameService.ActivePlayerService.ResizeStorage(Data.StorageType, pack);
                }
            }
        }

        private void StorageUpgradedHandler() {
            UpdateView();
            view.ShowCongrats(Data);
        }

        protected override void OnOpened() {
            base.OnOpened();

            // Subscribed on open and dropped by disposer.Clear in OnClosed, so congratulations
            // only appear while the window is open.
            disposer.Add(Context.Game.Subscribe(StorageEvent.UPGRADE).To(StorageUpgradedHandler));
            UpdateView();

            // Popups from a previous visit are hidden each time the window opens.
            view.CleanWidgets();
        }

        protected override void OnClosed() {
            base.OnClosed();
            disposer.Clear();
        }
        #region PublicState
        private void UpdateView() {
            // сбросить состояние в актуальное
            Data.UpdateData();
            view.UpdateInventoryData(Data);
        }
        #endregion
        /// <summary>
        /// The close button and click-out do not call Close. They only blur UI focus, and Close is
        /// called in OnLostFocus.
        /// </summary>
        private void CloseHandler() {
            FocusService.Mono.UI.Blur();
        }

        protected override void OnClickOut(uGUIEventListener source) {
            base.OnClickOut(source);
            CloseHandler();
        }

        protected override void OnGotFocus(FocusScope scope) {
            base.OnGotFocus(scope);
            this.Open();
        }

        protected override void OnLostFocus(FocusScope scope) {
            view.CleanWidgets();
            base.OnLostFocus(scope);
            Close();
        }

        public override bool IsAutomationAvailable() {
            return enabled;
        }

        /// <summary>
        /// Chooses one click per call, in priority order. First the congratulation OK button if
        /// that popup is active and the button is shown, then the close button while items are
        /// missing, then the upgrade button if it is visible, and otherwise Failure. The chosen
        /// action is executed here and also returned.
        /// </summary>
        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor) {
            var storageCongrats = view._.StorageCongratulationWidget;
            if (storageCongrats.Active) {
                var okButton = storageCongrats._.OkButton.GameObject;
                if (okButton.activeInHierarchy) {
                    var action = windowUnit.concreteButtonClick.UseButton(okButton);
                    action.Execute(actor);
                    return action;
                }
            }

            if (Data.HasMissingResources) {
                var closeBtn = windowUnit.concreteButtonClick.UseButton(view._.CloseButton.GameObject);
                closeBtn.Execute(actor);
                return closeBtn;
            }

            var upgradeButton = view._.StorageUpgradeWidget._.IncreaseButton.GameObject;
            if (upgradeButton.activeInHierarchy) {
                var action = windowUnit.concreteButtonClick.UseButton(upgradeButton);
                action.Execute(actor);
                return action;
            }

            return UnitAction.Failure;
        }
    }
}

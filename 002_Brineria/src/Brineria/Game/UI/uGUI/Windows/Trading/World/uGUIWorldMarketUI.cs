/*
 * Runs the world market window. Opening resets the selection to the first player sale, subscribes
 * to sold and world-trades-updated events through the disposer, rebuilds the view and limits the
 * HUD to player values. Selecting a player sale records its index and shows its details. Selecting
 * an item emits a complete-trade event, and a matching sale plays its resource animation before
 * the window rebuilds. Closing advances the open-world-trade quest step, drops the open-time
 * subscriptions and gives the HUD back all its elements.
 */
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.Trading.World.Elements;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Serialization;
using System.Reactive.Disposables;
using UnityEngine;
using Brineria.Game.UI.uGUI.Windows.Trading.World;
using Brineria.Game.Commands;

namespace Brineria.Game.UI.uGUI.Windows.Trading.World
{
    public class uGUIWorldMarketUI : UIMediator<WorldMarketUIView>
    {
        /// <summary>
        /// Index into model.Sales and into the player tab views. Both are expected to line up after
        /// SetupPlayerSales.
        /// </summary>
        private int selectedPlayerSale = 0;

        public readonly WorldMarketViewModel model = new WorldMarketViewModel();

        protected override void OnInitialize()
        {
            base.OnInitialize();

            view.Dispatcher.Subscribe(UIEvents.CLOSE).ToAction(CloseClickHandler);
            view.Dispatcher.Tie<SaleItemVO>(WorldMarketEvent.PLAYER_SALE_SELECTED, PlayerSaleSelectedHandler);
            view.Dispatcher.Tie<SaleItemVO>(WorldMarketEvent.SALE_ITEM_SELECTED, SaleItemSelectedHandler);
            // Dispatcher subscriptions are made once at setup. Game-event subscriptions are made
            // on every open and go into the disposer.
            view.Dispatcher.Subscribe(WorldMarketEvent.GO_TO_PLAYER).ToAction(GoToPlayerHandler);
        }

        protected override void OnOpened()
        {
            base.OnOpened();
            selectedPlayerSale = 0;
            disposer.Add(Context.Game.Tie<PlayerTrade, IPackObject>(PlayerTrade.SOLD, ItemSoldHandler));
            disposer.Add(Context.Game.Subscribe(GameEvents.PlayerActiveWorldTradesUpdated).To(TradesUpdatedHandler));
            UpdateWindow();
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.PlayerValues);
        }
        protected override void OnClosed()
        {
            base.OnClosed();

            QuestService.Advance(UIAdvanceData.OpenWorldTradeWindow(GameService.Active.Player.City));

            disposer.Dispose();
            // A fresh disposer is needed because the disposed one cannot take the subscriptions
            // added on the next open.
            disposer = new CompositeDisposable();
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
        }
        private void UpdateWindow()
        {
            // Reinitialising the model refreshes the update time and sales on every rebuild.
            model.Initialize();
            view.SetupTime(model.NextUpdateTime);
            view.SetupPlayerSales(model.Sales);

            // With no player sales there is no tab to select.
            if (model.Sales.Count == 0) return;
            // Reselecting the stored tab keeps the current player selected across rebuilds, such
            // as after an item sells.
            var target = view._.PlayersDataGroup.itemViews[selectedPlayerSale];
            view._.PlayersDataGroup.tabGroup.SelectTab(target, true);
        }
        private void GoToPlayerHandler()
        {
            // Uses the sale recorded by the last tab selection, which is the first one right after
            // opening or an update.
            var trade = model.Sales[selectedPlayerSale].worldTrade;
            WorldTradeTools.Mono.GenerateSave(trade, true);
        }

        private void PlayerSaleSelectedHandler(SaleItemVO selectedItem)
        {
            // The index comes from the model list so GoToPlayer and later rebuilds point at the
            // same sale.
            selectedPlayerSale = model.Sales.IndexOf(selectedItem);
            var saleItems = model.GetSaleDetailsFor(selectedItem.worldTrade);
            view.ShowDetails(selectedItem, saleItems);
        }
        private void SaleItemSelectedHandler(SaleItemVO selectedItem)
        {
            // The window does not change anything itself. Completion is left to whoever handles
            // the emitted event, and the result comes back through the sold event.
            Context.app.Emit(new DoCompleteWorldTradeEvent { trade = selectedItem.playerTrade });
        }
        private void CloseClickHandler()
        {
            WindowService.ContractWindow.Close(true);
            FocusService.Mono.UI.Blur(null);
        }

        protected override void OnClickOut(uGUIEventListener source)
        {
            base.OnClickOut(source);
            CloseClickHandler();
        }

        private void TradesUpdatedHandler()
        {
            // A not-enough-resources popup may refer to trades that no longer exist, so it is
            // closed first.
            if (WindowService.NotEnoughResourcesWindow.IsActive)
            {
                WindowService.NotEnoughResourcesWindow.Close();
            }

            // The sales list may have changed, so the selection falls back to the first sale.
            selectedPlayerSale = 0;
            UpdateWindow();
        }
        
        private void ItemSoldHandler(PlayerTrade trade)
        {
            // Sales that are not world trades do not belong to this window.
            if (!trade.IsWorldTrade) return;
            
            var dataGroup = view._.ItemsDataGroup;
            if (dataGroup != null)
            {
                for (int i = 0; i < dataGroup.items.Count; i++)
                {
                    var item = dataGroup.items[i];
                    // Matches by reference, so only the row for this exact trade object plays the
                    // animation.
                    if (ReferenceEquals(item.playerTrade, trade))
                    {
                        var itemView = dataGroup.GetViewBy(item);
                        if (itemView != null) itemView.ShowResourceAnimations();
                    }
                }
            }

            // Rebuilds without resetting the selection, so the same player tab stays selected.
            UpdateWindow();
        }
    }
}

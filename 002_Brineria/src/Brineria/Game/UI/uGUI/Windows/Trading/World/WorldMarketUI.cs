/*
 * Mediates the world market window between its view, WorldMarketViewModel and game events. It
 * listens to view events for closing, choosing a player's sale, choosing an item and visiting a
 * player. While the window is open it also listens to game events for sold trades and refreshed
 * world trades. Both game subscriptions go into disposer on open and are disposed on close, and a
 * fresh CompositeDisposable then replaces it for the next open. UpdateWindow rebuilds the model,
 * pushes the refresh time and player sales to the view, and reselects the tab at
 * selectedPlayerSale, an index into model.Sales shared by the selection, visit and refresh
 * handlers.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.World
{
    using System;
    using System.Reactive.Disposables;
    using Brineria.Game.Commands;
    using Brineria.Game.Trades;
    using Brineria.Game.UI.uGUI.Windows.Trading.World.Elements;
    using Brineria.MVCS;
    using Brineria.Game.UI.uGUI.Controllers;
    using BRARIMEX;
    using Brineria.UI;
    using BRARIMEX.Serialization;

    public class WorldMarketUI : UIMediator<WorldMarketUIView>
    {
        public readonly WorldMarketViewModel model = new WorldMarketViewModel();
        /// <summary>
        /// Index into model.Sales of the player sale whose details are shown. It is reset to 0 on
        /// open and on a trade refresh, and set from the view by PlayerSaleSelectedHandler.
        /// </summary>
        protected int selectedPlayerSale;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            view.Dispatcher.Subscribe(UIEvents.CLOSE).ToAction(CloseClickHandler);
            view.Dispatcher.Tie<SaleItemVO>(WorldMarketEvent.PLAYER_SALE_SELECTED,PlayerSaleSelectedHandler);
            view.Dispatcher.Tie<SaleItemVO>(WorldMarketEvent.SALE_ITEM_SELECTED, SaleItemSelectedHandler);
            view.Dispatcher.Subscribe(WorldMarketEvent.GO_TO_PLAYER).ToAction(GoToPlayerHandler);
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            // Reset before UpdateWindow so each open selects the first sale's tab.
            selectedPlayerSale = 0;

            disposer.Add(Context.Game.Tie<PlayerTrade, IPackObject>(PlayerTrade.SOLD, ItemSoldHandler));
            disposer.Add(Context.Game.Subscribe(GameEvents.PlayerActiveWorldTradesUpdated).To(TradesUpdatedHandler));

            UpdateWindow();

            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.PlayerValues);
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            
            QuestService.Advance(UIAdvanceData.OpenWorldTradeWindow(
                (GameEntity)GameService.Active.Player.City));

            disposer.Dispose();
            // A disposed CompositeDisposable disposes anything added to it later at once, so a new
            // one is needed for the subscriptions of the next open.
            disposer = new CompositeDisposable();
            
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
        }

        private void UpdateWindow()
        {
            model.Initialize();

            view.SetupTime(model.NextUpdateTime);
            view.SetupPlayerSales(model.Sales);
            
            // With no sales there is no item view to select, so this returns before indexing
            // itemViews.
            if (model.Sales.Count == 0)
            {
                return;
            }
            
            // Indexes the view list with a model index, so the group's itemViews must keep the
            // same order as model.Sales.
            var saleView = view.@_.PlayersDataGroup.itemViews[selectedPlayerSale];
            view.@_.PlayersDataGroup.tabGroup.SelectTab(saleView);

        }


        private void GoToPlayerHandler()
        {
            var trade = model.Sales[selectedPlayerSale].worldTrade;
            WorldTradeTools.Mono.GenerateSave(trade, true);
        }

        private void PlayerSaleSelectedHandler(SaleItemVO selectedItem)
        {
            // Remembers the position so that a later visit or refresh acts on the same sale; the
            // detail items come from the model's lookup for that trade.
            selectedPlayerSale = model.Sales.IndexOf(selectedItem);
            var sales = model.GetSaleDetailsFor(selectedItem.worldTrade);
            view.ShowDetails(selectedItem, sales);
        }

        private void SaleItemSelectedHandler(SaleItemVO selectedItem)
        {
            // Buying is sent as a command event on the app context; the window reacts later, when
            // the game raises PlayerTrade.SOLD.
            Context.app.Emit(new DoCompleteWorldTradeEvent
            {
                trade = selectedItem.playerTrade
            });
        }

        private void CloseClickHandler()
        {
            WindowService.ContractWindow.Close(true);
            FocusService.Mono.UI.Blur();
        }

        protected override void OnClickOut(Brineria.UI.uGUI.uGUIEventListener source)
        {
            base.OnClickOut(source);

            // A click outside the window closes it the same way as the close button.
            CloseClickHandler();
        }

        private void TradesUpdatedHandler()
        {
            // Closes an open not-enough-resources window before the list is rebuilt with the
            // selection back on the first sale.
            if (WindowService.NotEnoughResourcesWindow.IsActive)
            {
                WindowService.NotEnoughResourcesWindow.Close();
            }
            
            selectedPlayerSale = 0;
            UpdateWindow();
        }

        private void ItemSoldHandler(PlayerTrade trade)
        {
            // Only world trades are handled here; sold village trades are ignored.
            if (!trade.IsWorldTrade)
            {
                return;
            }
            
            var worldMarketItemsDataGroup = view.@_.ItemsDataGroup;
            if (worldMarketItemsDataGroup != null)
            {
                // Plays the resource animation on every listed item whose trade is the sold one,
                // before UpdateWindow rebuilds the lists.
                for (int i = 0; i < worldMarketItemsDataGroup.items.Count; i++)
                {
                    var item = worldMarketItemsDataGroup.items[i];

                    if (item.playerTrade != trade)
                    {
                        continue;
                    }

                    var itemView = worldMarketItemsDataGroup.GetViewBy(item);
                    if (itemView != null)
                    {
                        itemView.ShowResourceAnimations();
                    }
                }
            }

            UpdateWindow();
        }
    }

    /// <summary>
    /// Event keys for this window, resolved by name from an event scope for this type.
    /// PLAYER_SALE_SELECTED and SALE_ITEM_SELECTED carry the chosen SaleItemVO; GO_TO_PLAYER
    /// carries no data.
    /// </summary>
    public struct WorldMarketEvent
    {
        static readonly IEventScope routes = EventScopeFactory.OfType(typeof(WorldMarketEvent));

        public static readonly EventTemplate<SaleItemVO> PLAYER_SALE_SELECTED
            = (EventTemplate<SaleItemVO>) routes.Require(nameof(PLAYER_SALE_SELECTED));

        public static readonly EventTemplate<SaleItemVO> SALE_ITEM_SELECTED
            = (EventTemplate<SaleItemVO>) routes.Require(nameof(SALE_ITEM_SELECTED));

        public static readonly EventTemplate GO_TO_PLAYER
            = (EventTemplate) routes.Require(nameof(GO_TO_PLAYER));
    }
}

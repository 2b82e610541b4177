/*
 * View for the world market window. On initialize it binds its named child elements through Links,
 * forwards both data groups' selection events and the visit button click onto its own dispatcher,
 * where the mediator listens, and hides the visit button. The mediator then feeds it the refresh
 * time, the list of player sales and the items of the chosen sale. Once a time has been set,
 * LateUpdate redraws the countdown text every frame.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.World
{
    using System;
    using Brineria.Collections;
    using Brineria.Game.UI.Symbols;
    using Brineria.Game.UI.uGUI.Windows.Trading.World.Elements;
    using Brineria.MVCS;
    using Brineria.UI;
    using Brineria.UI.uGUI;
    using BRARIMEX.Collections;

    public class WorldMarketUIView : View, IStaticRenderer
    {
        /// <summary>
        /// Named child lookups, populated from this game object in OnInitialize before any link is
        /// used.
        /// </summary>
        public readonly Links @_ = new Links();
        private PlayerGameContract _nextUpdateTime;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            @_.InitLinks(gameObject);
            
            @_.CloseButton.SubscribeClick(NotifyClose);
            
            // Re-emits the groups' selection events from this view's dispatcher, which is where
            // WorldMarketUI subscribes.
            @_.PlayersDataGroup.Dispatcher.Subscribe(WorldMarketEvent.PLAYER_SALE_SELECTED).To(Dispatcher);
            @_.ItemsDataGroup.Dispatcher.Subscribe(WorldMarketEvent.SALE_ITEM_SELECTED).To(Dispatcher);
            
            @_.VisitButton.SubscribeClick(() => WorldMarketEvent.GO_TO_PLAYER.Emit(Dispatcher));
            @_.VisitButton.SetVisible(false);

            Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
        }

        public void RenderStatic()
        {
            @_.VisitButton.Label.SetText(TextService.WorldMarket.VisitButton);
            @_.TitleText.SetText(TextService.WorldMarket.Title);
            @_.SubtitleText.SetText(TextService.WorldMarket.Subtitle);
        }

        private void CloseHandler()
        {
        }

        public void SetupTime(PlayerGameContract nextUpdateTime)
        {
            this._nextUpdateTime = nextUpdateTime;
        }

        protected void LateUpdate()
        {
            // Null until SetupTime is called, so the countdown text stays unchanged until the
            // mediator supplies a time.
            if (_nextUpdateTime == null)
            {
                return;
            }
            
            // Recomputed every frame from TimeLeft, so the text counts down without further calls.
            var text = TextService.WorldTradingUI.RefreshIn(_nextUpdateTime.TimeLeft);
            @_.TimeText.SetText(text);
        }

        public void SetupPlayerSales(DynamicArray<SaleItemVO> sales)
        {
            @_.PlayersDataGroup.SetData(sales);
        }

        /// <summary>
        /// Refreshes every player-sale view whose current data equals the given value. The match
        /// uses Equals, so it depends on how SaleItemVO defines equality.
        /// </summary>
        public void UpdateItem(SaleItemVO data)
        {
            var playerSales = @_.PlayersDataGroup.itemViews;
            for (int i = 0; i < playerSales.Count; i++)
            {
                var playerSale = playerSales[i];
                if (playerSale.Data.Equals(data))
                {
                    playerSale.SetData(data);
                }
            }
        }

        /// <summary>
        /// Replaces the item list with the chosen sale's items and shows that player's name.
        /// </summary>
        public void ShowDetails(SaleItemVO data, System.Collections.Generic.IList<SaleItemVO> items)
        {
            @_.ItemsDataGroup.SetData(items);
            @_.NameText.SetText(data.playerName);
        }

        /// <summary>
        /// Releases every item view in both data groups, in addition to the base resources.
        /// </summary>
        public override void ReleaseResources()
        {
            base.ReleaseResources();

            foreach (var worldMarketItemView in @_.ItemsDataGroup.itemViews)
            {
                worldMarketItemView.ReleaseResources();
            }
            
            foreach (var worldMarketItemView in @_.PlayersDataGroup.itemViews)
            {
                worldMarketItemView.ReleaseResources();
            }
        }

        /// <summary>
        /// Each property resolves a child element by the string key it passes to the store's
        /// Require helpers. Text elements are built through UIFactory.GetTextFunc.
        /// </summary>
        public class Links : UILinksStore
        {
            public IUIText TitleText
            {
                get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); }
            }

            public AnimatedButton CloseButton
            {
                get { return RequireLinks<AnimatedButton>("close-button"); }
            }

            public IUIText TimeText
            {
                get { return RequireCacheByObject<IUIText>("time-text", UIFactory.GetTextFunc); }
            }

            public AnimatedButton VisitButton
            {
                get { return RequireLinks<AnimatedButton>("visit-button"); }
            }

            public IUIText NameText
            {
                get { return RequireCacheByObject<IUIText>("name-text", UIFactory.GetTextFunc); }
            }

            public IUIText SubtitleText
            {
                get { return RequireCacheByObject<IUIText>("trader-items-title", UIFactory.GetTextFunc); }
            }

            public WorldMarketItemsDataGroup ItemsDataGroup
            {
                get { return RequireView<WorldMarketItemsDataGroup>("items-data-group"); }
            }

            public PlayersSalesDataGroup PlayersDataGroup
            {
                get { return RequireView<PlayersSalesDataGroup>("players-data-group"); }
            }
        }
    }
}

/*
 * Shows the depart panel of the canoe trading window: the slot row, a sell button that switches
 * between a depart look and an empty look, and the total reward and time of the queued sales. Each
 * update reads the shared canoe view model, so UpdateWidget and UpdateSlots have to be called
 * again after the model changes. Clicking the button only emits DEPART on this view's dispatcher.
 * TradingCanoeView forwards that event to its own dispatcher, where TradingCanoeUI runs the
 * departure.
 */
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe
{
    public class DepartWidgetView : View, IStaticRenderer
    {
        public class Links : UILinksStore
        {
            public TradingCanoeSellButton SellButton => RequireLinks<TradingCanoeSellButton>("sell-button");
            
            public IUIText SellLabel => RequireCacheByObject<IUIText>("sell-label", UIFactory.GetTextFunc);
            
            public SlotDataGroup SlotItems => RequireView<SlotDataGroup>("slot-items");
        }

        public class TradingCanoeSellButton : UILinksStore
        {
            public GameObject DepartState => RequireContainer("depart-state");
            public GameObject EmptyState => RequireContainer("empty-state");

            public AnimatedButton SellButton => RequireLinks<AnimatedButton>("sell-button");

            public IUIText ButtonLabel => RequireCacheByObject<IUIText>("button-label", UIFactory.GetTextFunc);

            public IUIText SellLabel => RequireCacheByObject<IUIText>("sell-label", UIFactory.GetTextFunc);

            /// <summary>
            /// Keyed by bool: true shows the depart container and false the empty container.
            /// Initialize fills it once the links are resolved.
            /// </summary>
            protected StateCollection states = new ViewCollection();

            public ButtonLinks PriceWidget => RequireLinks<ButtonLinks>("price-widget");
            
            public ButtonLinks TimeWidget => RequireLinks<ButtonLinks>("time-widget");

            public override void Initialize()
            {
                base.Initialize();
                states.SubmitViewState(true, DepartState);
                states.SubmitViewState(false, EmptyState);
            }

            public void UpdateState(bool hasItems)
            {
                states.ActivateState(hasItems);
            }
        }

        protected TraidngCanoeViewModel model;
        
        public readonly Links _ = new Links();

        public DepartWidgetView()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            // Resolved from the locator through the binding made in TradingCanoeUI's static
            // constructor, so this widget reads the same model that the mediator changes.
            model = Services.Locator.Get<TraidngCanoeViewModel>();
            _.InitLinks(gameObject);

            // The click emits DEPART here instead of calling the model. The departure itself runs
            // in TradingCanoeUI.
            _.SellButton.SellButton.SubscribeClick( () => {
                Dispatcher.EmitID(TradingCanoeView.DEPART);
            });
        }

        public void RenderStatic()
        {
            _.SellLabel.SetText(TextService.TradingCanoeUI.TimeToSaleLabel);
            _.SellButton.ButtonLabel.SetText(TextService.TradingCanoeUI.DepartButton);
            
            _.SellButton.PriceWidget.Label.SetText(GameLang.TRADING_CANOE_REWARD_LABEL);
            _.SellButton.TimeWidget.Label.SetText(GameLang.TRADING_CANOE_TIME_LABEL);
        }

        public void UpdateWidget()
        {
            var hasItems = model.HasItemsToTrade;
            // The state is switched before the early return. With no Edit or Filled slot the empty
            // look appears and the price and time labels are not touched.
            _.SellButton.UpdateState(hasItems);
            if (!hasItems)
            {
                return;
            }
            
            var departPrice = TextService.Formatters.Numeric(model.GetDepartPrice());
            _.SellButton.PriceWidget.Value.SetText(departPrice);

            // The int cast truncates the time before formatting, so 12.7 becomes 12.
            var departTime = TextService.Formatters.GetTime((int) model.GetDepartTime());
            _.SellButton.TimeWidget.Value.SetText(departTime);
        }

        public void UpdateSlots()
        {
            _.SlotItems.SetData(model.slots);
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();

            // Each slot view clears its filled icon sprite in its own ReleaseResources.
            foreach (var itemView in _.SlotItems.itemViews)
            {
                itemView.ReleaseResources();
            }
        }
    }
}

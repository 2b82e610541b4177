/*
 * Shows the item list with storage tabs and a close button, and reports clicks as events on
 * mainDispatcher. An item click emits ItemSelected, the close button emits CLOSE, and a tab emits
 * TabSelectedEvent with the tab's inventory id.
 */
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements;
using Brineria.MVCS;
using Brineria.UI;
using UnityEngine.EventSystems;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe
{
    public class TradingCanoeWindowView : View, IStaticRenderer
    {
        public class Links : UILinksStore
        {
            public IUIText TitleText => RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);

            public AnimatedButton CloseButton => RequireLinks<AnimatedButton>("close-button");

            public TradingCanoeItemsDataGroup Items => RequireView<TradingCanoeItemsDataGroup>("items");

            public TabContainer Tabs => RequireLinks<TabContainer>("tabs-container");
        }
        
        public IEventDispatcher mainDispatcher;

        /// <summary>
        /// Points at the most recently initialized instance.
        /// </summary>
        public static TradingCanoeWindowView I;

        public readonly Links _ = new Links();

        public TradingCanoeWindowView() : base()
        {
        }

        protected override void OnInitialize() {
            I = this;

            base.OnInitialize();

            _.InitLinks(gameObject);

            // Runs for each item view the group registers, so items added later also get the click
            // listener.
            _.Items.RegisterItemViewHandler += item => {
                item.EventListener.AddEvent(EventTriggerType.PointerClick, evt => {
                    // mainDispatcher is read when the click happens, so it only has to be set
                    // before the first click. TradingCanoeView sets it during its own
                    // initialization.
                    mainDispatcher.Emit(new ItemSelected {item = item.entity});
                });
            };

            _.CloseButton.SubscribeClick(() => {
                UIEvents.CLOSE.Emit(this, mainDispatcher);
            });
            
            _.Tabs.group.onTabSelected += tab => {
                mainDispatcher.Emit(new TabSelectedEvent { selectedStorage = tab.invetoryId });
            };
        }

        public void RenderStatic()
        {
            _.TitleText.SetText(TextService.TradingCanoeUI.Title);
           
            _.Tabs.ProductsTab._.Label.SetText(TextService.TradeUI.ProductsTab);
            _.Tabs.ResourcesTab._.Label.SetText(TextService.TradeUI.ResourcesTab);
        }
    }
}

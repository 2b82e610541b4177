/*
 * Holds the trading window's two tab views and the tab group they belong to. RenderStatic sets
 * each tab's label from the trade UI texts and registers the tab with the group.
 * TradingBoatsWindow listens to the group's selection event to switch the storage it lists.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.UI;
using Brineria.UI.uGUI;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Elements
{
    public class TabGroupLinks : UILinksStore, IStaticRenderer
    {
        public TabGroup<StaticTab> group = new TabGroup<StaticTab>();

        public StaticTab ResourceTab { get { return RequireView<StaticTab>("RESOURCE-TAB"); } }
        public StaticTab ProductsTab { get { return RequireView<StaticTab>("PRODUCTS-TAB"); } }

        public override void Initialize()
        {
            base.Initialize();
        }

        public void RenderStatic()
        {
            InitTab(ResourceTab, TextService.TradeUI.ResourcesTab);
            InitTab(ProductsTab, TextService.TradeUI.ProductsTab);
        }

        void InitTab(StaticTab tab, string label)
        {
            tab._.Label.SetText(label);
            this.group.RegisterTab(tab);
        }
    }
}

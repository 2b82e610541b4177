/*
 * Sets up the trading canoe's two inventory tabs. The resources tab gets id 1 and the products tab
 * id 2; each is labelled from the text service and added to one shared tab group.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements
{ 
  using Brineria.UI;
  using Brineria.Game.UI.uGUI.UIComponents;

  public class TabContainer : UILinksStore
  {
    public readonly TabGroup<InventoryTab> group = new TabGroup<InventoryTab>();

    public InventoryTab ResourcesTab{ get { return RequireView<InventoryTab>("resource-tab"); } }

    public InventoryTab ProductsTab{ get { return RequireView<InventoryTab>("products-tab"); } }

    public override void Initialize()
    {
      base.Initialize();
      RegisterTab(ResourcesTab, TextService.TradeUI.ResourcesTab, 1);
      RegisterTab(ProductsTab, TextService.TradeUI.ProductsTab, 2);
    }

    private void RegisterTab(InventoryTab tab, string label, int inventoryId)
    {
      // The id and label are set before the tab is added to the group.
      tab.invetoryId = inventoryId;
      tab.@_.Label.SetText(label);
      group.RegisterTab(tab);
    }
  }
}

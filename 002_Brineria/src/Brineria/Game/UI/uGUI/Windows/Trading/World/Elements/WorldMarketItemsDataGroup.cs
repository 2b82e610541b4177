/*
 * Forwards each item view's sale-item selection event to this group's own dispatcher as the view
 * is registered, so listeners on the group receive item clicks.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.World.Elements
{
    using Brineria.Game.UI.uGUI.UIComponents;
    using Brineria.MVCS;

    public class WorldMarketItemsDataGroup : ConstDataGroup<WorldMarketItemView,SaleItemVO>
    {
        protected override void  OnInitialize()
        {
            base.OnInitialize();
            RegisterItemViewHandler += item =>
            {
                item.Dispatcher.Subscribe(WorldMarketEvent.SALE_ITEM_SELECTED).To(Dispatcher);
            };
        }
    }
}

/*
 * Lists player sale items as a tab group. Each item view is registered as a tab when the data
 * group creates it. Selecting a tab publishes the item's SaleItemVO as
 * WorldMarketEvent.PLAYER_SALE_SELECTED. Events from the group's listener bubble outward.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.World.Elements
{
    using UI.uGUI;
    using MVCS;
    using UnityEngine;
    using Brineria.Game.UI.uGUI.UIComponents;

    public class PlayersSalesDataGroup : DataGroup<PlayerSaleItem, SaleItemVO>
    {
        public TabGroup<PlayerSaleItem> tabGroup = new TabGroup<PlayerSaleItem>();

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Runs for each item view the group registers, so every rendered sale becomes a tab.
            RegisterItemViewHandler += item =>
            {
                tabGroup.RegisterTab(item);
            };

            tabGroup.onTabSelected += item =>
            {
                // Emits the selected item's Data on this group's dispatcher.
                WorldMarketEvent.PLAYER_SALE_SELECTED.Emit(item.Data, Dispatcher);
            };

            EventListener.EventRoute = Brineria.UI.EventRouting.Bubble;
        }
    }
}

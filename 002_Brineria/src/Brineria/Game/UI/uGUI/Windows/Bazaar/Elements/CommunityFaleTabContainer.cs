/*
 * Groups the tab renderers in a TabGroup and reports the selected tab by its id. Each item view is
 * registered with the group as it is created, and a group selection becomes
 * onSelected(tab.Data.id).
 */
using System;
using Brineria.Game.UI.uGUI.UIComponents;

namespace Brineria.Game.UI.uGUI.Windows.Bazaar.Elements
{
    public class CommunityFaleTabContainer : ConstDataGroup<TabItem, TabData>
    {
        public Action<int> onSelected;
        protected TabGroup<TabItem> group = new TabGroup<TabItem>();

        protected override void OnInitialize()
        {
            base.OnInitialize();

            RegisterItemViewHandler += (item) => {
                group.RegisterTab(item);
            };

            group.onTabSelected += TabSelectedHandler;
        }

        void TabSelectedHandler(TabItem tab)
        {
            onSelected(tab.Data.id);
        }

        public void Select(int selectedTab, bool force = false)
        {
            // selectedTab indexes itemViews by position, not by tab id, and force is passed
            // through to SelectTab.
            group.SelectTab(itemViews[selectedTab], force);
        }
    }
}

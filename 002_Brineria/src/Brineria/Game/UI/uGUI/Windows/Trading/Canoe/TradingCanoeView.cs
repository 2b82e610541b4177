/*
 * Root view of the canoe trading window, holding the item list window, the configurator and the
 * depart widget. It gives the item window this view's dispatcher and forwards DEPART from the
 * depart widget, so every user event reaches TradingCanoeUI through one dispatcher. It also
 * exposes the refresh methods that the mediator calls when the model changes.
 */
using System;
using Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe
{
    public class TradingCanoeView : View
    {
        public class Links : ElementLinker
        {
            public TradingCanoeWindowView TradingWindow => RequireView<TradingCanoeWindowView>("trading-window");

            public TradingCanoeConfigurator Configurator => RequireLinks<TradingCanoeConfigurator>("conficurator");

            public DepartWidgetView DepartWidgetView => RequireView<DepartWidgetView>("depart-widget-view");
        }

        public TraidngCanoeViewModel model;

        public readonly Links _ = new Links();

        public static readonly EventID DEPART = "DEPART";

        public TradingCanoeView() : base()
        {
        }

        protected override void OnInitialize() {
          base.OnInitialize();

          _.InitLinks(gameObject);

          // Item clicks, the close button and tab events from the item window are emitted on this
          // dispatcher.
          _.TradingWindow.mainDispatcher = Dispatcher;
          _.DepartWidgetView.Dispatcher.Subscribe(DEPART).To(Dispatcher);
        }

        public void SetWindowData(DynamicArray<GameEntity> items)
        {
            _.TradingWindow._.Items.SetData(items);
        }

        public void SelectTab(int selectedTab)
        {
            var matrix = _.TradingWindow._.Tabs;
            // 1 selects the resources tab, and any other value selects the products tab.
            var tab = selectedTab == 1 ? matrix.ResourcesTab : matrix.ProductsTab;
            matrix.group.SelectTab(tab);
        }

        public void UpdateSlots()
        {
            _.DepartWidgetView.UpdateSlots();
            _.Configurator.UpdateView();
        }
        
        public void UpdateItem(GameEntity data)
        {
            // Entities missing from the current tab's list are skipped, so a change to an item
            // from another storage does nothing here.
            if(_.TradingWindow._.Items.items.Contains(data) == false) {
                return;
            }
          
            var item = _.TradingWindow._.Items.GetViewBy(data);
            if (item != null) {
                item.SetData(data);
            }
        }

        public void UpdateDepartWidget()
        {
            _.DepartWidgetView.UpdateWidget();
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();
            _.DepartWidgetView.ReleaseResources();

            // The item views are released one by one, in addition to the depart widget.
            foreach (var itemView in _.TradingWindow._.Items.itemViews)
            {
                itemView.ReleaseResources();
            }
        }
    }
}

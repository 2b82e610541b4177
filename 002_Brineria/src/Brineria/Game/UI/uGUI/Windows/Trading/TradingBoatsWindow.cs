/*
 * Item grid of the trading window, with a close button and two tabs, each listing the sellable
 * entities of one player storage. Each grid view gets a hint, the player data and the owning
 * TradingBoatsUI as it is registered. It needs these so its count can subtract what is already in
 * sale entries. Selecting a tab rebuilds the grid from that tab's storage, and each repaint
 * reselects the resource tab.
 */
using System.Collections.Generic;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using UnityEngine;
using Brineria.Game.UI.uGUI.Windows.Trading.Elements;

namespace Brineria.Game.UI.uGUI.Windows.Trading
{
    public class TradingBoatsWindow : uGUIElement
    {
        /// <summary>
        /// Maps each tab's game object to a function returning the storage that tab lists.
        /// </summary>
        private Dictionary<GameObject, GetStorage> _resourceProvider;
        public TradingBoatsUI main;
        public readonly Linker _ = new Linker();

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(_, gameObject);

            _.Grid.RegisterItemViewHandler += itemView =>
            {
                // Each registered view gets a hint offset to the side. It also gets the player
                // data and owning window that SetData reads to count free units.
                HintManager.Mono.RegisterHint(itemView, HintManager.GameEntityHint, LiveValue.Create(() => itemView.Data), new HintOptions { xRelativeOffset = 0, xOffset = -70 });
                itemView.playerData = main.Data;
                itemView.main = main;
            };

            // The resource tab reads storage type 1 and the products tab reads storage type 2 from
            // the player's inventory.
            _resourceProvider = new Dictionary<GameObject, GetStorage>
            {
                { _.Tabs.ResourceTab.gameObject, () => StorageExtractor(1) },
                { _.Tabs.ProductsTab.gameObject, () => StorageExtractor(2) },
            };

            _.Tabs.group.onTabSelected += toggle => { SetupTab(toggle.gameObject); };
            _.Close.SubscribeClick(Command.Create(() => { WindowService.ContractWindow.Close(true); }, null));
        }

        PlayerStorage StorageExtractor(int storageType)
        {
            var player = main.Data.GetPlayerOrMock();
            return player.Inventory.GetStorage(storageType);
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();

            _.Title.SetText(TextService.TradeUI.Header);

            // Every repaint selects the resource tab, passing true, then sets the tab labels and
            // registers both tabs with the group.
            _.Tabs.group.SelectTab(_.Tabs.ResourceTab, true);
            _.Tabs.RenderStatic();
        }

        public void UpdateItem(GameEntity item)
        {
            // Does nothing for an item without a view in the grid, for example one on the other
            // tab.
            var itemView = GetItem(item);
            if (itemView == null)
                return;

            itemView.SetVisible(true);
            itemView.SetData(item);
        }

        private void SetupTab(GameObject tabGo)
        {
            var storage = _resourceProvider[tabGo]();
            // A missing storage gives an empty grid.
            var entities = storage != null ? storage.AsArray() : new GameEntity[0];

            var filtered = new BRARIMEX.Collections.DynamicArray<GameEntity>();
            foreach (var entity in entities)
            {
                if (!entity.AsItem().CanSell)
                    continue;

                filtered.Add(entity);
            }

            _.Grid.SetData(filtered);

            // After the grid is rebuilt, rows of items already in sale entries are given their own
            // data again. This makes their shown count subtract what is placed in slots.
            foreach (var entry in main.saleEntries)
            {
                var view = _.Grid.GetViewBy(entry.Value.item);
                if (view != null)
                    view.SetData(view.Data); // update state
            }
        }

        public TradingItemView GetItem(GameEntity item)
        {
            return _.Grid.GetViewBy(item);
        }

        private delegate PlayerStorage GetStorage();

        public class Linker : UILinksStore
        {
            public IUIText Title { get { return RequireCacheByObject<IUIText>("TITLE-TEXT", UIFactory.GetTextFunc); } }
            public AnimatedButton Close { get { return RequireLinks<AnimatedButton>("X-BTN"); } }
            public TradingDataGroup Grid { get { return RequireComponentByObject<TradingDataGroup>("GRID"); } }
            public TabGroupLinks Tabs { get { return RequireLinks<TabGroupLinks>("TABS"); } }
        }
    }
}

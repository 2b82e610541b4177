/*
 * Builds the per-tab catalogue of items that the community fale window lists, and runs their
 * purchase. Construct groups qualifying items by BazaarTabId into availableBazaarItems and derives
 * a sorted Tabs list from the keys, and Initialize runs it only once. BuyItem hands a one-unit
 * Deal to an Exchange. On success the exchange records the purchase, drops a bought recipe item
 * from its tab list, then fires onItemBought and onUpdateItems so the window can animate and
 * redraw.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.Commands;
using Brineria.ResourceSystem;
using Brineria.UI;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Bazaar
{
    public class CommunityFaleViewModel
    {
        public Action onUpdateItems;
        public Action<ItemEntity> onItemBought;
        /// <summary>
        /// Maps a tab id to the items listed under it; it stays null until Construct runs, which is
        /// what Initialize checks.
        /// </summary>
        protected Dictionary<int, DynamicArray<ItemEntity>> availableBazaarItems;

        public DynamicArray<TabData> Tabs
        {
            get;
            private set;
        }

        public void Construct()
        {
            this.availableBazaarItems = new Dictionary<int, DynamicArray<ItemEntity>>();
            foreach (var item in GameData.Items)
            {
                if (item.IsBazaarRecipeItem())
                {
                    // Recipe items the active player already holds (GetCount above zero) are left
                    // out, while non-recipe items pass whatever the count; this filter runs only
                    // when the catalogue is built.
                    if (item.IsRecept)
                    {
                        var haveCount = GameService.ActivePlayer.GetCount(item);
                        if (haveCount > 0) continue;
                    }

                    this.AddToRegistry(item);
                }
            }

            this.Tabs = new DynamicArray<TabData>();
            foreach (var tab in this.availableBazaarItems.Keys)
            {
                // The icon uri is built from the tab id, so tab 3 gets
                // "icons/communityFale/tab_3".
                this.Tabs.Add(new TabData { id = tab, icon = AssetUri.Parse("icons/communityFale/tab_" + tab) });
            }
            // Dictionary key order is not defined, so the tabs are sorted afterwards by id through
            // TabData.CompareTo.
            this.Tabs.Sort();
        }

        void AddToRegistry(ItemEntity item)
        {
            DynamicArray<ItemEntity> tabData;
            // The first item seen for a tab creates its list, so every key has a non-empty list
            // when the catalogue is built.
            if (!this.availableBazaarItems.TryGetValue(item.BazaarTabId, out tabData))
            {
                tabData = new DynamicArray<ItemEntity>();
                this.availableBazaarItems.Add(item.BazaarTabId, tabData);
            }

            tabData.Add(item);
        }

        public void Initialize()
        {
            if (this.availableBazaarItems == null)
            {
                Construct();
            }
        }

        public DynamicArray<ItemEntity> GetTabData(int tabId)
        {
            // Throws KeyNotFoundException for an id that has no list; every id in Tabs comes from
            // these keys and is present.
            return this.availableBazaarItems[tabId];
        }

        public void BuyItem(ItemEntity bazaarItem)
        {

            // The deal costs the item's bazaarPrice and transfers exactly one unit of the item to
            // the player.
            var deal = new Deal(bazaarItem.bazaarPrice, new DynamicArray<GameEntityTransfer> {
                GameEntityTransfer.Player(new GameEntityCount(bazaarItem, 1))
            });
            new Exchange<ItemEntity>().Context(bazaarItem).Deal(deal).Success(CheckExchangeSuccess).ResolveNew();
        }

        void CheckExchangeSuccess(ItemEntity item)
        {
            var errorCode = 0;
            // A negative code is only logged; the removal and both callbacks below still run.
            if ((errorCode = GameService.ActivePlayerService.BuyBazaarItem(item)) < 0)
            {
                Debug.LogError("Can't buy bazaar item, error" + errorCode);
            }

            if(item.IsRecept)
            {
                // A bought recipe leaves its tab list, but the tab stays in Tabs even when its
                // list becomes empty.
                var list = availableBazaarItems[item.BazaarTabId];
                list.Remove(item);
            }

            // Both delegates are invoked without a null check, so the window must subscribe before
            // any purchase can succeed.
            this.onItemBought(item);
            this.onUpdateItems();
        }

    }
}

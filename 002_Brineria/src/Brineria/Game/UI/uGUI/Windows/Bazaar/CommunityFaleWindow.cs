/*
 * Mediates between the community fale view and its view model. OnInitialize builds the model once
 * and wires view clicks to model calls, and model callbacks back to a redraw and the purchase
 * animation. OnOpened redraws and starts listening to the active player's property changes to keep
 * the obsidian counter current. OnClosed stops listening and advances the open-bazaar quest, so
 * opening and closing must stay paired to avoid duplicate subscriptions.
 */
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using System.ComponentModel;
using BRARIMEX.Collections;

namespace Brineria.Game.UI.uGUI.Windows.Bazaar
{
    public class CommunityFaleWindow : UIMediator<CommunityFaleView>
    {
        /// <summary>
        /// Used as a position among the tab views, not as a tab id; within this class it is only
        /// read, so it stays 0 and Redraw reselects the first, lowest-id tab.
        /// </summary>
        protected int selectedTab;
        /// <summary>
        /// Created with the window, so its catalogue is built once per window instance and reused
        /// across openings.
        /// </summary>
        protected CommunityFaleViewModel model = new CommunityFaleViewModel();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            model.Initialize();
            this.view.onCategorySelected += CategorySelectedHandler;
            this.view.onItemBuyClick += ItemBuyClick;
            this.model.onUpdateItems += Redraw;
            this.model.onItemBought += ItemBoughtHandler;

            this.view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
        }

        void ItemBoughtHandler(ItemEntity item)
        {
            view.ShowExchangeObsidianAnimation(item);
        }

        
        protected override void OnOpened()
        {
            base.OnOpened();
            Redraw();

            GameService.ActivePlayer.PropertyChanged += PropertyChangedHandler;
        }
       
        /// <summary>
        /// Any property change refreshes the counter, whichever property changed.
        /// </summary>
        void PropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            UpdateObsidianCounter();
        }

        void UpdateObsidianCounter()
        {
            var obsidianCount = GameConstants.OBSIDIAN_STONE.HaveCount();
            view.UpdateObsidianWidget(obsidianCount);
        }

        protected void Redraw()
        {
            this.view.InitTabs(this.model.Tabs);
            // With no tabs there is nothing to select, so an empty list taken from
            // DynamicArray<ItemEntity>.Lazy clears the item list and is handed back right after.
            if(model.Tabs.Count == 0)
            {
                var empty = DynamicArray<ItemEntity>.Lazy.Get();
                view.UpdateItems(empty);
                DynamicArray<ItemEntity>.Lazy.Return(empty);
            } else {
                this.view.SelectTab(selectedTab, force:true);
            }

            UpdateObsidianCounter();
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            QuestService.Advance(UIAdvanceData.OpenBazaar(GameService.Active.Player.City));
            GameService.ActivePlayer.PropertyChanged -= PropertyChangedHandler;
        }

        void CloseHandler()
        {
            // The contract window is closed before this one.
            WindowService.ContractWindow.Close(true);
            this.Close (true);
        }

        void ItemBuyClick(ItemEntity bazaarItem)
        {
            model.BuyItem(bazaarItem);
        }

        private void CategorySelectedHandler(int selectedCategoryId)
        {
            // Throws if the view reports an id that has no tab list in the model.
            var data = model.GetTabData(selectedCategoryId);
            this.view.UpdateCategoryName(selectedCategoryId);
            view.UpdateItems(data);
        }
    }
}

/*
 * Holds the bank window's three tabs, tying each tab object to its BankTabId and registering it in
 * a TabGroup that handles selection. Initialize has to run before SelectTab or UpdateTabs, because
 * it fills the id-to-tab map that both of them read. UpdateTabs shows the offers tab only from a
 * configured player level. It then turns each tab's badge on or off, depending on whether any
 * payment on that tab accepts a discount the player currently has active.
 */
using System.Collections.Generic;
using Brineria;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;

namespace Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements
{
    public class BankTabContainer : UILinksStore
    {
        /// <summary>
        /// This group handles which tab is selected. SelectTab passes its force flag through to it.
        /// </summary>
        public readonly TabGroup<BankTab> group = new TabGroup<BankTab>();
        
        /// <summary>
        /// Filled only by InitTab. Dictionary.Add throws on a repeated id, so Initialize must not
        /// run twice on the same instance.
        /// </summary>
        protected Dictionary<BankTabId, BankTab> tabMap = new Dictionary<BankTabId, BankTab>();
        public BankTab CoinsTab => RequireView<BankTab>("coin-tab");
        public BankTab MoneyTab => RequireView<BankTab>("money-tab");
        public BankTab OffersTab => RequireView<BankTab>("offers-tab");
        /// <summary>
        /// Each tab is tagged with its id, mapped and registered in the group, in the order Coins,
        /// Money, Offers.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            
            InitTab(CoinsTab, BankTabId.Coins);
            InitTab(MoneyTab, BankTabId.Money);
            InitTab(OffersTab, BankTabId.Offers);
        }

        private void InitTab(BankTab tab, BankTabId tabId)
        {
            tab.tabId = tabId;
            tabMap.Add(tabId, tab);
            group.RegisterTab(tab);
        }

        /// <summary>
        /// The dictionary indexer throws for an id that was never registered, including every id
        /// when Initialize has not run yet.
        /// </summary>
        public void SelectTab(BankTabId tabId, bool force)
        {
            var targetTab = tabMap[tabId];
            group.SelectTab(targetTab, force);
        }

        /// <summary>
        /// The offers tab is shown when the player level is at or above the configured unlock
        /// level. For example, with an unlock level of 5, level 5 shows it and level 4 hides it.
        /// </summary>
        public void UpdateTabs(BankWindowData data)
        {
            var level = GameService.ActivePlayer.Level;
            var unlockLevel = GameData.DynamicConfig.locks.bankChestTabUnlockLevel;
            var showOffers = level >= unlockLevel;
            
            OffersTab.TrySetActive(showOffers);
            
            UpdateOfferOnTabs(data);
        }

        /// <summary>
        /// Only the Coins and Money tabs can get a badge. The Offers id matches no case, so its
        /// showOffer stays false and its badge is always turned off.
        /// </summary>
        private void UpdateOfferOnTabs(BankWindowData data)
        {
            foreach (var tabPair in tabMap)
            {
                var showOffer = false;

                switch (tabPair.Key)
                {
                    case BankTabId.Coins:
                    case BankTabId.Money:
                        // The temporary array from DynamicArray.Lazy is disposed when the using
                        // block ends, including when the loop breaks early.
                        using (var payments = DynamicArray<PaymentBountyEntity>.Lazy.Get())
                        {
                            data.GetPaymentsFor(tabPair.Key, payments);

                            foreach (var payment in payments)
                            {
                                var discountType = payment.acceptableDiscount;
                                if (discountType == DiscountType.None)
                                {
                                    continue;
                                }

                                var discounts = GameService.ActivePlayer.Discounts;
                                // The loop stops at the first payment whose discount type is
                                // active. Payments whose type is None never turn the badge on.
                                showOffer = discounts.HasActiveDiscount(discountType);
                                if (showOffer)
                                {
                                    break;
                                }
                            }
                        }

                        break;
                }
                
                tabPair.Value.OfferBadge.Activate(showOffer);
            }
        }
    }

    public class BankTab : StaticTab
    {
        /// <summary>
        /// Assigned by BankTabContainer.InitTab rather than set in the scene.
        /// </summary>
        public BankTabId tabId;

        public GameObject OfferBadge => _["badge"];
    }
}

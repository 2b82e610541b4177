/*
 * Runs the bank window: it sets the title, shows the items for the chosen tab in one of two scroll
 * areas, and keeps a discount badge with its countdown in step with the shown items. Item views
 * created by either data group have their BankItemSelectedEvent relayed to the window's own
 * dispatcher. UpdateItems is the entry point for new data; it fills the right group and then
 * recomputes the badge. LateUpdate then refreshes the badge timer each frame while the badge is
 * visible. ReleaseResources clears the icon overrides held by the bounty item views.
 */
using System;
using Brineria;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Windows.BankWindow;
using UnityEngine;
using UnityEngine.UI;
using Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements;
using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Assets.Project.Game.UI.uGUI.Windows.BankWindow
{
    /// <summary>
    /// The Class BankWindowView.
    /// </summary>
    public class BankWindowView : View<BankWindowView.Links>, IStaticRenderer
    {
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Both groups register a handler for each item view they create, so every item's
            // selection event reaches the window dispatcher and listeners subscribe once on the
            // window rather than on each item.
            _.Items.RegisterItemViewHandler += item => item.Dispatcher.Subscribe<BankItemSelectedEvent>().To(Dispatcher);
            _.OfferItems.RegisterItemViewHandler += item => item.Dispatcher.Subscribe<BankItemSelectedEvent>().To(Dispatcher);

            
            _.CloseButton.SubscribeClick(NotifyClose);
        }

        public void RenderStatic()
        {
            _.TitleText.SetText(TextService.BankWindow.Header);
        }

        /// <summary>
        /// Exposes the tab container so outside code can select tabs and refresh their badges
        /// without reaching into the links.
        /// </summary>
        public BankTabContainer TabGroup => _.TabsContainer;

        public void UpdateItems(DynamicArray<BankWindowElementData> buffer, BankTabId tabId)
        {
            // Only the Offers tab uses the offers scroll; any other tab id, such as Coins or
            // Money, shows the bounties scroll and hides the offers one.
            var offers = tabId == BankTabId.Offers;
            
            _.BountiesScroll.Activate(offers == false);
            _.OffersScroll.Activate(offers);

            // The cast gives both branches of the conditional the shared interface type, because
            // the two data groups are different classes and the operator needs a common type.
            var group = offers ? (IBankWindowDataGroup) _.OfferItems : _.Items;
            group.SetData(buffer);

            // The badge is recomputed on every data update, because the set of discount types it
            // depends on changes with the tab.
            UpdateDiscountWidget(buffer);
        }


        #region Discount Widget

        /// <summary>
        /// Shows the badge for the first item in the buffer whose acceptable discount type has an
        /// active player discount. For example, with items whose types are None, A with no active
        /// discount, and B with an active one, the badge takes B's discount. If no item qualifies,
        /// an active Coins discount tagged as a lucky amulet reward is shown instead; otherwise the
        /// badge is hidden.
        /// </summary>
        private void UpdateDiscountWidget(DynamicArray<BankWindowElementData> buffer)
        {
            var discounts = GameService.ActivePlayer.Discounts;
            var hasOffer = false;
            foreach (var itemData in buffer)
            {
                //assume only one discounted sale item is created per tab. otherwise take the first
                var type = itemData.payment.acceptableDiscount;
                if (type == DiscountType.None)
                {
                    continue;
                }

                var discount = discounts.GetActiveDiscount(type);
                // This flag is overwritten for each item with a discount type, but the loop stops
                // on the first match, so it ends true only when a discount was found.
                hasOffer = discount != null;
                
                if (hasOffer)
                {
                    _.OfferWidget.SetData(discount);
                    break;
                }
            }
            
            _.OfferWidget.SetVisible(hasOffer);

            // This fallback shows a tagged coin discount even when no item in the current buffer
            // accepts it.
            if (!hasOffer)
            {
                var coinDiscount = discounts.GetActiveDiscount(DiscountType.Coins);
                if (coinDiscount != null && coinDiscount.Entity.HasTag(GameTags.LUCKY_AMULET_REWARD))
                {
                    _.OfferWidget.SetData(coinDiscount);
                    _.OfferWidget.SetVisible(true);
                }
            }
        }

        
        /// <summary>
        /// Unity calls this every frame. The badge's countdown text is refreshed only while its
        /// game object is active.
        /// </summary>
        protected void LateUpdate()
        {
            if (_.OfferWidget.GameObject.activeSelf)
            {
                _.OfferWidget.UpdateTimer();
            }
        }

        #endregion


        public override void ReleaseResources()
        {
            base.ReleaseResources();

            // Passing a null icon to NextOverrideSprite clears the sprite override on each bounty
            // item's icon.
            foreach (var item in _.Items.itemViews)
            {
                GameResources.NextOverrideSprite(item._.Icon, (IHaveIcon)null);
            }
        }

        /// <summary>
        /// Class Links.
        /// </summary>
        public class Links : UILinksStore
        {
            /// <summary>
            /// Gets the close button.
            /// </summary>
            /// <value>The close button.</value>
            public AnimatedButton CloseButton => RequireLinks<AnimatedButton>("close-button");
            public BankTabContainer TabsContainer => RequireLinks<BankTabContainer>("tabs-container");
            public IUIText TitleText => RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc);

            /// <summary>
            /// The widget is looked up under the "promo-badge" key.
            /// </summary>
            public BankOfferWidget OfferWidget => RequireLinks<BankOfferWidget>("promo-badge");

            public BankWindowBountiesDataGroup Items => RequireView<BankWindowBountiesDataGroup>("items");
            public GameObject BountiesScroll => this["items-scroll"];

            public BankWindowOffersDataGroup OfferItems => RequireView<BankWindowOffersDataGroup>("offer-items");
            public GameObject OffersScroll => this["offers-scroll"];

            public class BankOfferWidget : ButtonLinks
            {
                public IUIText Timer => RequireCacheByObject<IUIText>("timer-text", UIFactory.GetTextFunc);

                /// <summary>
                /// Set by SetData and read each frame by UpdateTimer. It stays null until the badge
                /// has been given data.
                /// </summary>
                public PlayerDiscount discount;

                /// <summary>
                /// Stores the discount for the timer, puts the bonus text on the label and
                /// overrides the icon with the discount entity's icon.
                /// </summary>
                public void SetData(PlayerDiscount playerDiscount)
                {
                    this.discount = playerDiscount;
                    this.Label.SetText(TextService.BankWindow.Bonus);
                    GameResources.NextOverrideSprite(Icon, playerDiscount.Entity.icon);
                }

                /// <summary>
                /// Returns without touching the text when there is no discount or the discount has
                /// no cooldown timer, so the last text shown stays in place.
                /// </summary>
                public void UpdateTimer()
                {
                    if (discount == null || discount.CooldownTimer == null)
                    {
                        return;
                    }
                    
                    Timer.SetText(TextService.Formatters.GetShortFullTime(discount.CooldownTimer.TimeLeft));
                }

            }
        }
    }
}

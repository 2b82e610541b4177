/*
 * Shows a HUD widget for the active player discount of the type set through Init. It hides the
 * widget during the primary tutorial or when no discount of that type is active. Discount START,
 * DONE and EXPIRE messages and tutorial completion all rerun ResolveState, which stores the
 * discount and then calls Show or Hide. LateUpdate writes the cooldown time left every frame, and
 * a click opens a view chosen by the discount type.
 */
namespace Project.Game.UI.uGUI.Windows.HUD.Events
{
    #region

    using global::Brineria;
    using global::Brineria.Game;
    using global::Brineria.Game.UI;
    using global::Brineria.Game.UI.Symbols;
    using global::Brineria.MVCS;
    using global::Project.Game.UI.uGUI.Windows.InfoBanner;
    using global::Brineria.ResourceSystem;
    using global::Brineria.UI;
    using UnityEngine;

    #endregion

    public class DiscountEventWidget : View<AnimatedButton>, IVisibilitySwitch, IEventWidget
    {
        /// <summary>
        /// Set by Init. ResolveState uses it for the lookup, and the click handler and LateUpdate
        /// branch on it.
        /// </summary>
        public DiscountType discountType;
        /// <summary>
        /// Holds the result of the last lookup, or null when no discount of this type is active.
        /// </summary>
        protected PlayerDiscount discount;

        public DiscountEventWidget()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            Context.Game.Tie(PlayerDiscount.START, ResolveState);
            Context.Game.Tie(PlayerDiscount.DONE, ResolveState);
            Context.Game.Tie(PlayerDiscount.EXPIRE, ResolveState);
            // Tutorial completion reruns the check, because ResolveState hides the widget while
            // the primary tutorial is running.
            Context.Game.Tie<CompleteTutorialEvent>(evt => ResolveState());
            @_.SubscribeClick(WidgetClickHandler);
        }

        /// <summary>
        /// Returns the widget as IEventWidget, so setting the type can be chained into the code
        /// that uses the widget.
        /// </summary>
        public IEventWidget Init(DiscountType dType)
        {
            discountType = dType;
            return this;
        }

        public void ResolveState()
        {
            discount = GameService.ActivePlayer.Discounts.GetActiveDiscount(discountType);

            // The widget is hidden when there is no active discount or the primary tutorial is
            // running, even if a discount exists.
            if ((discount == null) || GameService.IsPrimaryTutorial())
            {
                Hide();
                return;
            }

            Show();
        }

        private void WidgetClickHandler()
        {
            // Clicks do nothing while the primary tutorial is running.
            if (!GameService.IsPrimaryTutorial())
            {
                // Coins opens the bank, FactorySlots fills and opens the info banner with this
                // discount's timer and description, and LuckyAmulet emits SHOW_DISCOUNT_BANNER.
                // Any other type does nothing.
                switch (discountType)
                {
                    case DiscountType.Coins:
                        WindowService.OpenBankWindow(CurrencyType.Coins);
                        break;
                    case DiscountType.FactorySlots:
                        WindowService.InfoBannerWindow.SetData(new InfoBannerData()
                        {
                            timer = discount.CooldownTimer,
                            banner = AssetUri.Parse("banners/craft_slot_sale"),
                            buttonLabel = TextService.Common.Continue,
                            title = TextService.GetText(discount.Entity.description)
                        }).Open(true).ToFront();
                        break;

                    case DiscountType.LuckyAmulet:
                        PlayerDiscounts luckyDiscounts = GameService.ActivePlayer.Discounts;
                        // The lucky-amulet discount is looked up again from the player, instead of
                        // using the stored discount field.
                        PlayerDiscount luckyDiscount = luckyDiscounts.GetActiveDiscount(DiscountType.LuckyAmulet);
                        DiscountViewEvents.SHOW_DISCOUNT_BANNER.Emit<PlayerDiscount>(luckyDiscount);
                        break;
                }
            }
        }

        protected void LateUpdate()
        {
            if (discount == null) return;
            // Free discounts get no timer text, and a discount without a cooldown timer is skipped
            // as well.
            if (discountType == DiscountType.Free) return;
            if (discount.CooldownTimer == null) return;

            @_.Value.SetText(TextService.Formatters.GetShortFullTime(discount.CooldownTimer.TimeLeft));
        }

        private void Show()
        {
            GameResources.NextOverrideSprite(@_.Icon, discount.Entity.icon);

            if (!Active)
            {
                EventWidgetEvents.SHOW.Emit(this, Dispatcher);
            }
        }

        private void Hide()
        {
            GameResources.ClearSprite(@_.Icon);
            EventWidgetEvents.HIDE.Emit(this, Dispatcher);
        }
    }
}

/*
 * Draws one offer: title, description, banner, reward items and an action button whose label and
 * price depend on whether the offer costs real money or in-game currency. ShowOffer fills
 * everything from the offer and the player's age; LateUpdate then refreshes the countdown each
 * frame, but only for timed offers shown to adult players. Button clicks become close, accept and
 * check-bank events on the dispatcher for the mediator to handle. SetLoading swaps the action
 * button for the loading widget, and ReleaseResources clears the overridden sprites and reward
 * views.
 */
using Brineria.Game.Controllers;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Offers
{
    /// <summary>
    /// 1. Loading button
    /// 2. Action button
    /// 3. Time widget 
    /// 4. Promo label widget
    /// 5. Offer icon
    /// </summary>
    public class OfferWindowView : View<OfferWindowView.Links>, IStaticRenderer
    {
        protected PlayerOffer offer;

        /// <summary>
        /// Set from the player age in ShowOffer; non-adult players never see the countdown.
        /// </summary>
        protected bool isAdultPlayer;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(@_, gameObject);

            @_.XButton.SubscribeClick(NotifyClose);
            @_.ActionButton.SubscribeClick(()=> OfferWindeoViewEvent.ACCEPT_OFFER.Emit(Dispatcher));
            @_.MoreOffers.CheckButton.SubscribeClick(()=> OfferWindeoViewEvent.CHECK_BANK_OFFERS.Emit(Dispatcher));
            // The promo widget starts hidden and is only shown by ShowOffer when the offer uses a
            // promo.
            @_.PromoWidget.SetVisible(false);
        }

        public void RenderStatic()
        {
            @_.ItemsHeaderText.SetText(TextService.OfferWindow.ItemsHeader);
            @_.LoadingWidget.Label.SetText(TextService.OfferWindow.Loading);
            @_.MoreOffers.CheckButton.Label.SetText(TextService.OfferWindow.CheckWidgetButton);
            @_.MoreOffers.Label.SetText(TextService.OfferWindow.CheckWidgetLabel);
        }

        public void ShowOffer(PlayerOffer playerOffer, string formattedPrice, PlayerAge age)
        {
            offer = playerOffer;
            isAdultPlayer = age == PlayerAge.Adult;

            @_.TitleLabel.SetText(TextService.GetText(offer.Entity.title));
            @_.DescText.SetText(TextService.GetText(offer.Entity.description));

            GameResources.NextOverrideSprite(@_.BannerIcon, offer.Entity.bigImage);

            @_.TimeWidget.SetVisible(offer.IsTemporal() && isAdultPlayer);

            var isRealPriced = offer.IsRealPriced();
            // The in-game price group is shown only for currency offers; real-money offers carry
            // their price in the label text instead.
            @_.ActionButton.Price.SetVisible(!isRealPriced);



            if (isRealPriced)
            {
                @_.ActionButton.Label.SetText(TextService.OfferWindow.BuyForReal(formattedPrice));
            }
            else
            {
                @_.ActionButton.Label.SetText(TextService.OfferWindow.BuyForHardCurrency);
                // The price list comes from a pool and goes back after the price group is filled.
                var price = DynamicArray<GameEntityCount>.Lazy.Get();
                offer.Entity.GetPrice(price);
                @_.ActionButton.Price.SetData(price);
                DynamicArray<GameEntityCount>.Lazy.Return(ref price);
            }

            var list = DynamicArray<GameEntityTransfer>.Lazy.Get();
            offer.Entity.GetPossibleRewards(list);

            // Scrolling turns on only above five rewards and is reset to the start (position 0),
            // so six items show from the first one.
            var showScroll = list.Count > 5;
            @_.RewardItemsScroll.SetEnable(showScroll);
            if(showScroll)
            {
                @_.RewardItemsScroll.horizontalNormalizedPosition = 0;
            }

            @_.RewardItems.SetData(list);
            DynamicArray<GameEntityTransfer>.Lazy.Return(ref list);

            // Promo texts are set even while hidden, so they are current whenever the flag turns
            // the widget on.
            @_.PromoWidget.SetVisible(offer.Entity.usePromo);
            @_.PromoWidget.Label.SetText(TextService.GetText(offer.Entity.promoTitle));
            @_.PromoWidget.Value.SetText(TextService.GetText(offer.Entity.promoValue));
        }

        protected void LateUpdate()
        {
            // IsTemporal is false for a null offer, so frames before the first ShowOffer return
            // here without touching the timer.
            if (!offer.IsTemporal() || !isAdultPlayer) return;
            var timeLeft = offer.CooldownTimer.TimeLeft;
            var timeLeftText = TextService.Formatters.GetFullTime(timeLeft);
            @_.TimeWidget.Value.SetText(timeLeftText);
        }

        public void SetLoading(bool isLoading)
        {
            // Exactly one of the two is visible: while loading, the action button is hidden so the
            // offer cannot be accepted.
            @_.LoadingWidget.SetVisible(isLoading);
            @_.ActionButton.SetVisible(!isLoading);
        }
        public override void ReleaseResources()
        {
            base.ReleaseResources();
            // Passing a null icon clears the sprite override on the banner and on the action
            // button icon.
            GameResources.NextOverrideSprite(@_.BannerIcon, (IHaveIcon)null);
            GameResources.NextOverrideSprite(@_.ActionButton.Icon, (IHaveIcon)null);
            @_.RewardItems.ReleaseResources();
        }

        public new class Links : UILinksStore
        {
            public IUIText TitleLabel { get { return RequireCacheByObject<IUIText>("title-label", UIFactory.GetTextFunc); } }
            public AnimatedButton XButton { get { return RequireLinks<AnimatedButton>("x-button", null); } }
            public ButtonLinks TimeWidget { get { return RequireLinks<ButtonLinks>("time-widget"); } }
            public IUIText DescText { get { return RequireCacheByObject<IUIText>("desc-text", UIFactory.GetTextFunc); } }
            public ImageQuick BannerIcon { get { return GetComponentByObject<ImageQuick>("banner-icon"); } }
            public ApplyOfferButton ActionButton { get { return RequireLinks<ApplyOfferButton>("action-button", null); } }
            public ButtonLinks LoadingWidget { get { return RequireLinks<AnimatedButton>("laoding-button", null); } }
            public UnityEngine.GameObject Content { get { return this["content"]; } }
            public IUIText ItemsHeaderText { get { return RequireCacheByObject<IUIText>("items-header-text", UIFactory.GetTextFunc); } }
            public GameEntityTransferDataGroup RewardItems { get { return RequireView<GameEntityTransferDataGroup>("items-data-group"); } }
            public ScrollRect RewardItemsScroll { get { return RequireComponentByObject<ScrollRect>("reward-items-scroll"); } }
            public MoreOffersLinks MoreOffers { get { return RequireLinks<MoreOffersLinks>("more-offers"); } }
            public ButtonLinks PromoWidget { get { return RequireLinks<ButtonLinks>("promo-widget"); } }
        }

        public class MoreOffersLinks : ButtonLinks
        {
            public AnimatedButton CheckButton { get { return RequireLinks<AnimatedButton>("go-to-button"); } }
        }

        /// <summary>
        /// Action button that also holds a group for showing an in-game currency cost.
        /// </summary>
        public class ApplyOfferButton : AnimatedButton
        {
            public GameEntityCountDataGroup Price { get { return RequireView<GameEntityCountDataGroup>("price-group"); } }
        }
    }

    public class OfferWindeoViewEvent 
    {
        /// <summary>
        /// Events are looked up by name in a scope keyed on this type; the view emits them and the
        /// mediator ties handlers to them.
        /// </summary>
        private static readonly IEventScope events = EventScopeFactory.OfType(typeof(OfferWindeoViewEvent));
        public static readonly EventTemplate ACCEPT_OFFER = (EventTemplate)events.Require("ACCEPT_OFFER");
        public static readonly EventTemplate CHECK_BANK_OFFERS = (EventTemplate)events.Require("CHECK_BANK_OFFERS");
    }
}

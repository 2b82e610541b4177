/*
 * Shows an offer's price on a button. LoadByOffer stores the offer, shows a loading state and asks
 * the store service for the product by the offer's SKU. On success the store's formatted price is
 * used; on failure the offer's own realPrice is formatted locally instead. RenderPrice then ends
 * loading and fills either the real-money price text or a hard-currency label plus the first price
 * item.
 */
using Brineria.Game;
using Brineria.Game.IAP;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.Windows.Offers;
using Brineria.UI;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;

namespace Project.Game.UI.uGUI.Elements
{
    public class OfferPriceButton : AnimatedButton
    {
        public GameObject LoadButton
        {
            get { return this["load-button"]; }
        }

        public ButtonLinks RealPrice
        {
            get { return this.RequireLinks<ButtonLinks>("real-price"); }
        }

        public ButtonLinks CoinPrice
        {
            get { return this.RequireLinks<ButtonLinks>("coin-price"); }
        }

        public GameEntityCountItemView Item
        {
            get { return this.RequireView<GameEntityCountItemView>("item"); }
        }

        protected PlayerOffer playerOffer;

        public override void Initialize()
        {
            base.Initialize();
            // Price items show raw numbers rather than formatted values.
            Item.valueFormat = ValueFormat.RawNumber;
        }

        public void LoadByOffer(PlayerOffer offer)
        {
            // This must be set before SetLoadState runs, because SetLoadState reads whether the
            // offer is real priced.
            playerOffer = offer;
            SetLoadState(true);
            var storeService = ServiceLocatorExtensions.Get<IStoreService>(Context.Game);
            storeService.FetchProductByID(offer.Entity.sku).Tap(ProductsLoaded).Catch(err =>
            {
                FallbackInit();
            });
        }

        void FallbackInit()
        {
            RenderPrice(TextService.Formatters.Price(playerOffer.Entity.realPrice));
        }

        void ProductsLoaded(IStoreProduct product)
        {
            RenderPrice(product.FormattedPrice);
        }

        void RenderPrice(string formattedPrice)
        {
            SetLoadState(false);
            if (playerOffer.IsRealPriced())
            {
                RealPrice.Value.SetText(TextService.OfferWindow.BuyForReal(formattedPrice));
            }
            else
            {
                Label.SetText(TextService.OfferWindow.BuyForHardCurrency);
                var price = DynamicArray<GameEntityCount>.Lazy.Get();
                playerOffer.Entity.GetPrice(price);
                // An offer with no price entries leaves the item view as it was.
                if (price.Count > 0)
                {
                    Item.SetData(price[0]);
                }

                DynamicArray<GameEntityCount>.Lazy.Return(ref price);
            }
        }

        void SetLoadState(bool isLoading)
        {
            // While loading, input is disabled, the loading indicator is shown and both price
            // groups are hidden; afterwards exactly one group is visible, chosen by IsRealPriced.
            Events.enabled = !isLoading;
            LoadButton.Activate(isLoading);
            var isRealPrice = playerOffer.IsRealPriced();
            RealPrice.SetVisible(!isLoading && isRealPrice);
            CoinPrice.SetVisible(!isLoading && !isRealPrice);
        }
    }
}

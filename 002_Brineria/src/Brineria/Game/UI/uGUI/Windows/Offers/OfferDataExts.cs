/*
 * Extension checks that decide how an offer is shown: whether it runs on a countdown and whether
 * it costs real money.
 */
using BRARIMEX.Collections;

namespace Brineria.Game.UI.uGUI.Windows.Offers
{
    public static class OfferDataExts
    {
        public static bool IsTemporal(this PlayerOffer offer)
        {
            return offer != null && offer.CooldownTimer != null;
        }

        public static bool IsRealPriced(this PlayerOffer offer)
        {
            if (offer.Entity.realPrice > 0)
            {
                return true;
            }

            // Borrowed from a pool and returned; an offer with no in-game price counts as
            // real-priced.
            var price = DynamicArray<GameEntityCount>.Lazy.Get();
            offer.Entity.GetPrice(price);
            var hasNoPrice = price.Count == 0;
            DynamicArray<GameEntityCount>.Lazy.Return(ref price);
            return hasNoPrice;
        }
    }
}

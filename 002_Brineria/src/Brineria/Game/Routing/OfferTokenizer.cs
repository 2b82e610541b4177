/*
 * Writes an offer entity's ID and sku into the route tokens under the offer-id and SKU keys, each
 * wrapped in a PackValue and replacing any earlier value under the same key.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Routing
{
    public class OfferTokenizer : Tokenizer<OfferEntity>
    {
        public OfferTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, OfferEntity value, IRouteValues tokens)
        {
            tokens[GameTokens.OFFER_ID] = new PackValue(value.ID);
            tokens[GameTokens.SKU] = new PackValue(value.sku);
        }
    }
}

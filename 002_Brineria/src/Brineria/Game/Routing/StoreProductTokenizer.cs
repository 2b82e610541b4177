/*
 * Writes a store product's id and price into the route tokens under the product id and product
 * price keys.
 */
using Brineria.Game.IAP;
using Brineria.MVCS.Routing;
using BRARIMEX;

namespace Brineria.Game.Routing
{
    public class StoreProductTokenizer : Tokenizer<IStoreProduct>
    {
        public override void Tokenize(ITokenizationContext context, IStoreProduct value, IRouteValues tokens)
        {
            tokens[GameTokens.PRODUCT_ID] = value.ID;
            tokens[GameTokens.PRODUCT_PRICE] = value.Price;
        }
    }
}

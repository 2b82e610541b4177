/*
 * Flattens a payment event by handing its product and then its payment to the context's
 * tokenizers, so any key the payment writes replaces a same-named key written for the product.
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class PaymentEventTokenizer : Tokenizer<PaymentEvent>
    {
        public PaymentEventTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PaymentEvent value, IRouteValues tokens)
        {
            context.Tokenize(value.product, tokens);
            context.Tokenize(value.payment, tokens);
            
        }
    }
}

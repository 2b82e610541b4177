/*
 * Turns a payment bounty entity into route tokens. The payment id and real cost are written only
 * when they are positive, while the name, the full formatted price and the full formatted reward
 * are written every time.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Routing
{
    public class PaymentTokenizer : Tokenizer<PaymentBountyEntity>
    {
        public PaymentTokenizer()  : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PaymentBountyEntity value, IRouteValues tokens)
        {
            //payment id
            if (value.id > 0)
            {
                tokens[GameTokens.PAYMENT_ID] = new PackValue(value.id); 
            }
            // A realCost of zero or less leaves any existing CMS price token as it was instead of
            // writing zero.
            if (value.realCost > 0)
            {
                tokens[GameTokens.CMS_PRICE] = new PackValue(value.realCost);
            }
            tokens[GameTokens.NAME] = new PackValue(value.Name);
            tokens[GameTokens.PRICE] = new PackValue(GameTokenFormat.Full.FormatPrice(value));
            tokens[GameTokens.REWARD] = new PackValue(GameTokenFormat.Full.FormatReward(value));
        }
    }
}

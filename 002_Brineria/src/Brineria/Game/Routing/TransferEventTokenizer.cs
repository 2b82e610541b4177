/*
 * Tokenizes a transfer event by handing its context object, when present, back to the tokenization
 * context; a transfer without a context writes nothing. Two helpers can also flatten a commerce
 * agent's price and reward into indexed keys.
 */
using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Routing
{
    public class TransferEventTokenizer : Tokenizer<TransferEvent>
    {
        public override void Tokenize(ITokenizationContext context, TransferEvent value, IRouteValues tokens)
        {
            if (value.context != null) { TokenizeContext(context, value.context, tokens); }
        }

        private void TokenizePrice(ITokenizationContext context, ICommerceAgent value, IRouteValues tokens)
        {
            // The agent fills the pooled array, which is disposed when the using block ends, so
            // its entries must not be kept beyond it.
            using (DynamicArray<GameEntityCount> price = DynamicArray<GameEntityCount>.Get())
            {
                value.GetPrice(price);

                for (int i = 0; i < price.size; ++i)
                {
                    GameEntityCount slot = price.array[i];
                    // Keys are built from the slot index, so a two-entry price gives
                    // transfer_price[0].name, transfer_price[0].count, transfer_price[1].name and
                    // transfer_price[1].count.
                    tokens["transfer_price[" + i + "].name"] = slot.entity.GetName();
                    tokens["transfer_price[" + i + "].count"] = slot.count;
                }
            }
        }

        private void TokenizeReward(ITokenizationContext context, ICommerceAgent value, IRouteValues tokens)
        {
            using (DynamicArray<GameEntityTransfer> reward = DynamicArray<GameEntityTransfer>.Get())
            {
                value.GetReward(reward);

                for (int i = 0; i < reward.size; ++i)
                {
                    // Each reward transfer contributes the entity name and count of its item.
                    GameEntityCount slot = reward.array[i].item;
                    tokens["transfer_reward[" + i + "].name"] = slot.entity.GetName();
                    tokens["transfer_reward[" + i + "].count"] = slot.count;
                }
            }
        }

        private void TokenizeContext(ITokenizationContext context, object value, IRouteValues tokens)
        {
            context.Tokenize(value, tokens);
        }
    }
}

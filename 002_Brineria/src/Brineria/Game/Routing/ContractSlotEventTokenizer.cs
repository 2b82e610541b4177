/*
 * Writes the slot number and the coin total of the price as hc, then tokenizes the event's queue
 * through the context into the same tokens.
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class ContractSlotEventTokenizer : Tokenizer<ContractSlotEvent>
    {
        public override void Tokenize(ITokenizationContext context, ContractSlotEvent value, IRouteValues tokens)
        {
            tokens[GameTokens.CONTRACT_SLOT] = value.slot;
            tokens[GameTokens.HC] = value.price.TotalCount(GameEntity.Coins);

            context.Tokenize(value.queue, tokens);
        }
    }
}

/*
 * Delegates a trader presence to the context's tokenizer for the PlayerTrade of its first trade
 * only, so Trades must hold at least one entry.
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class PlayerTradePresenceTokenizer : Tokenizer<PlayerTraderPresence>
    {
        public PlayerTradePresenceTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerTraderPresence value, IRouteValues tokens)
        {
            context.Tokenize(value.Trades[0].PlayerTrade, tokens);
        }
    }
}

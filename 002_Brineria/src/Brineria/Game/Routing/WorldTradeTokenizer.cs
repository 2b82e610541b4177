/*
 * Writes the level from a world trade's player info under the vendor level token; nothing else
 * about the trade is tokenized.
 */
using Brineria.Game.Trades;
using Brineria.MVCS.Routing;
using BRARIMEX;

namespace Brineria.Game.Routing
{
    public class WorldTradeTokenizer : Tokenizer<WorldTrade>
    {
        public override void Tokenize(ITokenizationContext context, WorldTrade value, IRouteValues tokens)
        {
            PlayerInfo info = value.playerInfo;
            tokens[GameTokens.VENDOR_LEVEL] = info.level;
        }
    }
}

/*
 * TerritoryTokenizer writes a territory's entity id. TerritoryUnlockTokenizer hands the unlocked
 * territory entity to the context and then adds the free flag on top of those entity tokens.
 */
using Brineria.MVCS.Routing;
using BRARIMEX;

namespace Brineria.Game.Routing
{
    public class TerritoryTokenizer : Tokenizer<TerritoryEntity>
    {
        public override void Tokenize(ITokenizationContext context, TerritoryEntity value, IRouteValues tokens)
        {
            tokens[GameTokens.TERRITORY_ID] = value.entityID;
        }
    }

    public class TerritoryUnlockTokenizer : Tokenizer<TerritoryUnlock>
    {
        public override void Tokenize(ITokenizationContext context, TerritoryUnlock value, IRouteValues tokens)
        {
            context.Tokenize(value.entity, tokens);
            tokens[GameTokens.FREE] = value.free;
        }
    }
}

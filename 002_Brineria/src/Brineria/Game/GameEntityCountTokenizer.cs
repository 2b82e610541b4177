/*
 * Writes route tokens for an entity paired with a count: the entity is boxed and tokenized through
 * the context, and the count is added afterwards.
 */
using BRARIMEX;
using Brineria.MVCS.Routing;
using Brineria.Game.Routing;

namespace Brineria.Game
{
    public class GameEntityCountTokenizer : Tokenizer<GameEntityCount>
    {
        public override void Tokenize(ITokenizationContext context, GameEntityCount value, IRouteValues tokens)
        {
            using (var box = (Box)Box<GameEntity>.Get(value.entity))
            {
                context.Tokenize(box, tokens);
                // Written after the entity pass, so it replaces any ITEM_COUNT that pass may have
                // set.
                tokens[GameTokens.ITEM_COUNT] = value.count;
            }
        }
    }
}

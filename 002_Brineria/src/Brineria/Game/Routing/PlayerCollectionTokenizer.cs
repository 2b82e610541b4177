/*
 * Delegates a player collection to the context's tokenizer for its Entity and adds no keys of its
 * own.
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class PlayerCollectionTokenizer : Tokenizer<PlayerCollection>
    {
        public PlayerCollectionTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerCollection value, IRouteValues tokens)
        {
            context.Tokenize(value.Entity, tokens);
        }
    }
}

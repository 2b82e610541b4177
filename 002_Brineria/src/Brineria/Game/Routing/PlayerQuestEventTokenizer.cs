/*
 * Delegates a quest event to the context's tokenizer for its quest and adds no keys of its own.
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class PlayerQuestEventTokenizer : Tokenizer<PlayerQuestEvent>
    {
        public PlayerQuestEventTokenizer()  : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerQuestEvent value, IRouteValues tokens)
        {
            context.Tokenize(value.quest, tokens);
        }
    }
}

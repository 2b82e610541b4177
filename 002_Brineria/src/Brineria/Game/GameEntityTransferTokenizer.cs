/*
 * Tokenizes a transfer by boxing its item, an entity with a count, and tokenizing that through the
 * context; the box is disposed afterwards.
 */
using BRARIMEX;
using Brineria.MVCS.Routing;

namespace Brineria.Game
{
    public class GameEntityTransferTokenizer : Tokenizer<GameEntityTransfer>
    {
        public override void Tokenize(ITokenizationContext context, GameEntityTransfer value, IRouteValues tokens)
        {
            using (var box = (Box)Box<GameEntityCount>.Get(value.item))
                context.Tokenize(box, tokens);
        }
    }
}

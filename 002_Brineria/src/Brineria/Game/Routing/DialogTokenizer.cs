/*
 * Writes only the dialog entity's ID, under the dialog_id key.
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class DialogTokenizer : Tokenizer<DialogEntity>
    {
        public override void Tokenize(ITokenizationContext context, DialogEntity value, IRouteValues tokens)
        {
            tokens[GameTokens.DIALOG_ID] = value.ID;
        }
    }
}

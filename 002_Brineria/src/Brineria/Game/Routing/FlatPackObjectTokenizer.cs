/*
 * Copies each entry of a pack object into the tokens under its key name, skipping empty entries
 * and any entry that is neither a value type nor text.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Serialization;

namespace Brineria.Game.Routing
{
    public class FlatPackObjectTokenizer : Tokenizer<IPackObject>
    {

        public override void Tokenize(ITokenizationContext context, IPackObject pack, IRouteValues tokens)
        {
            foreach (var key in pack.Keys)
            {
                var value = pack[key];
                var type = value.GetPrimitiveType();

                if (value.IsEmpty)
                    continue;

                if (!value.IsValueType && !value.IsText)
                    continue;

                tokens[key.name] = value;
            }
        }
    }
}

/*
 * Provides a Player tokenizer whose Tokenize writes nothing and leaves the token set unchanged.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Routing
{
    public class PlayerTokenizer : Tokenizer<Player>
    {
        public PlayerTokenizer() : base()
        {
            
        }

        public override void Tokenize(ITokenizationContext context, Player value, IRouteValues tokens)
        {
        }
    }
}

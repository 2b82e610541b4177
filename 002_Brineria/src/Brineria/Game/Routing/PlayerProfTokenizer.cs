/*
 * Writes a prof's entity id and name and its current proficiency level as route tokens, reading
 * the value's Entity and Proficiency directly, so both must be set.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Routing
{
    public class PlayerProfTokenizer : Tokenizer<PlayerProf>
    {
        public PlayerProfTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerProf value, IRouteValues tokens)
        {
            tokens[GameTokens.PROF_ID] = new PackValue(value.Entity.ID);
            tokens[GameTokens.PROF_NAME] = new PackValue(value.Entity.Name);
            tokens[GameTokens.PROF_LEVEL] = new PackValue(value.Proficiency.Level);
        }
    }
}

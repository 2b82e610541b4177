/*
 * Writes a surface event's surface type under the literal key surface_type rather than a
 * GameTokens constant.
 */
using Brineria.MVCS.Routing;
using BRARIMEX;

namespace Brineria.Game.Routing
{
    public class SurfaceEventTokenizer : Tokenizer<SurfaceEvent>
    {
        public override void Tokenize(ITokenizationContext context, SurfaceEvent value, IRouteValues tokens)
        {
            tokens["surface_type"] = value.surfaceType;
        }
    }
}

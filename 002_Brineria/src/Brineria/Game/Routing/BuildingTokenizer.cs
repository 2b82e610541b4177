/*
 * Writes a building's ID and name twice, under the generic id/name keys and the building_ keys,
 * plus its service label from GetServiceType, which can be null.
 */
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
    public class BuildingTokenizer : Tokenizer<BuildingEntity>
    {
        public override void Tokenize(ITokenizationContext context, BuildingEntity value, IRouteValues tokens)
        {
            tokens[GameTokens.ID] = value.ID;
            tokens[GameTokens.NAME] = value.Name;

            tokens[GameTokens.BUILDING_ID] = value.ID;
            tokens[GameTokens.BUILDING_NAME] = value.Name;
            tokens[GameTokens.BUILDING_SERVICE_TYPE] = GameTokens.GetServiceType(value);
        }
    }
}

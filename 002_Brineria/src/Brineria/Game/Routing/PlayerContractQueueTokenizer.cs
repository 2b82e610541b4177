/*
 * Writes the id, name and service type of the building that owns a contract queue, followed by the
 * queue's free slots and capacity. The building keys are skipped when the construction resolves to
 * no building entity, but slots and capacity are written every time.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.IO;
using BRARIMEX.Collections;

using Brineria.Game.Jobs;

namespace Brineria.Game.Routing
{
    public class PlayerContractQueueTokenizer : Tokenizer<PlayerContractQueue>
    {
        public PlayerContractQueueTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerContractQueue value, IRouteValues tokens)
        {
            BuildingEntity building = value.construction.GetBuilding();
            if (building != null)
            {
                tokens[GameTokens.BUILDING_ID] = new PackValue(building.ID);
                tokens[GameTokens.BUILDING_NAME] = new PackValue(building.Name);
                tokens[GameTokens.BUILDING_SERVICE_TYPE] = new PackValue(GameTokens.GetServiceType(building));
            }

            tokens[GameTokens.CONTRACT_FREE_SLOTS] = new PackValue(value.FreeSlots);
            tokens[GameTokens.CONTRACT_QUEUE_CAPACITY] = new PackValue(value.Capacity);
        }
    }
}

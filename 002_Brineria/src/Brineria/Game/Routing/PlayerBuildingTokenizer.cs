/*
 * Writes a player building's UID, the count of buildings of the same type in its city, and the
 * type of the contract at the head of its queue. It then lets the context tokenize the underlying
 * building entity, whose keys can replace the ones written here.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Routing
{
    public class PlayerBuildingTokenizer : Tokenizer<PlayerBuilding>
    {
        public PlayerBuildingTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerBuilding value, IRouteValues tokens)
        {
            tokens[GameTokens.UID] = new PackValue(value.ID);
            PlayerCity city = value.City;
            if (city != null)
            {
                // The same count goes under both the generic COUNT key and BUILDING_COUNT, and
                // with no city neither key is written.
                int count = city.Entity.GetBuildingCount(value.BuildingID);
                tokens[GameTokens.COUNT] = new PackValue(count);
                tokens[GameTokens.BUILDING_COUNT] = new PackValue(count);
            }
            PlayerContractQueue contractQueue = value.contractQueue;
            if (contractQueue != null)
            {
                // Only the contract at the head of the queue is inspected, and an empty result
                // leaves the contract type key unwritten.
                PlayerContract activeContract = contractQueue.PeekContact;
                if (activeContract != null)
                {
                    tokens[GameTokens.BUILDING_CONTRACT_TYPE] = new PackValue(
                        PlayerContractTokenizer.GetContractType(activeContract));
                }
            }
            context.Tokenize(value.Building, tokens);
        }
    }
}

/*
 * Writes the storage type name first, then formats the count and capacity keys from the tokens
 * themselves, which now hold that type. Swapping the order would format the keys with a missing or
 * stale type.
 */
using Brineria.MVCS.Routing;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game.Routing
{
    public class PlayerStorageTokenizer : Tokenizer<PlayerStorage>
    {
        public PlayerStorageTokenizer() : base()
        {
        }

        public override void Tokenize(ITokenizationContext context, PlayerStorage value, IRouteValues tokens)
        {
            tokens[GameTokens.STORAGE_TYPE] = new PackValue(GameTokens.GetStorageName(value.type));
            tokens[RouteUtility.Format(GameTokens.STORAGE_TYPE_COUNT, tokens)] = new PackValue(value.TotalCount);
            tokens[RouteUtility.Format(GameTokens.STORAGE_TYPE_CAPACITY, tokens)] = new PackValue(value.Capacity);
        }
    }
}

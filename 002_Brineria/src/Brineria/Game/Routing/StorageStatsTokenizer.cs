/*
 * Adds a storage type name for a StorageStats value, then asks the context to tokenize the same
 * value as IStats so its stats entries follow.
 */
using Brineria.MVCS.Routing;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.Routing
{
    public class StorageStatsTokenizer : Tokenizer<StorageStats>
    {
        public override void Tokenize(ITokenizationContext context, StorageStats value, IRouteValues tokens)
        {
            tokens[GameTokens.STORAGE_TYPE] = GetStorageName(value.storage.type);
            context.TokenizeAs<IStats>(value, tokens);
        }

        /// <summary>
        /// Maps storage type numbers -1 through 4 to names; any other number, such as 7, gives
        /// out_of_range.
        /// </summary>
        private static string GetStorageName(int storageType)
        {
            switch (storageType)
            {
                case -1: return "unknown";
                case 0: return "default";
                case 1: return "resources";
                case 2: return "products";
                case 3: return "chests";
                case 4: return "construction";
            }
            return "out_of_range";
        }
    }
}

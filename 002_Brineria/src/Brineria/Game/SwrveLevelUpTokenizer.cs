/*
 * Adds a player's two balances under fixed keys, then one token per level transfer from
 * GetTransfersByLevelPrefix. Each transfer's key is built in a pooled writer. The writer and the
 * pooled array are released when the using block ends.
 */
using Brineria.Game.Routing;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;

namespace Brineria.Game
{
    public class SwrveLevelUpTokenizer : Tokenizer<Player>
    {
        protected static readonly string PARAM_BALANCE_SC = "balance_sc";
        protected static readonly string PARAM_BALANCE_HC = "balance_hc";
        public override void Tokenize(ITokenizationContext context, Player value, IRouteValues tokens)
        {
            var stats = value.stats;
            using (var writer = MemoryWriter.Get())
            using (DynamicArray<GameEntityCount> items = DynamicArray<GameEntityCount>.Get())
            {
                tokens[PARAM_BALANCE_SC] = value.Money;
                tokens[PARAM_BALANCE_HC] = value.Coins;
                stats.GetTransfersByLevelPrefix(items);
                for (int i = 0; i < items.size; i++)
                {
                    var item = items.array[i];
                    var entity = item.entity;
                    // The writer is cleared for each item, so keys do not run together.
                    writer.Clear();
                    writer.Write("level_");
                    writer.Write(GameTokens.GetEntityName(entity));
                    // Zero counts as earned. For example, if GetEntityName returns "Coins" and the
                    // count is -30, the key is "level_coins_spent" and its value is -30.
                    writer.Write(item.count >= 0 ?"_earned" : "_spent");
                    writer.ToLowerCase();
                    tokens[writer.AsText()] = item.count;
                }
            }
        }
    }
}

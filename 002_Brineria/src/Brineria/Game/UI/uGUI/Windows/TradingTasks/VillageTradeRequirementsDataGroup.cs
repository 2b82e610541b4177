/*
 * Shows trade requirements in a fixed row of four slots and fills the unused slots with void
 * counts, which VillageTradeRequirementItem draws as empty placeholders.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    public class VillageTradeRequirementsDataGroup : ConstDataGroup<VillageTradeRequirementItem, GameEntityCount>
    {
        public override void SetData(IList<GameEntityCount> dataBuffer)
        {
            var compiledRequirements = DynamicArray<GameEntityCount>.Lazy.Get();
            compiledRequirements.AddRange(dataBuffer);

            const int maxItemsCount = 4;
            // Three requirements give one void slot. Six requirements give a negative count, so
            // the loop never runs and all six are passed through without padding.
            var voidSlotsCount = maxItemsCount - compiledRequirements.Count;
            for (int i = 0; i < voidSlotsCount; i++)
            {
                compiledRequirements.Add(GameEntityCount.Void);
            }

            base.SetData(compiledRequirements);
            // The padded copy goes back to the pool once the base group has consumed it. The
            // caller's list is never modified.
            DynamicArray<GameEntityCount>.Lazy.Return(compiledRequirements);
        }
    }
}

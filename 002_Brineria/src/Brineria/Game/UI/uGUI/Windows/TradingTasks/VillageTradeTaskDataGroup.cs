/*
 * Shows the trade tasks as tabs in a fixed list of six slots, reordered so that skippable tasks
 * and empty slots come first and the other tasks fill the list from the end.
 */
using System.Collections.Generic;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.TradingTasks
{
    public class VillageTradeTaskDataGroup : ConstDataGroup<VillageTradeTaskView, PlayerTrade>
    {
        public TabGroup<VillageTradeTaskView> tabGroup = new TabGroup<VillageTradeTaskView>();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Each item view is registered with the tab group and then initialized, so tab
            // selection events reach every task view.
            RegisterItemViewHandler = RegisterItemInTabGroup;
        }

        private void RegisterItemInTabGroup(VillageTradeTaskView item)
        {
            tabGroup.RegisterTab(item);
            item.Initialize();
        }

        public override void SetData(IList<PlayerTrade> dataBuffer)
        {
            var sortedData = DynamicArray<PlayerTrade>.Lazy.Get();
            // Always six slots, whatever the size of dataBuffer, so the list layout never changes.
            sortedData.size = sortedData.Capacity = 6;

            var originalIndex = 0;
            var insertIndex = 5;

            // The two indices meet exactly, because six placements are split between them. For
            // example, [A skippable, B not, C skippable, null, null, null] becomes [A, C, null,
            // null, null, B]. Several non-skippable tasks end up in reverse order.
            for (int i = 0; i < 6; i++)
            {
                var trade = dataBuffer.GetByIndex(i);

                if (trade != null && !trade.IsSkippable)
                {
                    sortedData[insertIndex] = trade;
                    insertIndex--;
                }
                else
                {
                    sortedData[originalIndex] = trade;
                    originalIndex++;
                }
            }

            base.SetData(sortedData);
            DynamicArray<PlayerTrade>.Lazy.Return(sortedData);
        }
    }
}

/*
 * Group of slot views with helpers that clear every slot and check whether any slot already holds
 * a given item entity.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Trading
{
    public class TradingBoatsSlots : ConstDataGroup<SlotItemView, SlotItemView.States>
    {
        public TradingBoatsUI controller;

        public void Clenup()
        {
            foreach (SlotItemView slotItemView in itemViews)
            {
                // Null entries in the collection are skipped.
                if (slotItemView != null)
                {
                    slotItemView.Clenup();
                }
            }
        }


        public bool HasSlotWithResource(GameEntity assistentItem)
        {
            foreach (SlotItemView slotItemView in itemViews)
            {
                // Matches by entity equality; a void argument matches any empty slot.
                if (slotItemView != null && slotItemView.itemEntity == assistentItem)
                {
                    return true;
                }
            }
            return false;
        }
    }
}

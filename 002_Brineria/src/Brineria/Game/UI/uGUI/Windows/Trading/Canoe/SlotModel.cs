/*
 * Holds one canoe slot: its display state, the unlock price of an AddNew slot, and the sale entry
 * it carries.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe
{
    public class SlotModel
    {
        public SlotState state;
        public int addNewPrice;

        public PlayerSaleEntry sale = new PlayerSaleEntry();

        public SlotModel(SlotState slotState = SlotState.Empty)
        {
            state = slotState;
        }

        public bool IsShippable => state == SlotState.Edit || state == SlotState.Filled;
    }
}

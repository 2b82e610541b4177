/*
 * Binds a list of SlotModel entries to SlotItemView children, one view per slot.
 */
using Brineria.Game.UI.uGUI.UIComponents;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements
{
    public class SlotDataGroup : ConstDataGroup<SlotItemView, SlotModel>
    {
        public SlotDataGroup() : base()
        {
        }
    }
}

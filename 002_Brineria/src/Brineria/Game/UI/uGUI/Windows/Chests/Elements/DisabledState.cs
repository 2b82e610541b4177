/*
 * Empty state shown for a chest slot that has no chest data.
 */
using Brineria.ResourceSystem;
using Brineria.UI;
using Project.Game.UI.uGUI;

namespace Brineria.Game.UI.uGUI.Windows.Chests.Elements
{
    public class DisabledState : State<PlayerChest>
    {
        public override void UpdateState()
        {
        }
    }
}

/*
 * A listed game entity paired with the tool type that decides how the inventory treats it.
 */
using Brineria.Game.Jobs;

namespace Brineria.Game.UI.uGUI.Windows {
    public class ItemData {
        public GameEntity item;
        public ToolType type;
    }
}

/*
 * Visibility flags for the craft window panels, filled in by the view model.
 */
namespace Brineria.Game.UI.uGUI.Windows {
    public class CraftContextLayout {
        public bool queue;
        public bool process;
        public bool inventory;
        public bool harvest;
    }
}

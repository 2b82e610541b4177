/*
 * Collection categories; None is 2, so a default value means Pets.
 */
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
    public enum CollectionType
    {
        Pets,
        Tui,
        None,
    }
}

/*
 * Three window button kinds, numbered 0 to 2 in declaration order.
 */
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows
{
    public enum ButtonType
    {
        Orange,
        Blue,
        Close
    }
}

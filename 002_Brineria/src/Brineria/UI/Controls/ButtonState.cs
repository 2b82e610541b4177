/*
 * Button states, numbered 0 to 2; Normal is the default.
 */
namespace Brineria.UI.Controls
{
    public enum ButtonState
    {
        Normal, Enabled, Disabled
    }
}

/*
 * Four view states for UI components; with no explicit values they are numbered 0 to 3.
 */
using UnityEngine;

namespace Brineria.Game.UI.uGUI.UIComponents
{
    public enum ViewState
    {
        IDLE,
        OPENED,
        CLOSED,
        INTERACTION
    }
}

/*
 * Event payload carrying the selected storage as an int.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe
{
    public struct TabSelectedEvent
    {
        public int selectedStorage;
    }
}

/*
 * Canoe trade slot states; Empty is 0, so a default-valued field reads as Empty.
 */
using Brineria.MVCS;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe
{
    public enum SlotState
    {
        Empty,
        Filled,
        Edit,
        AddNew
    }
}

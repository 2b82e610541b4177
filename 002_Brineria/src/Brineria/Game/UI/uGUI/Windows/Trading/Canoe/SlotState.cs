using Brineria.MVCS;
using Brineria.UI.uGUI.Cursor;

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

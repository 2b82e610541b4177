/*
 * Achievement view states, numbered 0 to 2 in declaration order.
 */
using Brineria.MVCS;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Achievements
{
    public enum ViewState
    {
        Ready,
        Achieved,
        InProgress
    }    
}

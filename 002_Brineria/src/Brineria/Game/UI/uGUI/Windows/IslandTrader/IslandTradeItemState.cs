/*
 * Island trade item states; OnSale is 0, the default value.
 */
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.IslandTrader
{
    public enum IslandTradeItemState
    {
        OnSale,
        Colldown,
        Locked
    }
}

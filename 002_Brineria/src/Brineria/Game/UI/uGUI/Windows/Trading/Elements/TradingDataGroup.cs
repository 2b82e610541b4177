/*
 * Grid data group that binds GameEntity items to TradingItemView rows and adds nothing of its own.
 */
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI.UIComponents;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Elements
{
    public class TradingDataGroup : DataGroup<TradingItemView, GameEntity>
    {
    }
}

/*
 * Binds GameEntity entries from the chosen storage tab to TradingCanoeItem views.
 */
using Brineria.Game.UI.uGUI.UIComponents;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements
{
    public class TradingCanoeItemsDataGroup : DataGroup<TradingCanoeItem, GameEntity>
    {
        public TradingCanoeItemsDataGroup()
        {
        }
    }
}

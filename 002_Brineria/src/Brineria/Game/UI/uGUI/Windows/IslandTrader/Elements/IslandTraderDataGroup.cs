/*
 * Fixed data group that renders PlayerTraderTrade entries as IslandTradeItemView rows.
 */
namespace Brineria.Game.UI.uGUI.Windows.IslandTrader.Elements;

using Game.UI.uGUI.UIComponents;


public class IslandTraderDataGroup : ConstDataGroup<IslandTradeItemView, PlayerTraderTrade>
{
}

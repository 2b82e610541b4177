/*
 * Kinds of UI actions, such as opening a window or clicking a building.
 */
namespace Brineria.Game
{
	public enum UIAction
	{
		OpenWindow,
		ClickOnBuilding,
		OpenVisitTraderWindow,
		OpenTraderBoardWindow,
		OpenCharTradeWindow
	}
}

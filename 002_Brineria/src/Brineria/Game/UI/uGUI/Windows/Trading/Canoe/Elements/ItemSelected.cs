/*
 * Event payload carrying the selected game entity.
 */
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements
{
	public struct ItemSelected
    {
		public GameEntity item;
    }
}

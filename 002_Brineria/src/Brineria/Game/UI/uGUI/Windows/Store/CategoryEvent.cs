/*
 * Event payload carrying the selected construction window category.
 */
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
	public struct CategoryEvent
    {
		public ConstructionsWindowTools.Category selected;
    }
}

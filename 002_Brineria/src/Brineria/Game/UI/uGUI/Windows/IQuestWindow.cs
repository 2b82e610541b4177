/*
 * Marker interface for the quest window, adding no members to IUIWindow.
 */
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
	public interface IQuestWindow : IUIWindow
	{
	}
}

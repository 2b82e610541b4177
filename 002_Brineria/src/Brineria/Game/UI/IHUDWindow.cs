/*
 * A UI window holding settable layout, view-mode and build-assist state, and refreshing its quests
 * on request.
 */
using Brineria.Game.UI.uGUI.Windows;
using Brineria.UI;

namespace Brineria.Game.UI
{
	public interface IHUDWindow : IUIWindow
	{
		HUDWindow.Layout Layout { get; set; }

		GameViewMode ViewMode { get; set; }

		bool CanRunBuildAssist { get; set; }

		void UpdateQuests();
	}
}

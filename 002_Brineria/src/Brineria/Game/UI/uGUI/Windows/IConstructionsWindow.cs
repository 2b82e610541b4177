/*
 * Contract of the constructions window: its data, the build-assist flag, the active layout, and
 * focusing a construction by id.
 */
using Brineria.Game.UI.Data;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
	public interface IConstructionsWindow : IUIWindow
	{
		ConstructionsWindowData Data { get; }

		bool CanRunBuildAssist { get; set; }

		ConstructionsWindowTools.Layout ActiveLayout { get; }

		bool FocusConstruction(int constructionID);
	}
}

using Brineria.Game.UI.Data;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
	public interface IConstructionsWindow : IUIWindow
	{
		ConstructionsWindowData Data { get; }

		bool CanRunBuildAssist { get; set; }

		bool FocusConstruction(int constructionID);
	}
}

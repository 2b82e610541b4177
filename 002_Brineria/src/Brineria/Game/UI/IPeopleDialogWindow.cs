using Brineria.UI;

namespace Brineria.Game.UI
{
	public interface IPeopleDialogWindow : IUIWindow
	{
	}
}

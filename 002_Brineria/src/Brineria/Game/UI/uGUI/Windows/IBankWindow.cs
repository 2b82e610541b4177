using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows
{
	/// <summary>
	/// Marks the windows that sell currency and offers.
	/// </summary>
	public interface IBankWindow : IUIWindow
	{
	}
}

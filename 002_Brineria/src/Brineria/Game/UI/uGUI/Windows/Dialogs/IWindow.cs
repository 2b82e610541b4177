using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows.Dialogs
{
	/// <summary>
	/// A window shown for a value of T.
	/// </summary>
	public interface IWindow<T> : IUIWindow, IState<T>
	{
	}
}

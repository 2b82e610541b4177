/*
 * Disposable view with a visibility switch and explicit Initialize and Show calls.
 */
using Brineria.Game.UI;


namespace Project.Game.UI.uGUI.Windows.HUD.Notificators
{
	public interface INotifier : System.IDisposable, IView, IVisibilitySwitch
	{
		void Show();
		void Initialize();
	}
}

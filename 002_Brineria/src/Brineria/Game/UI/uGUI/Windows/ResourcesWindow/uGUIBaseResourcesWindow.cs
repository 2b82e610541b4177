using Brineria.Game.UI.uGUI.Controllers;
using Brineria.MVCS;
using Brineria.UI;

namespace Brineria.Game.UI.uGUI.Windows.ResourcesWindow
{
	/// <summary>
	/// Window asking the player for resources: repaints when it opens, closes on the view's close
	/// and hands the view's confirm to ConfirmClickHandler.
	/// </summary>
	public class uGUIBaseResourcesWindow : UIMediator<uGUIRequireResourcesWindowView>
	{
		protected override void OnInitialize()
		{
			base.OnInitialize();

			view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
			view.Dispatcher.Tie(uGUIRequireResourcesWindowView.CONFIRM, ConfirmClickHandler);
		}

		protected override void OnOpened()
		{
			base.OnOpened();
			SetDirty();
		}

		protected virtual void CloseHandler()
		{
			this.Close(true);
		}

		protected virtual void ConfirmClickHandler()
		{
		}
	}
}

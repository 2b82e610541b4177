using Brineria.MVCS;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.HUD.Events
{
	/// <summary>
	/// A HUD widget of a running event. It emits EventWidgetEvents.SHOW or HIDE on its dispatcher
	/// when ResolveState finds whether it should show.
	/// </summary>
	public interface IEventWidget
	{
		IEventDispatcher Dispatcher { get; }
		void ResolveState();
		GameObject GetGameObject();
	}
}

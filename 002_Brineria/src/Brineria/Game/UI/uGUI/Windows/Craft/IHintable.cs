/*
 * A hint target: its rect transform and the dispatcher that hint events are emitted on.
 */
using Brineria.MVCS;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Craft
{
	public interface IHintable
	{
		RectTransform RectTransform { get; }

		IEventDispatcher Dispatcher { get; }
	}
}

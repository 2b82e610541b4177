/*
 * Base view contract: a dispatcher for its events and a visibility switch.
 */
using Brineria.MVCS;

namespace Brineria.Game.UI
{
	public interface IView
	{
		IEventDispatcher Dispatcher { get; }

		void SetVisible(bool value);
	}
}

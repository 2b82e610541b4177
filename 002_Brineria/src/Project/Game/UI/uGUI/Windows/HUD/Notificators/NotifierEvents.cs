/*
 * Declares REQUIRE and COMPLETE, each carrying the INotifier that raised it. Notifiers emit them
 * on their own dispatcher, and NotificatorsController listens there.
 */
using Brineria.MVCS;

namespace Project.Game.UI.uGUI.Windows.HUD.Notificators
{
	public struct NotifierEvents
	{
		private static readonly IEventScope events = EventScopeFactory.OfType(typeof(NotifierEvents), null);
		public static readonly EventTemplate<INotifier> COMPLETE = (EventTemplate<INotifier>)events.Require("COMPLETE_SHOW");
		public static readonly EventTemplate<INotifier> REQUIRE = (EventTemplate<INotifier>)events.Require("REQUIRE_SHOW");
	}
}

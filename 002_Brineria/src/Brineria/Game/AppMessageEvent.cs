using Brineria.MVCS;

namespace Brineria.Game
{
	/// <summary>
	/// A message sent to the app from outside (a push or campaign action); carries its url.
	/// </summary>
	public struct AppMessageEvent
	{
		private static readonly IEventScope events = EventScopeFactory.OfType(typeof(AppMessageEvent), null);

		public static readonly EventTemplate<string> APP_MESSAGE = (EventTemplate<string>)events.Require("APP_MESSAGE");
	}
}

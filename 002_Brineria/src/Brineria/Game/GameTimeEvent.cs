using System;
using Brineria.MVCS;

namespace Brineria.Game
{
	/// <summary>
	/// Game time since the Unix epoch, sent when a whole hour, minute or second has passed.
	/// </summary>
	public class GameTimeEvent
	{
		private static readonly IEventScope events = EventScopeFactory.OfType(typeof(GameTimeEvent), null);

		public static readonly EventTemplate<GameTimeEvent> EVERY_HOUR = (EventTemplate<GameTimeEvent>)events.Require("EVERY_HOUR");
		public static readonly EventTemplate<GameTimeEvent> EVERY_MINUTE = (EventTemplate<GameTimeEvent>)events.Require("EVERY_MINUTE");
		public static readonly EventTemplate<GameTimeEvent> EVERY_SECOND = (EventTemplate<GameTimeEvent>)events.Require("EVERY_SECOND");

		public TimeSpan time;
	}
}

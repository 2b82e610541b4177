using Brineria.MVCS;

namespace Brineria.Game.Events
{
	/// <summary>
	/// Active player changes: SWITCHING carries the outgoing player, SWITCH the new one (null when
	/// there is none).
	/// </summary>
	public struct PlayerEvents
	{
		private static readonly IEventScope events = EventScopeFactory.OfType(typeof(PlayerEvents), null);

		public static readonly EventTemplate<Player> SWITCHING = (EventTemplate<Player>)events.Require("SWITCHING");
		public static readonly EventTemplate<Player> SWITCH = (EventTemplate<Player>)events.Require("SWITCH");
	}
}

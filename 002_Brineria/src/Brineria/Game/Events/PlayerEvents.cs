using Brineria.MVCS;

namespace Brineria.Game.Events
{
	/// <summary>
	/// The active player changes: SWITCHING carries the player going away, SWITCH the new one
	/// (null when none).
	/// </summary>
	public static class PlayerEvents
	{
		static readonly IEventScope routes = EventScopeFactory.OfType(typeof(PlayerEvents), "game/player");

		public static readonly EventTemplate<Player> SWITCHING = (EventTemplate<Player>)routes.Require("/switching");
		public static readonly EventTemplate<Player> SWITCH = (EventTemplate<Player>)routes.Require("/switch");
	}
}

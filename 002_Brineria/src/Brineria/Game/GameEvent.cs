/*
 * Declares the global ERROR event, which carries a Fact and comes from a scope bound to this type
 * with no route prefix.
 */
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game {
	public class GameEvent {
		#region ERROR

		private static readonly IEventScope events = EventScopeFactory.OfType(typeof(GameEvent), null);

		public static readonly EventTemplate<Fact> ERROR = events.Require("ERROR");

		#endregion
	}
} // namespace Brineria.Game

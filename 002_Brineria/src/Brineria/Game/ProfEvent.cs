/*
 * Declares prof events in a scope tied to PlayerProf with no route template; the interact events
 * carry an int, and the level-up event carries the prof itself.
 */
using Brineria.MVCS;

namespace Brineria.Game {
    public struct ProfEvent {
        static readonly IEventScope events = EventScopeFactory.OfType(typeof(PlayerProf), null);
        public static readonly EventTemplate<int> INTERACT = (EventTemplate<int>)events.Require("PROF-INTERACT");
        public static readonly EventTemplate<int> STOP_INTERACT = (EventTemplate<int>)events.Require("PROF-STOP-INTERACT");
        public static readonly EventTemplate<PlayerProf> TRY_LEVEL_UP = (EventTemplate<PlayerProf>)events.Require("PROF-TRY-LEVEL-UP");
    }
}

/*
 * Declares time-of-day events: a buy-shift event from an unrouted scope and a routed shift event.
 */
using Brineria.MVCS;

namespace Brineria.Game {
    public struct TimeOfDayEvent {
        static readonly IEventScope events = EventScopeFactory.OfType(typeof(TimeOfDayEvent));
        static readonly IEventScope routes = EventScopeFactory.OfType(typeof(TimeOfDayEvent), "game/time-of-day");
        /// <summary>
        /// Both templates carry the struct itself, so the time of day and the force flag travel
        /// together.
        /// </summary>
        public static readonly EventTemplate<TimeOfDayEvent> BUY_SHIFT = (EventTemplate<TimeOfDayEvent>)events.Require("TIME-OF-DAY-BUY-SHIFT");

        public static readonly EventTemplate<TimeOfDayEvent> SHIFT = (EventTemplate<TimeOfDayEvent>)routes.Require("/shift");
        public TimeOfDay timeOfDay;
        public bool force;
    }
}

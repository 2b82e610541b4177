/*
 * Declares hour, minute and second clock events as plain event IDs; the time field holds the
 * payload.
 */
using Brineria.MVCS;
using System;

namespace Brineria.Game {
    public struct SunTimeEvent {
		public static readonly EventID EVERY_HOUR = new EventID(typeof(SunTimeEvent), "EVERY_HOUR");
		public static readonly EventID EVERY_MINUTE = new EventID(typeof(SunTimeEvent), "EVERY_MINUTE");
		public static readonly EventID EVERY_SECOND = new EventID(typeof(SunTimeEvent), "EVERY_SECOND");
		public TimeSpan time;
    }
}

/*
 * UnixTime is the span from EPOCH to now, measured against the UTC clock.
 */
using System;





namespace BRARIMEX {
	public static class TimeUtils {
		public static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0);
		public static TimeSpan UnixTime { get { return DateTime.UtcNow - EPOCH; } }
	}
}

/*
 * Converts a numeric amount in a chosen unit into a TimeSpan or a raw tick count. Both Create
 * overloads switch over TimeUnitType and call the matching TimeSpan.From method. Ticks goes
 * through the double overload and returns the tick count of the result. An enum value outside the
 * listed cases throws ArgumentOutOfRangeException.
 */
using System;





namespace BRARIMEX {
	// 시간 단위
	public enum TimeUnitType {
		Ticks,
		MilliSeconds,
		Seconds,
		Minutes,
		Hours,
		Days,
	}

	public static class TimeUnit {
		public static TimeSpan Create(double value, TimeUnitType unitType) {
			switch (unitType) {
				// The cast to long truncates the fraction, so 2.9 becomes 2 ticks.
				case TimeUnitType.Ticks: return TimeSpan.FromTicks((long)value);
				case TimeUnitType.MilliSeconds: return TimeSpan.FromMilliseconds(value);
				case TimeUnitType.Seconds: return TimeSpan.FromSeconds(value);
				case TimeUnitType.Minutes: return TimeSpan.FromMinutes(value);
				case TimeUnitType.Hours: return TimeSpan.FromHours(value);
				case TimeUnitType.Days: return TimeSpan.FromDays(value);

				default:
					throw new ArgumentOutOfRangeException("unitType");
			}
		}

		public static long Ticks(double value, TimeUnitType unitType) {
			return Create(value, unitType).Ticks;
		}

		public static TimeSpan Create(float value, TimeUnitType unitType) {
			switch (unitType) {
				// The float is widened to double before truncation to long; for the other units,
				// it converts to double implicitly.
				case TimeUnitType.Ticks: return TimeSpan.FromTicks((long)(double)value);
				case TimeUnitType.MilliSeconds: return TimeSpan.FromMilliseconds(value);
				case TimeUnitType.Seconds: return TimeSpan.FromSeconds(value);
				case TimeUnitType.Minutes: return TimeSpan.FromMinutes(value);
				case TimeUnitType.Hours: return TimeSpan.FromHours(value);
				case TimeUnitType.Days: return TimeSpan.FromDays(value);

				default:
					throw new ArgumentOutOfRangeException("unitType");
			}
		}
	}
}

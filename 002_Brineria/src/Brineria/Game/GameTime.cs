/*
 * Supplies the current game time as a TimeSpan since the Unix epoch, made of the real UTC clock
 * plus a fake offset. The offset follows Unity's time scale on every late update, and builds with
 * CHEAT_TIME can also add to it through AccumulateOffset, so game time can run faster or slower
 * than the wall clock. UnixNextTime does the work, and the other time readers call it with a zero
 * offset.
 */
using System;

using BRARIMEX;
using Runtime = BRARIMEX.Runtime;

namespace Brineria.Game
{
    /// <summary>
    /// System date = UnixMinValue + Current Time (no timezones - UTC)
    /// </summary>
    public static class GameTime
    {
        /// <summary>
        /// TimeSpan's range in seconds; the FromSeconds overloads check against it so out-of-range
        /// input clamps to MinValue or MaxValue instead of throwing.
        /// </summary>
        static readonly double MIN_SECONDS = TimeSpan.MinValue.TotalSeconds;
        static readonly double MAX_SECONDS = TimeSpan.MaxValue.TotalSeconds;

        public const long TICKS_IN_SECOND = TimeSpan.TicksPerSecond;

        public static readonly DateTime UnixMinValue = new DateTime(1970, 1, 1, 0, 0, 0);
        /// <summary>
        /// One second short of TimeSpan.MaxValue.
        /// </summary>
        public static readonly TimeSpan UnixMaxTime = new TimeSpan(TimeSpan.MaxValue.Ticks - TICKS_IN_SECOND);

        /// <summary>
        /// Game time minus real time: positive runs ahead, negative behind. Written only by
        /// AccumulateOffset and OnLateUpdate.
        /// </summary>
        static TimeSpan fakeOffset;

        static GameTime()
        {
            // Runs on first use of any GameTime member, so the offset only follows the time scale
            // from then on.
            Runtime.Main.OnLateUpdate += OnLateUpdate;
        }

        /// <summary>
        /// Current time in Unix zero (UTC)
        /// </summary>
        public static TimeSpan UnixTime()
        {
            // A zero extra offset gives real UTC time plus fakeOffset.
            return UnixNextTime(default(TimeSpan));
        }

        /// <summary>
        /// Current time in Unix zero (UTC) - sec
        /// </summary>
        public static int UnixSeconds()
        {
            // Convert.ToInt32 rounds to the nearest second, ties to even, and throws
            // OverflowException outside int range.
            return Convert.ToInt32(UnixTime().TotalSeconds);
        }

        /// <summary>
        /// Next time in Unix zero
        /// </summary>
        public static TimeSpan UnixNextTime(TimeSpan offset)
        {
            offset += fakeOffset;

            var t = DateTime.UtcNow - UnixMinValue;
            var r = UnixMaxTime - t;

            return offset > r ? r : t + offset;
        }

        /// <summary>
        /// Clamped TimeSpan.FromSeconds
        /// </summary>
        public static TimeSpan FromSeconds(int seconds)
        {
            if (seconds >= MAX_SECONDS) return TimeSpan.MaxValue;
            if (seconds <= MIN_SECONDS) return TimeSpan.MinValue;
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// Clamped TimeSpan.FromSeconds
        /// </summary>
        public static TimeSpan FromSeconds(float seconds)
        {
            // NaN would pass both range checks, so it is mapped to zero first.
            if (float.IsNaN(seconds)) return default(TimeSpan);

            if (seconds >= MAX_SECONDS) return TimeSpan.MaxValue;
            if (seconds <= MIN_SECONDS) return TimeSpan.MinValue;
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// Calls to this method are removed at compile time unless the caller's build defines
        /// CHEAT_TIME.
        /// </summary>
        [System.Diagnostics.Conditional("CHEAT_TIME")]
        public static void AccumulateOffset(TimeSpan delta)
        {
            fakeOffset += delta;
        }

        static void OnLateUpdate()
        {
            var scale = UnityEngine.Time.timeScale;
            var deltaTime = UnityEngine.Time.unscaledDeltaTime;

            // With a real frame of 0.1 s: scale 2 adds 0.1 s, so game time moves 0.2 s; scale 0.5
            // subtracts 0.05 s, so it moves 0.05 s; scale 0 subtracts 0.1 s, so it stands still.
            // Scale 1 leaves the offset unchanged.
            if (scale > 1d)
            {
                fakeOffset += TimeSpan.FromSeconds(deltaTime * (scale - 1d));
            }
            else if (scale <= 0d)
            {
                fakeOffset -= TimeSpan.FromSeconds(deltaTime);
            }
            else if (scale < 1d)
            {
                fakeOffset -= TimeSpan.FromSeconds(deltaTime * (1d - scale));
            }
        }
    }
}

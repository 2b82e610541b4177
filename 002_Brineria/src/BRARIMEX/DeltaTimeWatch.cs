using System.Diagnostics;

namespace BRARIMEX
{
    /// <summary>
    /// Track the time on every update and signal if passed
    /// </summary>
    public struct DeltaTimeWatch
    {
        long ticks;
        long maxTicks;

        /// <summary>
        /// Starts with ticks set to -1, which means inactive until Start or Continue is called.
        /// </summary>
        private DeltaTimeWatch(long maxTicks)
        {
            this.ticks = -1;
            this.maxTicks = maxTicks;
        }

        public static DeltaTimeWatch MaxSeconds(float seconds)
        {
            // Converts seconds to Stopwatch ticks: 0.5 s at 10,000,000 ticks per second gives
            // 5,000,000.
            return new DeltaTimeWatch((long)((double)seconds * Stopwatch.Frequency));
        }

        public bool Active
        {
            get { return ticks >= 0; }
        }

        public long Ticks
        {
            get { return ticks; }
        }

        public long MaxTicks
        {
            get { return maxTicks; }
        }

        /// <summary>
        /// Start or restart with zero
        /// </summary>
        public void Start()
        {
            ticks = 0;
        }

        /// <summary>
        /// Continue if started
        /// </summary>
        public void Continue()
        {
            if (ticks < 0) ticks = 0;
        }

        public void Stop()
        {
            ticks = -1;
        }

        /// <summary>
        /// -1 = is not active or has out of range; 
        ///  0 = in progress;
        ///  1 = done, active = false;
        /// </summary>
        public int TickSeconds(float delta)
        {
            // After it reports 1 once, later calls report -1 until Start resets the count.
            if (ticks < 0 || ticks > maxTicks) return -1;
            //
            ticks += (long)((double)delta * Stopwatch.Frequency);
            //
            return ticks > maxTicks ? 1 : 0;
        }

    }

}

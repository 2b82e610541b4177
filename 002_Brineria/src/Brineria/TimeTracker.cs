/*
 * Measures wall-clock time between frames in Stopwatch ticks through a single persistent
 * component, created when Runtime.Main raises OnAwake.
 */
using UnityEngine;
using System.Diagnostics;

namespace Brineria
{
    public sealed class TimeTracker : MonoBehaviour
    {
        private static long previousFrame;
        public static long startOfFrame;
        public static long deltaTicks;

        private static TimeTracker instance;

        /// <summary>
        /// Runs on first use of TimeTracker, so the hook is registered only once the type is
        /// touched.
        /// </summary>
        static TimeTracker()
        {
            Runtime.Main.OnAwake += Initialize;
        }

        private static void Initialize()
        {
            if (instance != null)
                return;

            var go = new GameObject("#time-tracker");
            DontDestroyOnLoad(go);
            instance = go.AddComponent<TimeTracker>();
        }

        void Awake()
        {
            if (instance == null)
                instance = this;
            else if (instance != this)
                Destroy(this);
        }

        void Start()
        {
            previousFrame = startOfFrame = Stopwatch.GetTimestamp();
        }

        void Update()
        {
            previousFrame = startOfFrame;
            startOfFrame = Stopwatch.GetTimestamp();
            // Divide by Stopwatch.Frequency for seconds: 166,667 ticks at 10,000,000 per second is
            // about 16.7 ms.
            deltaTicks = startOfFrame - previousFrame;
        }
    }
}

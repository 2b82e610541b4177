using System;
using UnityEngine;

namespace BRARIMEX.UI
{
    /// <summary>
    /// One row of a scale table: the scale used once the screen's shorter side reaches
    /// minDensityPixels density pixels.
    /// </summary>
    [Serializable]
    public class ScaleByDensityPixels
    {
        public float minDensityPixels;
        public float scale = 1f;

        /// <summary>
        /// The scale of the row with the highest threshold the screen reaches; 1 without one.
        /// </summary>
        public static float GetScale(ScaleByDensityPixels[] scales)
        {
            if (scales == null || scales.Length == 0)
                return 1f;

            var screen = DeviceDisplay.Mono.GetScreenDensityPixels();
            var size = Mathf.Min(screen.x, screen.y);
            var result = 1f;
            var reached = float.MinValue;
            foreach (var row in scales)
            {
                if (row == null || size < row.minDensityPixels || row.minDensityPixels < reached)
                    continue;
                reached = row.minDensityPixels;
                result = row.scale;
            }
            return result;
        }
    }
}

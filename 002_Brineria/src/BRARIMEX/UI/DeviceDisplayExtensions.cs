using UnityEngine;

namespace BRARIMEX.UI
{
	/// <summary>
	/// Device display extensions.
	/// </summary>
    public static class DeviceDisplayExtensions
    {
        /// <summary>
        /// Get device's screen diagonal. measured in inches.
        /// </summary>
        public static float GetDiagonal(this IDisplaySpecs display)
        {
            if (display == null)
            {
                // A null display yields a 0 inch diagonal, which makes the XHDPI pixel scale 0.
                return 0f;
            }

            Resolution res = display.Resolution;
            return DeviceDisplay.GetDiagonal(res.width, res.height, display.DeviceDPI);
        }

        /// <summary>
        /// Get device's reference DPI. For mobile, value is 160. For Desktop (PC, Mac, Linux) value is 96.
        /// </summary>
        public static float GetReferenceDPI(this IDisplaySpecs display)
        {
            if (display == null)
            {
                // Null is treated as desktop, giving the desktop reference of 96.
                return 96f;
            }

            return display.IsMobile ? 160f : 96f;
        }

        /// <summary>
        /// Get screen's density pixels ~ screen.resolution\(dpi\reference)
        /// </summary>
        public static Resolution GetResolutionDensityPixels(this IDisplaySpecs display)
        {
            if (display == null)
            {
                return default(Resolution);
            }

            // Example: 1080 by 1920 at 480 DPI on mobile is density 3, giving 360 by 640.
            float   density = (float) display.DeviceDPI / display.GetReferenceDPI();
            Resolution resolution = display.Resolution;
            resolution.width    = (int)(resolution.width / density);
            resolution.height   = (int)(resolution.height / density);
            return resolution;
        }

        /// <summary>
        /// Get the scale type.
        /// </summary>
        public static ResolutionScale GetScaleType(this IDisplaySpecs display)
        {
            if (display == null)
            {
                return ResolutionScale.None;
            }
            // Classifies by this display's own reference DPI rather than the running platform's.
            return UIScale.GetScaleType(display.DeviceDPI, display.GetReferenceDPI());
        }
    }
}

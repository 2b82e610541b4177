using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRARIMEX.UI
{
    /// <summary>
    /// UI Scale class. Implements options for different resolutions,
    /// </summary>
    [Serializable]
    public class UIScale
    {
        #region Static stuff

        #region Static properties

		/// <summary>
		/// Is the device mobile?
		/// </summary>
        public static bool IsMobile
        {
			// Static shortcuts read the shared DeviceDisplay instance, so assigning a new Mono
			// changes their results.
			get { return DeviceDisplay.Mono.Specification.IsMobile; }
        }

        /// <summary>
        /// Device DPI
        /// </summary>
        public static float DeviceDPI
        {
			get { return DeviceDisplay.Mono.Specification.DeviceDPI; }
        }

        /// <summary>
        /// Reference DPI
        /// </summary>
        public static float ReferenceDPI
        {
			get { return DeviceDisplay.Mono.ReferenceDPI; }
        }

        /// <summary>
        /// Density ~ DeviceDPI\ReferenceDPI
        /// </summary>
        public static float Density
        {
			// Returns Pixel, density times the mobile pixel scale, so it equals DeviceDPI /
			// ReferenceDPI only when that scale is 1.
			get { return DeviceDisplay.Mono.Pixel; }
        }
        #endregion

        #region Static release

        protected static float GetDeviceDPI()
        {
			var displayMain = Display.main;

			Debug.Log (string.Format ("Device: Name: {0} Model: {1} Type: {2}", SystemInfo.deviceName, 	SystemInfo.deviceModel, SystemInfo.deviceType ));
			Debug.Log (string.Format ("Display System: H:{0} W:{1} Render: H:{2} W:{3}", displayMain.systemHeight, displayMain.systemWidth, 
				displayMain.renderingHeight, displayMain.renderingWidth));
			Debug.Log (string.Format ("DPI: {0}", Screen.dpi ));
            var result = Screen.dpi;
            // Screen.dpi is 0 when the platform cannot report it; only a positive value is used
            // directly.
            if (result > 0)
            {
                return result;
            }

            float defineDPI;
			// Known device names, compared ignoring case, supply a fixed DPI when the platform
			// reports none.
			if (Devices.TryGetValue(SystemInfo.deviceName, out defineDPI))
            {
				Debug.Log (string.Format ("Use defined DPI value for device {0}: {1}", SystemInfo.deviceName, defineDPI));
                return defineDPI;
            }
			// With no reported or listed DPI, the reference DPI is returned, giving a density of
			// 1.
			return ReferenceDPI;
        }

        protected static float GetReferenceDPI()
        {
            return Application.isMobilePlatform ? 160 : 96;
        }

        /// <summary>
        /// Get scale type by deviceDPI ~ ReferenceDPI
        /// </summary>
        public static ResolutionScale GetScaleType(float deviceDPI)
        {
            return GetScaleType(deviceDPI, GetReferenceDPI());
        }

        /// <summary>
        /// Get scale type by deviceDPI ~ referenceDPI
        /// </summary>
        public static ResolutionScale GetScaleType(float deviceDPI, float referenceDPI)
        {
            // Thresholds are multiples of the reference. With 160: below 160 LDPI, below 240 MDPI,
            // below 320 HDPI, below 480 XHDPI, below 640 XXHDPI, else XXXHDPI. Each bound is
            // exclusive, so exactly 320 is XHDPI.
            if (deviceDPI < referenceDPI)
            {
                return ResolutionScale.LDPI;
            }
            if (deviceDPI < referenceDPI * 1.5f)
            {
                return ResolutionScale.MDPI;
            }
            if (deviceDPI < referenceDPI * 2)
            {
                return ResolutionScale.HDPI;
            }
            if (deviceDPI < referenceDPI * 3)
            {
                return ResolutionScale.XHDPI;
            }
            if (deviceDPI < referenceDPI * 4)
            {
                return ResolutionScale.XXHDPI;
            }
            return ResolutionScale.XXXHDPI;
        }
        #endregion

        /// <summary>
        /// Device name to DPI table used by GetDeviceDPI when Screen.dpi is not positive.
        /// </summary>
        public static readonly Dictionary<string, float> Devices = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase)
		{
			{ "DELL5830", 189f },
			{ "2LIK", 216f }
		};

        #region Public

        /// <summary>
        /// Scale type
        /// </summary>
		public UIScaleType scaleType;

        /// <summary>
        /// Normalized height for UIScaleType.FixedSize
        /// </summary>
        public int manualHeight = 720;

        /// <summary>
        /// Minimum height for UIScaleType.PixelPerfect
        /// </summary>
        public int minHeight = 320;

        /// <summary>
        /// Maximum height for UIScaleType.PixelPerfect
        /// </summary>
        public int maxHeight = 1536;

        /// <summary>
        /// Screen's height func. Default value = () => Screen.height
        /// </summary>
        public Func<int> screenHeight = () => Screen.height;
        #endregion

        #region Public tools 


        /// <summary>
        /// Calculate current pixel size.
        /// </summary>
        public static float GetPixelSize(int manualHeight, int minHeight, int maxHeight, UIScaleType scaleType)
        {
            return GetPixelSize(manualHeight, minHeight, maxHeight, scaleType, Screen.height);
        }

        /// <summary>
        /// Calculate current pixel size.
        /// </summary>
        public static float GetPixelSize(int manualHeight, int minHeight, int maxHeight, UIScaleType scaleType, int screenHeight)
        {
            // FixedSize, and FixedSizeOnMobiles on a mobile platform, use the fixed path; any other
            // case, including PixelPerfect, uses the clamped height.
            if (scaleType == UIScaleType.FixedSize)
            {
                return GetFixed(manualHeight, screenHeight);
            }
            if (scaleType == UIScaleType.FixedSizeOnMobiles && Application.isMobilePlatform)
            {
                return GetFixed(manualHeight, screenHeight);
            }
            return GetPixelPerfect(minHeight, maxHeight, screenHeight);
        }

        /// <summary>
        /// Get pixel size for Fixed type
        /// </summary>
        public static float GetFixed(int manualHeight)
        {
            return GetFixed(manualHeight, Screen.height);
        }

        /// <summary>
        /// Get pixel size for Fixed type
        /// </summary>
        public static float GetFixed(int manualHeight, int screenHeight)
        {
            // Example: a 1080 high screen with manualHeight 720 gives 1.5. A manualHeight of 0
            // gives infinity rather than an exception, because the division is in floats.
            return (float)screenHeight / manualHeight;
        }

        /// <summary>
        /// Get PixelPerfect size
        /// </summary>
        public static float GetPixelPerfect(int minHeight, int maxHeight)
        {
            return GetPixelPerfect(minHeight, maxHeight, Screen.height);
        }

        /// <summary>
        /// Get pixel perfect size
        /// </summary>
        public static float GetPixelPerfect(int minHeight, int maxHeight, int screenHeight)
        {
            // Screens between minHeight and maxHeight give 1; outside that band the ratio to the
            // nearer bound is used, so 2048 with max 1536 gives about 1.33.
            return (float) screenHeight / BRARIMEXMath.Clamp(screenHeight, minHeight, maxHeight);
        }

        protected static float GetScaleFactor()
        {
            return 1.0f;
        }

        /// <summary>
        /// Get size by current type.
        /// </summary>
        public float GetPixelSize()
        {
            // A null screenHeight delegate falls back to Screen.height.
            var height  = this.screenHeight != null ? this.screenHeight() : Screen.height;
            return GetPixelSize(manualHeight, minHeight, maxHeight, scaleType, height);
        }
        #endregion
        #endregion
    }
}

/*
 * Computes display density and a UI pixel size from an IDisplaySpecs, keeping a shared instance in
 * Mono and a static event table that announces changes under DEVICE_DISPLAY_DIRTY. The table is
 * created on the first read of Events, which also subscribes once to ScreenWatch.ScreenSizeUpdate
 * so that screen resizes raise the event with Mono. Assigning Specification raises the event
 * through SetDirty and hands a PropertyWatch a callback that also calls SetDirty. Density is
 * DeviceDPI over a reference DPI of 160 on mobile or 96 otherwise, and Pixel multiplies it by a
 * scale that applies only on mobile.
 */
using BRARIMEX.Collections;
using BRARIMEX.Reactive;
using UnityEngine;
using Brineria;

namespace BRARIMEX.UI
{
    /// <summary>
    /// Specific device class. Contains resolution and pixel density
    /// </summary>
    public class DeviceDisplay
    {
        /// <summary>
        /// Guards against subscribing OnScreenSizeUpdate more than once.
        /// </summary>
        protected static bool initialized;

        /// <summary>
        /// Device Display dirty event. String key = DEVICE_DISPLAY_DIRTY
        /// </summary>
        public static readonly string DEVICE_DISPLAY_DIRTY = "DEVICE_DISPLAY_DIRTY";

        public static ActionDictionary<string, DeviceDisplay> Events
        {
            get
            {
                if (events != null) return events;
                events = new ActionDictionary<string, DeviceDisplay>();
                InitializeScreenWatch();
                return events;
            }
        }

        private static void InitializeScreenWatch()
        {
            if (initialized) return;

            ScreenWatch.ScreenSizeUpdate += OnScreenSizeUpdate;
            initialized = true;
        }

        public static DeviceDisplay Mono
        {
            get { return mono ?? (mono = new DeviceDisplay()); }
            // Assigning null installs a fresh instance, so the getter never returns null.
            set { mono = value ?? new DeviceDisplay(); }
        }

        protected static DeviceDisplay mono;

        protected static ActionDictionary<string, DeviceDisplay> events;


        protected IDisplaySpecs specification;

        protected PropertyWatch propertyWatch;

        protected ScreenWatch screenWatch;


        public static int GetReferenceDPI (bool mobile)
        {
			return mobile ? 160 : 96;
        }
        
        #region Public

        public float Pixel
        {
            get { return CalculatePixel(); }
        }

        /// <summary>
        /// Get current screen's density. Calculation are based on: DeviceDPI\ReferenceDPI
        /// </summary>
        public float Density
        {
            get { return CalculateDensity(); }
        }

        /// <summary>
        /// Get device's reference DPI. For mobile, value is 160. For Desktop (PC, Mac, Linux) value is 96.
        /// </summary>
        public float ReferenceDPI
        {
            get { return GetReferenceDPI(Specification.IsMobile); }
        }

        public IDisplaySpecs Specification
        {
            get
            {
                return specification ?? (specification = SystemDisplaySpecs.Mono);
            }
            set
            {
                // The null fallback means that assigning null restores SystemDisplaySpecs.Mono.
                // The event fires only when Property.Set returns true.
                if (Property.Set(ref specification, value ?? SystemDisplaySpecs.Mono)) SetDirty();
                if (propertyWatch != null)
                {
                    propertyWatch.Subject = specification;
                }
                else
                {
                    // Created on the first assignment; later assignments only retarget Subject, so
                    // each instance keeps one watch and one callback.
                    propertyWatch = new PropertyWatch(null, specification, false, (x, e) => SetDirty());
                }
            }
        }

        #endregion

        #region Protected

        /// <summary>
        /// Calculation are based on: DeviceDPI\ReferenceDPI
        /// </summary>
        protected float CalculateDensity()
        {
            // For a 320 dpi mobile screen: 320 / 160 = 2.
            return (Specification.DeviceDPI)/(ReferenceDPI);
        }

        protected float CalculatePixel()
        {
            float pixelSize = this.Density;
            pixelSize *= CalculatePixelScale();
            return pixelSize;
        }

        /// <summary>
        /// Example: a 1080 x 1920 mobile screen at 400 dpi is XHDPI (400 lies from 320 up to 480)
        /// and has a diagonal near 5.51 inches. The scale is about 0.79, and Pixel is 2.5 x 0.79,
        /// about 1.97.
        /// </summary>
        public float CalculatePixelScale()
        {
            IDisplaySpecs specification = this.Specification;
            if (!specification.IsMobile)
            {
                return 1f;
            }

            ResolutionScale scaleType = specification.GetScaleType();
            float diagonal = specification.GetDiagonal();

            switch (scaleType)
            {
                case ResolutionScale.LDPI:
                case ResolutionScale.MDPI:
                case ResolutionScale.HDPI:
                    return 1f;

                case ResolutionScale.XHDPI:
                    // Diagonal inches over 7, so a 7-inch XHDPI screen gets 1 and smaller ones get
                    // less.
                    return diagonal * 1/7.0f;

                case ResolutionScale.XXHDPI:
                case ResolutionScale.XXXHDPI:
                    return 1f;

                default:
                    Debug.LogError("Scale type is out of range: " + scaleType);
                    return 1f;
            }
        }
        #endregion

        protected void SetDirty()
        {
            // Reading Events creates the table on first use.
            Events.Execute(DEVICE_DISPLAY_DIRTY, this);
        }

        public static float GetPreviewScale()
        {
            return 1f;
        }

        /// <summary>
        /// Get screen's density pixels ~ screen.resolution\(dpi\reference)
        /// </summary>
        public Vector2 GetScreenDensityPixels()
        {
            IDisplaySpecs specification = this.Specification;
            if (specification == null)
            {
                return default(Vector2);
            }

			// Example: 1080 x 1920 at 320 dpi on mobile gives density 2 and 540 x 960, truncated
			// to whole numbers.
			float density = (float)specification.DeviceDPI / GetReferenceDPI(specification.IsMobile);
            Resolution res = specification.Resolution;
			var screenPixel = new Vector2(res.width, res.height);
            screenPixel.x = (int)(screenPixel.x / density);
            screenPixel.y = (int)(screenPixel.y / density);
            
            // swap by orientation
            if (ScreenWatch.width < ScreenWatch.height)
            {
                // When the live screen is portrait, x and y trade places, so 540 x 960 becomes 960
                // x 540.
                BRARIMEXMath.Swap(ref screenPixel.x, ref screenPixel.y);
            }

            return screenPixel;
        }
        #region Static tools

        public static float GetDiagonal(float width, float height, float deviceDPI)
        {
            // Pixel diagonal divided by DPI gives inches: 1080 x 1920 at 400 dpi is about 2203 /
            // 400, near 5.51.
            return Mathf.Sqrt(width * width + height * height) / deviceDPI;
        }
        #endregion

        private static void OnScreenSizeUpdate()
        {
            // events is non-null here, since the subscription is made only right after the Events
            // getter creates it.
            events.Execute(DEVICE_DISPLAY_DIRTY, mono);
        }
    }
}

/*
 * Drives this RectTransform's localScale as the reference scale times a factor chosen by scaleType
 * times ScaleByDensityPixels.GetScale(scales). The base class calls UpdateDrivenValues from Resize
 * in LateUpdate after SetDirty. The property setters call SetDirty when Property.Set reports a
 * change, and so does a DeviceDisplay dirty event. Awake subscribes to that event and OnDestroy
 * removes the subscription, so the two must stay paired.
 */
using BRARIMEX;
using BRARIMEX.UI;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;


namespace Brineria.UI.uGUI
{
    /// <summary>
    /// uGUI Rect Reference Scale
    /// </summary>
    public class uGUIRectReferenceScale : uGUIRectScale
    {
        /// <summary>
        /// The values are bit flags, but the switch in GetScaleFactor matches exact values, so
        /// DensityPixels (the Ratio and Physical bits together) is a case of its own.
        /// </summary>
        public enum Scaling
        {
            None = 0,
            //--
            Physical = 1,
            Constrained = 1 << 1,
            //--
            Ratio = 1 << 2,
            DensityPixels = Ratio | 1, //5
        }

        protected Canvas cacheCanvas;
        
        [SerializeField]
        protected Scaling scaleType;

        [SerializeField]
        protected ScaleByDensityPixels[] scales;

        [SerializeField]
        protected Vector3 referenceScale = Vector3.one;

        /// <summary>
        /// Reference resolution used by the Constrained and Ratio modes.
        /// </summary>
        [HideInInspector]
        [SerializeField]
        protected int width = 640;

        [HideInInspector]
        [SerializeField]
        protected int height = 480;

        /// <summary>
        /// Blend weight for Ratio mode. On a landscape screen, 0 gives the rect's own aspect ratio
        /// and 1 the reference one; portrait swaps the two ends.
        /// </summary>
        [SerializeField]
        [Range(0, 1)]
        protected float widthOrHeight = 0.5f;

        /// <summary>
        /// Gets or sets the reference scale.
        /// Note: This value is not in 'pixels' this value is in scale values of the RectTransform
        /// </summary>
        /// <value>The reference scale.</value>
        public Vector3 ReferenceScale
        {
            get { return referenceScale; }
            set
            {
                if(Property.Set(ref referenceScale, value))
                {
                    SetDirty();
                }
            }
        }

        public Scaling ScaleType
        {
            get { return scaleType; }
            set
            {
                if(Property.Set(ref scaleType, value))
                {
                    SetDirty();
                }
            }
        }

        public int Width
        {
            get { return width; }
            set
            {
                if(Property.Set(ref width, value))
                {
                    SetDirty();
                }
            }
        }

        public int Height
        {
            get { return height; }
            set
            {
                if(Property.Set(ref height, value))
                {
                    SetDirty();
                }
            }
        }

        public Canvas LazyCanvas
        {
            get
            {
                if(cacheCanvas)
                {
                    return cacheCanvas;
                }

                cacheCanvas = GetComponentInParent<Canvas>();
                return cacheCanvas;
            }
        }

        protected float GetScaleFactor()
        {
            switch (scaleType)
            {
                // Any value outside the listed cases falls through and gives 1.
                case Scaling.None:
                    return 1;
                case Scaling.Physical:
                    return DeviceDisplay.Mono.Pixel;
                case Scaling.Constrained:
                    return GetConstrained();
                case Scaling.Ratio:
                    return GetRatioScale();
                case Scaling.DensityPixels:
                    return GetPhysicalScale();
            }

            return 1;
        }

        private float GetPhysicalScale()
        {
            DeviceDisplay display = DeviceDisplay.Mono;
            float scale = display.Density;
            scale *= DeviceDisplay.GetPreviewScale();
            return scale;
        }

        private float GetConstrained()
        {
            float height = Screen.height;
            float width = Screen.width;

            // The screen's longer side is compared with the reference width and its shorter side
            // with the reference height, so orientation does not matter. Against 640x480, both
            // 1920x1080 and 1080x1920 give min(3, 2.25) = 2.25.
            var value = height > width
                ? new Vector2(height / this.width, width / this.height)
                : new Vector2(width / this.width, height / this.height);
                
            return Mathf.Min(value.x, value.y);
        }

        private float GetRatioScale()
        {
            var screenIsWidthGreater = Screen.width >= Screen.height;
            // Reference aspect oriented like the screen: 640x480 gives 1.333 on a landscape screen
            // and 0.75 on a portrait one.
            var localRatio = screenIsWidthGreater ? width / (float)height : height / (float)width;
            if (!localRatio.HasValue())
            {
                return 1;
            }

            //Calculate the scale ratio of the RectTransform
            RectTransform rectTransform = RectTransform;
            // The scale is reset to one before the size is read. UpdateDrivenValues overwrites it
            // right afterwards with the computed scale.
            rectTransform.localScale = Vector3.one;
            var size = rectTransform.GetSize();
            var rectRatio = size.x / size.y;

            if (!rectRatio.HasValue())
            {
                return 1;
            }

            var match = Mathf.Clamp01(screenIsWidthGreater ? widthOrHeight : 1f - widthOrHeight);

            // A geometric blend, rectRatio^(1-f) * localRatio^f. With rectRatio 2, localRatio
            // 1.333 and f 0.5, the factor is about 1.633.
            match = MatchXorY(match, rectRatio, localRatio);
            return match.HasValue() ? match : 1f;
        }

        protected override void UpdateDrivenValues()
        {
            base.UpdateDrivenValues();

            RectTransform rectTransform = RectTransform;
            
            if(!rectTransform)
            {//cannot do stuff
                return;
            }

            // Example: referenceScale one, a Constrained factor of 2.25 and a GetScale result of 1
            // give a localScale of 2.25 on every axis.
            Vector3 locScale = referenceScale * GetScaleFactor() * ScaleByDensityPixels.GetScale(scales);
            rectTransform.localScale = locScale;
            
            switch(scaleType)
            {
                case Scaling.Ratio:
                    // In Ratio mode with adjustDeltaSize, sizeDelta follows the new scale: width
                    // 200 at scale 2 gives GetSize 100, so sizeDelta becomes -100. Resize then
                    // calls AdjustDeltaSize as well.
                    if(adjustDeltaSize)
                    {
                        Rect rect = rectTransform.rect;
                        Vector2 offset = new Vector2(GetSize(rect.width, locScale.x), GetSize(rect.height, locScale.y));
                        rectTransform.sizeDelta = -offset;
                    }
                    break;
            }
        }

        protected void Awake()
        {
            DeviceDisplay.Events.AddEvent(DeviceDisplay.DEVICE_DISPLAY_DIRTY, OnDeviceDisplayDirty);
        }

        protected void OnDestroy()
        {
            DeviceDisplay.Events.RemoveEvent(DeviceDisplay.DEVICE_DISPLAY_DIRTY, OnDeviceDisplayDirty);
        }

        /// <summary>
        /// Clearing the cache makes LazyCanvas search the parents again.
        /// </summary>
        protected void OnCanvasHierarchyChanged()
        {
            cacheCanvas = null;
        }

        protected void OnDeviceDisplayDirty(DeviceDisplay display)
        {
            SetDirty();
        }

        protected static float MatchWidthOrHeight(float f, Vector2 size, Vector2 reference)
        {
            // Per-axis form of MatchXorY. A size of 1280x960 against 640x480 gives 2 on both axes,
            // and so 2 for any f.
            return Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(size.x / reference.x, 2f), Mathf.Log(size.y / reference.y, 2f), f));
        }

        protected static float MatchXorY(float f, float x, float y)
        {
            return Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(x, 2f), Mathf.Log(y, 2f), f));
        }
    }
}

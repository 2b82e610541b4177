using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using BRARIMEX.Utility;
using BRARIMEX.UI;

#if UNITY_EDITOR
#endif

namespace Brineria.UI.uGUI
{
    [ExecuteInEditMode]
    public class uGUIScaleRelativly : MonoBehaviour
    {
        protected bool isDirty;
        protected byte internalResize;
        protected Action<BRARIMEX.UI.DeviceDisplay> onDisplayDirty;

        [SerializeField]
        protected RectTransform reference;
        [SerializeField]
        protected Vector2 relativeScale = Vector3.one;
        [Range(0, 1)]
        [SerializeField]
        protected float widthOrHeight = 1;

        public RectTransform RectTransform
        {
            get
            {
                return this.transform as RectTransform;
            }
        }

        public void Resize()
        {
            ++this.internalResize;

            try
            {
                var rectTransform = this.RectTransform;

                if (this.relativeScale.x <= 0 || this.relativeScale.y <= 0)
                    return;

                rectTransform.localScale = Vector3.one;
                var size = uGUITools.GetSize(rectTransform);

                if (size.x <= 0 || size.y <= 0)
                    return;

                if (this.reference == null)
                    this.reference = rectTransform.parent as RectTransform;

                var referenceSize = uGUITools.GetSize(this.reference);
                referenceSize.Scale(this.relativeScale);

                if (referenceSize.x <= 0 || referenceSize.y <= 0)
                    return;

                var match = (Screen.width >= Screen.height);

                float wof = match ? widthOrHeight : (1 - widthOrHeight);
                wof = 1 / MatchWidthOrHeight(wof, size, referenceSize);

                if (float.IsNaN(wof))
                    return;

                rectTransform.localScale = new Vector3(wof, wof, 1);
            }
            finally
            {
                --this.internalResize;
            }
        }

        protected void Start()
        {
            this.onDisplayDirty = (x) =>
            {
                this.OnRectTransformDimensionsChange();
            };

            DeviceDisplay.Events.AddEvent(DeviceDisplay.DEVICE_DISPLAY_DIRTY, this.onDisplayDirty);
        }

        protected void OnEnable()
        {
            this.OnRectTransformDimensionsChange();
        }

        protected void OnDestroy()
        {
            DeviceDisplay.Events.RemoveEvent(DeviceDisplay.DEVICE_DISPLAY_DIRTY, this.onDisplayDirty);
        }

        protected void Update()
        {
            if (this.isDirty == false)
                return;

            this.isDirty = false;
            this.Resize();
        }

        protected void OnRectTransformDimensionsChange()
        {
            if (this.internalResize > 0)
                return;

            this.isDirty = true;
        }

        protected static float MatchWidthOrHeight(float f, Vector2 size, Vector2 reference)
        {
            return Mathf.Pow(2, Mathf.Lerp(Mathf.Log(size.x / reference.x, 2), Mathf.Log(size.y / reference.y, 2), f));
        }
    }
}

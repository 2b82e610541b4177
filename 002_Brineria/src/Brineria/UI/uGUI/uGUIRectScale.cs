/*
 * Recomputes driven RectTransform values at most once per LateUpdate, after something marks the
 * component dirty: enabling, a subclass setter, or a dimension change made outside its own resize.
 * Resize calls the virtual UpdateDrivenValues. When adjustDeltaSize is set, it then resizes
 * sizeDelta so the scaled rect keeps its unscaled visual size. The internalResize counter is
 * raised around these writes, so the dimension changes they cause do not mark the component dirty
 * again.
 */
using BRARIMEX.Reactive;
using BRARIMEX.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
    /// <summary>
    /// uGUI Rect Scale
    /// </summary>
    [ExecuteInEditMode]
    public class uGUIRectScale : MonoBehaviour
    {
        protected bool isDirty;
        /// <summary>
        /// Nesting depth of resizes in progress; while it is nonzero,
        /// OnRectTransformDimensionsChange does not call SetDirty.
        /// </summary>
        protected byte internalResize;

        [SerializeField]
        public bool adjustDeltaSize;

        public RectTransform RectTransform
        {
            get { return transform as RectTransform; }
        }

        public void SetDirty()
        {
            isDirty = true;
        }

        public void Resize()
        {
            try
            {
                internalResize++;

                UpdateDrivenValues();

                if(adjustDeltaSize)
                {
                    AdjustDeltaSize();
                }
            }
            finally
            {
                // Decremented in finally, so an exception cannot leave the counter raised and
                // silence later dimension changes.
                internalResize--;
            }
        }

        protected void AdjustDeltaSize()
        {
            if(!adjustDeltaSize)
            {
                return;
            }

            internalResize++;
            try
            {
                RectTransform rectTransform = RectTransform;
                Vector2 deltaPosition = rectTransform.sizeDelta;
                Vector3 locScale = rectTransform.localScale;

                Rect rect = rectTransform.rect;
                // Subtracting sizeDelta leaves the part of the size that comes from the anchors;
                // with point anchors that part is zero.
                rect.size -= deltaPosition;

                // With an anchor size of 200 and scale 2, GetSize gives 100 and sizeDelta becomes
                // -100: the rect is 100 wide and 200 once scaled. At scale 0.5, sizeDelta becomes
                // 200: the rect is 400 wide and again 200 once scaled.
                Vector2 offset = new Vector2(GetSize(rect.width, locScale.x), GetSize(rect.height, locScale.y));
                rectTransform.sizeDelta = -offset;
            }
            finally
            {
                internalResize--;
            }
        }

        protected virtual void UpdateDrivenValues()
        {
        }

        protected void OnEnable()
        {
            SetDirty();
        }

        protected void LateUpdate()
        {
            if(!isDirty)
            {//scale is called on LateUpdate because on OnEnable we may still not have the correct Canvas Resolution information
                return;
            }

            isDirty = false;
            Resize();
        }

        protected void OnRectTransformDimensionsChange()
        {
            if(!isActiveAndEnabled)
            {
                return;
            }

            if(internalResize == 0)
            {
                SetDirty();
            }
        }

        protected static float GetOffset(float size, float scale)
        {
            if(float.IsNaN(size))
            {
                return 0;
            }

            //off by some approximate values
            if(Mathf.Approximately(scale, 1))
            {
                return 0;
            }

            if(Mathf.Approximately(scale, 0))
            {
                return 0;
            }

            if(Mathf.Approximately(scale, -1))
            {
                return 0;
            }

            // Half of GetSize, i.e. the offset per side: 50 for size 200 at scale 2. Scales near
            // 0, 1 and -1 return 0, which also avoids dividing by zero.
            return ((scale - 1) * size) / (2 * scale);
        }

        protected static float GetSize(float size, float scale)
        {
            if(float.IsNaN(size))
            {
                return 0;
            }

            //off by some approximate values
            if(Mathf.Approximately(scale, 1))
            {
                return 0;
            }

            if(Mathf.Approximately(scale, 0))
            {
                return 0;
            }

            if(Mathf.Approximately(scale, -1))
            {
                return 0;
            }

            return ((scale - 1) * size) / scale;
        }
    }
}

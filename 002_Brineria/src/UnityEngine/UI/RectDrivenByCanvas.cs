/*
 * Makes this RectTransform copy the pivot, world position, size delta, anchors and local scale of
 * a serialized source RectTransform every frame, in edit mode as in play mode. The target is
 * cached in OnEnable, and Update does nothing until both it and the source are set.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    [ExecuteInEditMode]
    public class RectDrivenByCanvas: MonoBehaviour
    {
        // Components

        protected RectTransform rectTransform;


        // Serialized

        [SerializeField]
        protected RectTransform source;


        //

        protected void OnEnable()
        {
            this.rectTransform = this.transform as RectTransform;
        }

        protected void Update()
        {
            if (this.source == null) return;
            if (this.rectTransform == null) return;

            // Pivot is set before position so that the copied world position places the new pivot.
            this.rectTransform.pivot = this.source.pivot;
            this.rectTransform.position = this.source.position;
            this.rectTransform.sizeDelta = this.source.sizeDelta;
            this.rectTransform.anchorMin = this.source.anchorMin;
            this.rectTransform.anchorMax = this.source.anchorMax;
            this.rectTransform.localScale = this.source.localScale;
        }
    }
}

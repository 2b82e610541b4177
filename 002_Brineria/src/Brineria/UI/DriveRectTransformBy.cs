/*
 * Makes this object's RectTransform copy chosen layout values from a source RectTransform once per
 * frame, both in play mode and, through ExecuteInEditMode, while editing. The properties flags
 * choose what is copied. LateUpdate checks that both transforms exist, then UpdateDrivenValues
 * calls one helper for each flagged group. Each helper overwrites only the flagged axes and keeps
 * this object's own value on every other axis.
 */
using UnityEngine;

namespace Brineria.UI
{
    [ExecuteInEditMode]
    public class DriveRectTransformBy : MonoBehaviour
    {
        /// <summary>
        /// Transform the values are read from; while it is unassigned or destroyed, LateUpdate does
        /// nothing.
        /// </summary>
        public RectTransform source;
        /// <summary>
        /// Chooses the copied components; only pivot, rotation, size delta, anchor and
        /// anchored-position flags are tested, so any other flag has no effect here.
        /// </summary>
        [EnumFlags]
        public DrivenTransformProperties properties;

        /// <summary>
        /// Cached cast of this object's transform. The update helpers read this field directly, so
        /// it must first be filled through the RectTransform property, which LateUpdate does before
        /// calling them.
        /// </summary>
        protected RectTransform rectTransform;

        public RectTransform RectTransform
        {
            // Casts and caches on first access; gives null when the transform is not a
            // RectTransform.
            get { return rectTransform ?? (rectTransform = transform as RectTransform); }
        }

        /// <summary>
        /// Runs after every Update, so values set on the source earlier in the frame are copied in
        /// the same frame.
        /// </summary>
        protected void LateUpdate()
        {
            if (!source) return;
            if (!RectTransform) return;
            UpdateDrivenValues();
        }

        protected void UpdateDrivenValues()
        {
            // Pivot and rotation
            if ((properties & (DrivenTransformProperties.PivotX | DrivenTransformProperties.PivotY)) != 0)
                UpdatePivot();
            if ((properties & DrivenTransformProperties.Rotation) != 0)
                UpdateRotation();

            // Size delta
            if ((properties & (DrivenTransformProperties.SizeDeltaX | DrivenTransformProperties.SizeDeltaY)) != 0)
                UpdateSize();

            // Anchors
            if ((properties & (DrivenTransformProperties.AnchorMinX | DrivenTransformProperties.AnchorMinY)) != 0)
                UpdateAnchorMin();
            if ((properties & (DrivenTransformProperties.AnchorMaxX | DrivenTransformProperties.AnchorMaxY)) != 0)
                UpdateAnchorMax();
            // Anchored position is applied last, after pivot, rotation, size and anchors.
            if ((properties & (DrivenTransformProperties.AnchoredPositionX | DrivenTransformProperties.AnchoredPositionY | DrivenTransformProperties.AnchoredPositionZ)) != 0)
                UpdateAnchoredPosition();
        }

        // Position
        protected void UpdateAnchoredPosition()
        {
            Vector3 position = rectTransform.anchoredPosition3D;
            Vector3 sourcePosition = source.anchoredPosition3D;

            // With AnchoredPositionX and AnchoredPositionZ set, an own position of (1,2,3) and a
            // source of (7,8,9) give (7,2,9).
            if ((properties & DrivenTransformProperties.AnchoredPositionX) != 0) position.x = sourcePosition.x;
            if ((properties & DrivenTransformProperties.AnchoredPositionY) != 0) position.y = sourcePosition.y;
            if ((properties & DrivenTransformProperties.AnchoredPositionZ) != 0) position.z = sourcePosition.z;

            rectTransform.anchoredPosition3D = position;
        }

        // Rotation
        protected void UpdateRotation()
        {
            // Copies the source's world rotation whole; there are no per-axis flags for rotation.
            rectTransform.rotation = source.rotation;
        }

        // Anchor
        protected void UpdateAnchorMin()
        {
            Vector2 anchorMin = rectTransform.anchorMin;
            Vector2 sourceAnchorMin = source.anchorMin;

            // Each anchor axis is copied on its own, so a single flag keeps the other axis
            // unchanged.
            if ((properties & DrivenTransformProperties.AnchorMinX) != 0) anchorMin.x = sourceAnchorMin.x;
            if ((properties & DrivenTransformProperties.AnchorMinY) != 0) anchorMin.y = sourceAnchorMin.y;

            rectTransform.anchorMin = anchorMin;
        }

        protected void UpdateAnchorMax()
        {
            Vector2 anchorMax = rectTransform.anchorMax;
            Vector2 sourceAnchorMax = source.anchorMax;

            if ((properties & DrivenTransformProperties.AnchorMaxX) != 0) anchorMax.x = sourceAnchorMax.x;
            if ((properties & DrivenTransformProperties.AnchorMaxY) != 0) anchorMax.y = sourceAnchorMax.y;

            rectTransform.anchorMax = anchorMax;
        }
        
        // Size
        protected void UpdateSize()
        {
            Vector2 sizeDelta = rectTransform.sizeDelta;
            Vector2 sourceSizeDelta = source.sizeDelta;

            // With only SizeDeltaY set, an own size of (100,50) and a source of (30,80) give
            // (100,80).
            if ((properties & DrivenTransformProperties.SizeDeltaX) != 0) sizeDelta.x = sourceSizeDelta.x;
            if ((properties & DrivenTransformProperties.SizeDeltaY) != 0) sizeDelta.y = sourceSizeDelta.y;

            rectTransform.sizeDelta = sizeDelta;
        }

        // Pivot
        protected void UpdatePivot()
        {
            Vector2 pivot = rectTransform.pivot;
            Vector2 sourcePivot = source.pivot;            

            // Same per-axis rule as the other helpers: unflagged pivot axes keep this object's
            // value.
            if ((properties & DrivenTransformProperties.PivotX) != 0) pivot.x = sourcePivot.x;
            if ((properties & DrivenTransformProperties.PivotY) != 0) pivot.y = sourcePivot.y;

            rectTransform.pivot = pivot;
        }
    }
}

/*
 * Scales this transform so that its BoxCollider, or a unit cube when there is none, spans the
 * parent RectTransform's local size, with a fixed Z scale. Enabling, reparenting or a rect
 * dimension change registers the component with CanvasUpdateRegistry. The Layout phase of that
 * rebuild then runs UpdateLayout, which can also push this object and its parent apart along Z.
 */
using Promises;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
    public class uGUIScaleByRect : UIBehaviour, ICanvasElement
    {
        protected Transform cacheTransform;
        protected RectTransform rectTransform;
        protected BoxCollider box;

        public bool adjustZ;
        public int scaleZ = 1;

        /// <summary>
        /// Looks up the transform, parent rect and collider lazily on each call, then returns early
        /// without scaling when the parent is not a RectTransform.
        /// </summary>
        public void UpdateLayout()
        {
            if (!this.cacheTransform)
            {
                this.cacheTransform = this.transform;
            }

            // The parent RectTransform is cached and looked up again whenever the parent changes.
            if (!this.rectTransform || this.rectTransform != this.cacheTransform.parent)
            {
                this.rectTransform = this.cacheTransform.parent as RectTransform;
            }

            if (!this.box)
            {
                this.box = this.GetComponent<BoxCollider>();
            }

            if (this.rectTransform == null)
            {
                return;
            }

            var rectSize = uGUITools.GetLocalSize(this.rectTransform);
            var boxSize = this.box ? this.box.size : Vector3.one;

            // Centring the collider keeps it on this object's local origin, so the scale stretches
            // it evenly around that point.
            if (this.box)
                this.box.center = Vector3.zero;

            var localScale = this.cacheTransform.localScale;
            // Example: a 200×100 parent rect and a 2×1 box give a scale of 100×100, so the scaled
            // box covers the rect exactly.
            localScale.x = rectSize.x / boxSize.x;
            localScale.y = rectSize.y / boxSize.y;
            localScale.z = this.scaleZ;

            this.cacheTransform.localScale = localScale;

            if (this.adjustZ && rectTransform != null)
            {
                // Example: scaleZ 1 and a box depth of 0.5 give a depth of 0.5, which places this
                // object at z 0.25 and the parent rect at z -0.5.
                var depth = this.scaleZ * boxSize.z;
                Vector3 p;
                p = this.cacheTransform.localPosition;
                p.z = depth / 2;
                this.cacheTransform.localPosition = p;

                p = rectTransform.localPosition;
                p.z = -depth;
                rectTransform.localPosition = p;
            }

            // The parent rect is marked for rebuild only when adjustZ has moved it.
            LayoutRebuilder.MarkLayoutForRebuild(cacheTransform as RectTransform);
            if(this.adjustZ)
                LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }

        /// <summary>
        /// Only the Layout phase of the canvas update triggers a rescale.
        /// </summary>
        public void Rebuild(CanvasUpdate executing)
        {
            switch(executing)
            {
                case CanvasUpdate.Layout:
                    {
                        this.UpdateLayout();
                    }

                    break;
            }
        }

        public void LayoutComplete()
        {
        }

        public void GraphicUpdateComplete()
        {
        }

        protected void SetLayoutDirty()
        {
            // Inactive components are not queued; OnEnable queues them once they become active.
            if (this.IsActive() == false)
                return;

            if (CanvasUpdateRegistry.IsRebuildingLayout())
                return;

            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(this);
        }

        protected override void OnEnable()
        {
            this.SetLayoutDirty();
        }

        protected override void OnTransformParentChanged()
        {
            this.SetLayoutDirty();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            this.SetLayoutDirty();
        }

        Transform ICanvasElement.transform
        {
            get
            {
                return transform;
            }
        }

        /// <summary>
        /// Explicit bridge, so the registry's destroyed check uses UIBehaviour.IsDestroyed.
        /// </summary>
        bool ICanvasElement.IsDestroyed()
        {
            return this.IsDestroyed();
        }
    }
}

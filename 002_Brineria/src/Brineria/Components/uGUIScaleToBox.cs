/*
 * Hooks a ScaleToBox into uGUI's canvas update cycle. Enabling the component, or changing its
 * parent or rect dimensions, queues it with CanvasUpdateRegistry. In the post-layout pass it
 * reruns the inherited UpdateLayout and then marks the container's layout for rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using BRARIMEX.Utility;

namespace Brineria.Components
{
    public class uGUIScaleToBox : ScaleToBox, ICanvasElement
    {
        public void Rebuild(CanvasUpdate executing)
        {
            // Only the PostLayout phase does any work, so the scaling reads sizes the layout pass
            // has already settled; every other phase is ignored.
            switch (executing)
            {
                case CanvasUpdate.PostLayout:
                    {
                        this.UpdateLayout();
                    }

                    break;
            }
        }

        public virtual bool IsActive()
        {
            return this.enabled && this.isActiveAndEnabled && gameObject.activeInHierarchy;
        }

        public bool IsDestroyed()
        {
            // Unity's overloaded bool conversion makes a destroyed component test false, so this
            // returns true once the object has been destroyed.
            return !this;
        }

        public override void UpdateLayout()
        {
            base.UpdateLayout();
            LayoutRebuilder.MarkLayoutForRebuild(this.container as RectTransform);
        }

        protected void SetLayoutDirty()
        {
            if (this.IsActive() == false)
                return;

            // Skipped while layout is being rebuilt, so a dimension change raised inside that pass
            // does not queue this element again.
            if (CanvasUpdateRegistry.IsRebuildingLayout())
                return;

            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(this);
        }

        public void LayoutComplete()
        {
        }

        public void GraphicUpdateComplete()
        {
        }

        protected override void OnEnable()
        {
            this.SetLayoutDirty();
        }

        protected virtual void OnTransformParentChanged()
        {
            this.SetLayoutDirty();
        }

        protected virtual void OnRectTransformDimensionsChange()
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
    }
}

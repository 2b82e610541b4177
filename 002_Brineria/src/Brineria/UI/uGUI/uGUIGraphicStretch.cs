using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
    /// <summary>
    /// Sizes this RectTransform to the Image sprite's aspect ratio inside its parent rect,
    /// according to scaleMode. It also runs in edit mode, so the layout updates in the editor.
    /// </summary>
    [ExecuteInEditMode]
    public class uGUIGraphicStretch : UIBehaviour, ICanvasElement
    {
        protected Image cacheGraphic;
        protected RectTransform cacheRectTransform;

        [SerializeField]
        protected ScaleMode scaleMode;

        public ScaleMode ScaleMode
        {
            get { return scaleMode; }
            set
            {
                scaleMode = value;
            }
        }

        public RectTransform RectTransform
        {
            get
            {
                if (cacheRectTransform)
                    return cacheRectTransform;

                cacheRectTransform = GetComponent<RectTransform>();

                return cacheRectTransform;
            }
        }

        public Graphic Graphic
        {
            get
            {
                if (cacheGraphic)
                    return cacheGraphic;

                cacheGraphic = GetComponent<Image>();

                return cacheGraphic;
            }
        }
        #region Implements 'ICanvasElement' - A base unit component that can be rebuilt by the CanvasUpdateRegistry.
        /// <summary>
        /// Rebuild. Will be called always if the elements is active and enabled.
        /// </summary>
        public void Rebuild(CanvasUpdate executing)
        {
            switch (executing)
            {
                //Post layout update in the CanvasUpdate loop.
                case CanvasUpdate.PostLayout:
                    // Only the PostLayout pass is used, after layout has set the parent's size.
                    UpdateLayout();
                    break;
            }
        }
        #endregion

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Every change that can affect the parent rect queues a layout rebuild.
            this.SetLayoutDirty();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
        }

        /// <summary>
        /// Called when the state of the parent Canvas is changed.
        /// </summary>
        protected override void OnCanvasGroupChanged()
        {
            base.OnCanvasGroupChanged();

            this.SetLayoutDirty();
        }

        /// <summary>
        /// Called by the LayoutRebuilder when the Rect of this RectTransfom has changed.
        /// </summary>
        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            this.SetLayoutDirty();
        }

        /// <summary>
        /// Callback for when the parent of this transform has changed.
        /// </summary>
        protected override void OnTransformParentChanged()
        {
            base.OnTransformParentChanged();

            this.SetLayoutDirty();
        }

        protected void UpdateLayout()
        {
            // Both a RectTransform and an Image are required. Graphic only looks up Image, so
            // other graphic types are ignored.
            if (!RectTransform || !Graphic)
                return;

            var sprite = cacheGraphic.sprite;
            if (!sprite)
                return;

            //Get size of texture
            var textureRect = sprite.textureRect;

            // Only the width and height are used afterwards, so the result is the sprite rect
            // minus all four borders. For example, 100x60 with borders of 10 gives 80x40.
            var border = sprite.border;
            textureRect.xMin += border.x;
            textureRect.yMax -= border.y;

            textureRect.xMax -= border.z;
            textureRect.yMin += border.w;

            //Reset anchor
            cacheRectTransform.sizeDelta = Vector2.zero;
            // Zero size delta with anchors spanning 0 to 1 makes the rect equal the parent's rect,
            // which is then read as the space to fit into.
            cacheRectTransform.anchorMin = Vector2.zero;
            cacheRectTransform.anchorMax = Vector2.one;

            var pixelToFit = new Vector2(textureRect.width, textureRect.height);

            var rectSize = cacheRectTransform.GetSize();
            var scaleFactor = cacheRectTransform.lossyScale;
            rectSize.x /= scaleFactor.x;
            rectSize.y /= scaleFactor.y;

            var size = CalculateSize(rectSize, pixelToFit, ScaleMode);

            // Because the anchors span the parent, these calls store the difference from the
            // parent size in sizeDelta, so the final rect equals size.
            cacheRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
            cacheRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);
        }

        protected void SetLayoutDirty()
        {
            // Nothing is queued while inactive or during a layout rebuild pass.
            if (!IsActive())
                return;

            if (CanvasUpdateRegistry.IsRebuildingLayout())
                return;

            CanvasUpdateRegistry.RegisterCanvasElementForLayoutRebuild(this);
        }

        /// <summary>
        /// The Layout system has completed the layout state for this element.
        /// </summary>
        public void LayoutComplete() { }

        /// <summary>
        /// The graphic update has completed for this element.
        /// </summary>
        public void GraphicUpdateComplete() { }

        /// <summary>
        /// Calculate new size of an object inside a main one
        /// </summary>
        /// <param name="rect">Size of main object.</param>
        /// <param name="texture">Size of meant to be object.</param>
        public static Vector2 CalculateSize(Vector2 rect, Vector2 texture, ScaleMode scaleMode)
        {
            // For example, with rect 200x100 and texture 50x50, ScaleAndCrop uses max(4, 2) = 4 to
            // give 200x200, covering the rect. ScaleToFit uses min(4, 2) = 2 to give 100x100,
            // inside the rect. Any other mode returns the rect as is.
            switch (scaleMode)
            {
                //By default ignore any input
                default:
                    return rect;

                //Use more space
                case ScaleMode.ScaleAndCrop:
                    return texture * Mathf.Max(rect.x / texture.x, rect.y / texture.y);

                //Fit 
                case ScaleMode.ScaleToFit:
                    return texture * Mathf.Min(rect.x / texture.x, rect.y / texture.y);
            }
        }
    }
}

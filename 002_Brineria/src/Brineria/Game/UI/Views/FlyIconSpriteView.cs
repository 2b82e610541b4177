/*
 * A world-space fly icon built from sprites. It follows the state's 3D position, keeps a fixed
 * on-screen size and faces the camera. OnRender sets the icon sprite and shows the underlay and
 * overlay unless iconOnly is set. Each LateUpdate lazily finds the main camera and the parent
 * ICanvas, then updates position, size and direction in that order, since the size depends on the
 * position. It also runs in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using BRARIMEX;
using Brineria.Game.UI.Views;
using Brineria.Components;
using Brineria.ResourceSystem;
using Brineria.UI;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.Views
{
    #region CLASS DEFINITIONS
    [ExecuteInEditMode]
    public class FlyIconSpriteView : UStateView<FlyIconState, FlyIconSpriteView.Links>
    {
        #region INSPECTOR API
        public BoundingBox viewBounds;
        public Transform viewPivot;
        public Transform viewRotation;
        public Vector2 rectSize = new Vector2(100.0f, 100.0f);
        public Vector2 rectPivot = new Vector2(0.5f, 0.5f);
        #endregion

        protected ICanvas canvas;
        protected Vector3 position;
        protected Camera renderCamera;
        protected Transform cacheTransform;

        protected override void OnRender()
        {
            GameResources.NextSprite(@_.Icon, data.uri);

            // With iconOnly set, the underlay and overlay are hidden and only the icon sprite
            // stays visible.
            UnityTools.TrySetActive(@_.Underlay, !data.iconOnly);
            UnityTools.TrySetActive(@_.Overlay, !data.iconOnly);
        }

        protected void UpdatePosition()
        {
            // Without a 3D position, the last position is kept.
            if (data.position3D.TryGetValue(out position))
            {
                cacheTransform.position = position;
            }
        }

        protected void UpdateDirection()
        {
            if (viewRotation == null)
                return;

			if (renderCamera == null)
                return;

            Transform camera = renderCamera.transform;

            viewRotation.LookAt(camera.position, camera.rotation * Vector3.up);
            // LookAt turns the forward axis toward the camera, and the 180° yaw flips it so the
            // other side faces the camera.
            viewRotation.rotation *= Quaternion.Euler(0.0f, 180f, 0.0f);
        }

        /// <summary>
        /// Measures the bounding box at unit scale from an auxiliary camera that looks along the
        /// object's backward axis, then scales uniformly so the projection fits rectSize in canvas
        /// pixels. For example, rectSize 100x100 with scaleFactor 1.5 gives 150x150; a projected
        /// size of 300x600 gives min(0.5, 0.25) = 0.25.
        /// </summary>
        protected void UpdateSize()
        {
            if (canvas == null)
                return;

            if (viewBounds == null)
                return;

			if (renderCamera == null)
                return;

            //CACHE POSITION
            position = cacheTransform.position;

            //RESET TO WORLD SIZE
            cacheTransform.localScale = Vector3.one;

            if (viewPivot)
                viewPivot.localPosition = Vector3.zero;

            //AUX CAMERA
            UnityCameraMatrix cameraMatrix = renderCamera.GetAuxMatrix();

            float distance = cameraMatrix.GetProjectionDistance(position);

            cameraMatrix.LookAt(position, -cacheTransform.forward, distance);

            Projection viewProjection = cameraMatrix.GetProjection(viewBounds.Points);

            Vector2 viewSize = viewProjection.GetSize(Screen.width, Screen.height);

            Vector2 rectAbsSize = rectSize * canvas.scaleFactor;

            float scale = Mathf.Min((rectAbsSize.x / viewSize.x), (rectAbsSize.y / viewSize.y));

            cacheTransform.localScale = new Vector3(scale, scale, scale);

            // viewPivot is reset to zero before measuring and then set from the bounds' center and
            // size and rectPivot, with 0.5 on z.
            if (viewPivot)
                viewPivot.SetLocalPivot(viewBounds.center, viewBounds.size, new Vector3(rectPivot.x, rectPivot.y, 0.5f));
        }

        protected override void Awake()
        {
            cacheTransform = transform;
            // Starting from unit scale means the first UpdateSize measurement is not affected by
            // the prefab's stored scale.
            cacheTransform.localScale = Vector3.one;

            base.Awake();
        }

        protected void OnEnable()
        {
            cacheTransform = transform;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            // Until both the camera and the canvas are found, only the position is updated each
            // frame.
            if (renderCamera == null)
                renderCamera = Camera.main;

            if (canvas == null)
                canvas = gameObject.GetComponentInParent<ICanvas>();

            UpdatePosition();
            UpdateSize();
            UpdateDirection();
        }

        /// <summary>
        /// Each property looks up the SpriteRenderer on the child object with the given name.
        /// </summary>
        public class Links : UILinksStore
        {
            public SpriteRenderer Icon { get { return GetComponentByObject<SpriteRenderer>("icon"); } }
            public SpriteRenderer Underlay { get { return GetComponentByObject<SpriteRenderer>("underlay"); } }
            public SpriteRenderer Overlay { get { return GetComponentByObject<SpriteRenderer>("overlay"); } }
        }
    }
    #endregion
}

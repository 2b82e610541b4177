/*
 * A world-space hover group that follows a 3D position and keeps a fixed on-screen size while
 * facing the camera. SetData forwards the items to the child craft views. Each LateUpdate lazily
 * finds the main camera and the parent ICanvas, then moves, resizes and turns the object, in that
 * order. Because the size is computed from the position, the position must be updated first.
 * ExecuteInEditMode makes the same layout run in the editor.
 */
using UnityEngine;
using UnityEngine.UI;
using BRARIMEX;
using Brineria.Game.UI.Views;
using Brineria.Components;
using BRARIMEX.Utility;
using Brineria.UI.uGUI;

namespace Brineria.Game.UI.Views
{
    [ExecuteInEditMode]
    public class CraftHoverGroupView : UState<CraftHoverGroupState>
    {
        #region INSPECTOR API
        public BoundingBox viewBounds;
        public Transform viewPivot;
        public Transform viewRotation;
        public Vector2 rectSize = new Vector2(100.0f, 100.0f);
        public Vector2 rectPivot = new Vector2(0.5f, 0.5f);
        public uGUIEventListener eventListener;

        public CraftHoverDataGroup craftViews;
        #endregion

        protected ICanvas canvas;
        protected Vector3 position;
        protected Camera renderCamera;
        protected Transform cacheTransform;

        /// <summary>
        /// Nothing is drawn here; the visible content comes from craftViews via SetData.
        /// </summary>
        protected override void OnRender()
        {
        }

        public override void SetData(CraftHoverGroupState value)
        {
            base.SetData(value);

            craftViews.SetData(value.items);

        }

        protected void UpdatePosition()
        {
            // When no 3D position is set, the object keeps its current position.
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
            // LookAt aims the local forward axis at the camera, and the extra 180° yaw reverses it
            // so the opposite side faces the camera.
            viewRotation.rotation *= Quaternion.Euler(0.0f, 180f, 0.0f);
        }

        /// <summary>
        /// Scale is reset to 1 before measuring, so the bounds are projected at world size. An
        /// auxiliary camera matrix looks at the object along its backward axis from the projection
        /// distance and projects the bounding box to a pixel size. The scale is then the smaller
        /// ratio of the canvas-scaled rectSize to that size. For example, a 100x100 rect with
        /// scaleFactor 2 is 200x200 pixels; a projected size of 400x100 gives min(0.5, 2) = 0.5.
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

            // Places viewPivot from the bounds' center and size, using rectPivot for x and y and
            // 0.5 for z.
            if (viewPivot)
                viewPivot.SetLocalPivot(viewBounds.center, viewBounds.size, new Vector3(rectPivot.x, rectPivot.y, 0.5f));
        }

        protected override void Awake()
        {
            cacheTransform = transform;
            // The transform is cached in both Awake and OnEnable, so it is set before the first
            // LateUpdate, including in edit mode.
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

            // The camera and canvas are looked up again on each frame until they are found. Until
            // then, UpdateSize and UpdateDirection return early.
            if (renderCamera == null)
                renderCamera = Camera.main;

            if (canvas == null)
                canvas = gameObject.GetComponentInParent<ICanvas>();

            UpdatePosition();
            UpdateSize();
            UpdateDirection();
        }
    }
}

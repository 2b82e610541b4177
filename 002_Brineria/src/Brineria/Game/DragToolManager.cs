/*
 * Runs one drag gesture that moves a pooled item icon over the scene and hands every pointer ray
 * to an IToolListener. StartDrag takes an icon from ItemDropIconPool, starts loading its sprite,
 * subscribes OnUpdate to Runtime.Main.OnUpdate and places the icon once. On each update while a
 * mouse button or touch is held, the mouse position becomes a camera ray that SetRay uses to place
 * the icon and then passes to the listener. When the pointer is released or focus is lost,
 * StopDrag fades the icon out, unsubscribes and calls the listener's Complete. IsActive allows
 * only one drag at a time.
 */
using DG.Tweening;
using Brineria;
using Brineria.Motion;
using Promises;
using ResourceExtensions = Brineria.ResourceSystem.ResourceExtensions;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using Brineria.ResourceSystem;
using Brineria.Game.UI;

namespace Brineria.Game {
    public class DragToolManager : FocusObject {
        #region Manager

        /// <summary>
        /// Created on the first read of Mono and reused after that.
        /// </summary>
        protected static DragToolManager mono = null;
        public static DragToolManager Mono {
            get {
                return
                    mono ?? (mono = new DragToolManager());
            }
        }

        #endregion

        #region Properties

        protected static readonly IEasing DragEase = new BackEase { Amplitude = 0.5f, EaseMode = EasingMode.EaseOut };

        public bool IsActive {
            get;
            protected set;
        }
        /// <summary>
        /// Set to true by FieldToolManager.Complete when a field tool session ends.
        /// </summary>
        public bool wasActiveLastFrame = false;

        /// <summary>
        /// Set to false by FieldToolManager and FlowBase.LockCamera, and to true by
        /// FlowBase.UnlockCamera; it is not read in this class.
        /// </summary>
        public bool FreeCamera = false;

        #endregion

        private ItemDropIcon toolInstance;
        private Brineria.ResourceSystem.Reference iconRef;
        private IToolListener listener;
        private ICancelablePromise smoothDragTicket;

        public DragToolManager() {
            // The manager takes focus in the UI scope, and losing focus there ends the drag
            // through LostFocus.
            DefaultScope = FocusService.Mono.UI;
        }

        public void StartDrag(GameEntity view, IToolListener listener) {
            // A second StartDrag during a running drag is logged and ignored, so the first
            // listener stays in place.
            if (IsActive) {
                Debug.LogError("Can't drag second tool");
                return;
            }

            toolInstance = ItemDropIconPool.Mono.Get();
            // The icon starts invisible and fades in only once its texture arrives, so it is not
            // shown without a texture.
            toolInstance.Alpha = 0f;

            iconRef = Brineria.ResourceSystem.Reference.Create(
               (x) => {
                   if (x == null)
                       return;

                   if (toolInstance == null)
                       return;

                   var icon = toolInstance;
                   icon.icon.MainTexture = ResourceExtensions.AsTexture2D(x);
                   // SetTarget(icon) ties this fade to the icon, so DOTween.Kill in StopDrag can
                   // stop it if the drag ends mid-fade.
                   DOTween.To(val => {
                       icon.Alpha = val;
                   }, icon.Alpha, 1f, 0.4f).SetTarget(icon);
               }
            );

            // Only views whose object implements IHaveIcon request a sprite; for any other view
            // the icon stays at alpha 0 for the whole drag.
            var obj = view.AsObject() as Brineria.Game.IHaveIcon;
            if (obj != null)
                GameResources.NextSprite(iconRef, obj.GetIconPath());

            IsActive = true;
            this.listener = listener;
            // The listener must be set before UpdateDrag, because SetRay calls listener.Update
            // straight away.
            InitTool();

            UpdateDrag(true);
        }

        /// <summary>
        /// When true, OnUpdate treats the pointer as held and UpdateDrag does not read the mouse,
        /// so the icon moves only when SetRay is called directly.
        /// </summary>
        public bool fakeTouchEvent = false;

        public Vector3 lastMousePosition;

        protected override void LostFocus(FocusScope scope) {
            base.LostFocus(scope);
            StopDrag();
        }

        void OnUpdate() {
            if (wasActiveLastFrame && IsActive == false)
                wasActiveLastFrame = false;
            if (IsActive == false)
                return;

            // Any of the three mouse buttons or any touch keeps the drag alive; the first frame
            // with none of them held ends it.
            bool mouseTouchDown = fakeTouchEvent || Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2) || Input.touchCount > 0;
            if (mouseTouchDown)
                UpdateDrag();
            else
                StopDrag();
        }

        void UpdateDrag(bool initializePosition = false) {
            if (fakeTouchEvent)
                return;

            lastMousePosition = Input.mousePosition;

            var ray = CameraControl.Mono.camera.ScreenPointToRay(lastMousePosition);

            SetRay(ray, initializePosition);
        }

        public void SetRay(Ray ray, bool initializePosition = false) {
            toolInstance.TrySetActive(false);
            RaycastHit hit;
            TerrainPhysicsLayer hittedTerrainPhysicsLayer;

            // When nothing is hit, the icon keeps its last position but the listener still
            // receives the ray.
            if (CameraService.RaycastIngameObjectsAndTerrain(ray, out hit, out hittedTerrainPhysicsLayer, float.PositiveInfinity)) {

                // The camera ray's direction is normalized, so the icon sits 25 units in front of
                // the hit point toward the camera. For example, a hit 100 units out puts the icon
                // 75 units from the ray origin.
                var position = hit.point - ray.direction * 25;

                if (smoothDragTicket != null) smoothDragTicket.Cancel();

                toolInstance.transform.position = position;

            }


            toolInstance.TrySetActive(true);

            listener.Update(ray);
        }

        public void StopDrag() {
            if (IsActive == false)
                return;

            // IsActive is cleared before listener.Complete runs, so any nested StopDrag call made
            // from the listener returns at the guard above.
            IsActive = false;

            CameraControl.Mono.Touch.RevokeGesture((CameraGestureType)0xFF);

            // The icon and reference are copied to locals and the fields cleared first, so the 0.3
            // s fade-out and its cleanup act on this icon even if a new drag reassigns the fields
            // meanwhile. Kill stops a fade-in that is still running.
            var cachedItem = toolInstance;
            var cachedIconRef = iconRef;
            iconRef = null;
            toolInstance = null;
            DOTween.Kill(cachedItem);
            DOTween.To(
                val => {
                    cachedItem.Alpha = val;
                },
                cachedItem.Alpha, 0, 0.3f)
                .OnComplete(() => {
                    cachedItem.Release();
                    // The icon returns to the pool, and the reference is given null, only after
                    // the fade has finished.
                    cachedIconRef.SetActive(null);
                });
            FreeTool();
            listener.Complete();
            listener = null;
            smoothDragTicket = null;
        }

        #region Tools

        void InitTool() {
            // Removing the handler before adding it keeps exactly one subscription, even if
            // InitTool runs twice.
            Runtime.Main.OnUpdate -= OnUpdate;
            Runtime.Main.OnUpdate += OnUpdate;
        }

        void FreeTool() {
            Runtime.Main.OnUpdate -= OnUpdate;
            toolInstance = null;
        }

        #endregion

    }
}

/*
 * Draws a trail behind each active pointer while it is pressed or dragged. TrailService makes a
 * dedicated overlay camera and hooks the event system's potential-drag, begin-drag and drag events
 * to move that pointer's trail, and end-drag to stop it. BetterTouchTrail keeps one trail object
 * per pointer slot in a static array, cloned from a prefab loaded on first use. The slot comes
 * from the pointer id. Both classes keep all their state in statics, and Initialize must run
 * before any trail appears.
 */
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using Brineria.UI.uGUI;
using PigeonCoopToolkit.Effects.Trails;

namespace Brineria.Game
{
    public class TrailService
    {
        /// <summary>
        /// Set after the first successful Initialize, so that repeated calls never add the event
        /// hooks twice.
        /// </summary>
        protected static bool initialized;
        protected static Camera camera;

        /// <summary>
        /// Only the first call does any work, and the flag is set only after OnInitialize has
        /// finished.
        /// </summary>
        public static void Initialize()
        {
            if (initialized)
            {
                return;
            }
            OnInitialize();
            initialized = true;
        }

        private static void OnInitialize()
        {
            // An existing camera is reused, but the hooks are still subscribed.
            if (camera == null)
            {
                var trailCameraGameObject = new GameObject("#mouse-camera") { isStatic = true };
                Object.DontDestroyOnLoad(trailCameraGameObject);
                camera = trailCameraGameObject.AddComponent<Camera>();
                camera.nearClipPlane = 0.01f;
                // The short 0.01–1 clip range covers the depth that UpdateTrail places trails at.
                camera.farClipPlane = 1f;
                // Clearing only depth lets this camera draw over the scene, and depth 100 makes it
                // render after cameras with a lower depth.
                camera.clearFlags = CameraClearFlags.Depth;
                // Culls to the Mouse layer only, which InitializePrefab puts the trail prefab on.
                camera.cullingMask = 1 << GameLayers.Mouse.ID;
                camera.useOcclusionCulling = false;
                camera.depth = 100f;
            }
            // The AfterEvent hooks run once the event system has dispatched the event, so the
            // trail follows the pointer as drag events arrive.
            ExecuteEventsHooks.Subscribe(EventTriggerType.InitializePotentialDrag, ExecuteEventsHooks.HookType.AfterEvent, UpdateTrail);
            ExecuteEventsHooks.Subscribe(EventTriggerType.BeginDrag, ExecuteEventsHooks.HookType.AfterEvent, UpdateTrail);
            ExecuteEventsHooks.Subscribe(EventTriggerType.Drag, ExecuteEventsHooks.HookType.AfterEvent, UpdateTrail);
            ExecuteEventsHooks.Subscribe(EventTriggerType.EndDrag, ExecuteEventsHooks.HookType.AfterEvent, DeactivateTrail);
        }

        private static void UpdateTrail(IEventSystemHandler source, BaseEventData eventData)
        {
            var pointerEventData = eventData as PointerEventData;
            if (pointerEventData == null)
            {
                return;
            }
            int index = GetPointerIndex(pointerEventData);
            if (index < 0)
            {
                return;
            }
            var position = pointerEventData.position;
            // The point is projected 0.1 beyond the near plane, giving 0.11, which falls inside
            // the far clip of 1.
            var worldPos = camera.ScreenToWorldPoint(new Vector3(position.x, position.y, camera.nearClipPlane + 0.1f));
            BetterTouchTrail.Emit(index, worldPos);
        }

        private static void DeactivateTrail(IEventSystemHandler source, BaseEventData eventData)
        {
            var pointerEventData = eventData as PointerEventData;
            if (pointerEventData == null)
            {
                return;
            }
            int index = GetPointerIndex(pointerEventData);
            if (index < 0)
            {
                return;
            }
            BetterTouchTrail.Off(index);
        }

        /// <summary>
        /// Unity gives mouse buttons negative ids, so the mouse and touch id 0 share slot 0. A
        /// touch with id 3 uses slot 3, so the result is never negative.
        /// </summary>
        private static int GetPointerIndex(PointerEventData eventData)
        {
            if (eventData.pointerId <= 0)
            {
                return 0;
            }
            return eventData.pointerId;
        }
    }

    public class BetterTouchTrail : RemoteComponent
    {
        /// <summary>
        /// Indexed by pointer slot; it only grows, so trail objects are reused across drags.
        /// </summary>
        public static BRARIMEX.Collections.DynamicArray<BetterTouchTrail> trails;
        protected static Transform rootTransform;
        protected static GameObject prefab;
        protected static bool initializedPrefab;
        [SerializeField] protected TrailRenderer_Base[] renderers;

        static BetterTouchTrail()
        {
            // Registers a delegate with BRARIMEX.Factory that creates new BetterTouchTrail
            // instances.
            BRARIMEX.Factory.Initialize<BetterTouchTrail>(
                () =>
                    new BetterTouchTrail());
        }

        public static void Emit(int index, Vector3 position)
        {
            // The prefab load is tried once only; if it fails, the flag stays set and every later
            // Emit returns at the null check.
            if (!initializedPrefab)
            {
                InitializePrefab();
                initializedPrefab = true;
            }
            if (prefab == null)
            {
                return;
            }
            if (trails == null)
            {
                // Capacity index+1 lets the loop below use AddUnsafe without a bounds check.
                trails = new BRARIMEX.Collections.DynamicArray<BetterTouchTrail>(index+1);
            }
            else
            {
                trails.EnsureCapacity(index+1);
            }
            // Fills every missing slot up to the index. Emitting at index 2 into an empty array
            // clones three trails, for slots 0, 1 and 2.
            while (trails.size <= index)
            {
                var trailGameObject = prefab.CloneTo(rootTransform);
                var trail = trailGameObject.RequireRemoteComponent<BetterTouchTrail>();
                trails.AddUnsafe(trail);
            }
            trails.array[index].Emit(position);
        }

        /// <summary>
        /// Slots that never emitted are ignored.
        /// </summary>
        public static void Off(int index)
        {
            if (trails == null)
            {
                return;
            }
            if (index >= trails.size)
            {
                return;
            }
            trails[index].ActivateEmit(false);
        }

        private static void InitializePrefab()
        {
            if (prefab == null)
            {
                // Loads from a Resources folder.
                prefab = Resources.Load<GameObject>("touch_trail");
            }
            if (prefab != null)
            {
                // Puts the prefab on the Mouse layer so that only the trail camera draws it.
                prefab.SetLayer(GameLayers.Mouse, true);
            }
            // Clones are parented under this root, and DontDestroyOnLoad keeps it across scene
            // loads.
            var rootGameObject = new GameObject("#touch-trail");
            Object.DontDestroyOnLoad(rootGameObject);
            rootTransform = rootGameObject.transform;
        }

        protected override void OnAwake()
        {
            base.OnAwake();
            // Passing true also collects renderers on inactive children.
            renderers = gameObject.GetComponentsInChildren<TrailRenderer_Base>(true);
        }

        public void Emit(Vector3 position)
        {
            // Emission is switched on before the move, so the trail records the path to the new
            // position.
            ActivateEmit(true);
            Transform.position = position;
        }

        public void ActivateEmit(bool activate)
        {
            for (int i = 0, count = renderers.Length; i < count; i++)
            {
                var renderer = renderers[i];
                // Destroyed renderers compare equal to null in Unity and are skipped.
                if (renderer != null)
                {
                    renderer.Emit = activate;
                }
            }
        }
    }
}

/*
 * Turns pointer events from uGUI event listeners into camera gestures, focus blurring, click
 * effects and double-tap handling. ProcessEvent is the entry point and dispatches on the event
 * type. Drags go to OnDragEvent, which asks CanMoveCamera whether and how the camera may move.
 * Clicks go to OnClickEvent. Two static objects are shared by all listeners: the DoubleTapHandler
 * and the reused UIFocusReason. The double-tap flag that a click reads is set only by an earlier
 * PointerDown, so the event system must deliver down before click.
 */
using Brineria.UI.uGUI;
using UnityEngine;
using BRARIMEX.Utility;
using UnityEngine.EventSystems;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using System;
using Brineria.UI;
using Brineria.MVCS;
using Brineria.Game.Automation;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Commands;
using Promises;


namespace Brineria.Game.UI
{
    public class UIGenericEvents
    {
        /// <summary>
        /// Created lazily by GetFocusReason and then reused for every call, so each caller gets the
        /// same instance with its fields overwritten; it is only valid inside the using block that
        /// requested it.
        /// </summary>
        protected static UIFocusReason focusReason;

        /// <summary>
        /// A cached delegate for ProcessEvent, so subscribers can attach and detach the same
        /// delegate instance.
        /// </summary>
        public static readonly Action<uGUIEventListener> Process = ProcessEvent;

        /// <summary>
        /// Updated on PointerDown in ProcessEvent, then read and cleared in OnClickEvent.
        /// </summary>
        protected static DoubleTapHandler doubleTap = new DoubleTapHandler();

        public static void ProcessEvent(uGUIEventListener source)
        {
            if (source == null)
                return;

            switch (source.EventType)
            {
                case EventTriggerType.PointerDown:
                    // While the main automation is active, down events are not counted, so the
                    // double-tap flag keeps whatever value it already had.
                    if (!PlayerAutomation.MainAutomationIsActive())
                        doubleTap.OnDownEvent(source);
                    break;

                case EventTriggerType.PointerClick:
                    OnClickEvent(source);
                    break;

                case EventTriggerType.Drag:
                    OnDragEvent(source);
                    break;

                case EventTriggerType.PointerUp:
                case EventTriggerType.EndDrag:
                    {
                        var cameraControl = CameraControl.Mono;

                        if (cameraControl == null)
                            break;

                        // A release revokes the gesture that matches the button: left or middle
                        // ends a move, and right ends a rotate. When the pointer matches no mouse
                        // button, as with touch, all gestures are revoked, but only once no
                        // pointers remain on the listener.
                        if (uGUITools.IsLeftMouse(source.PointerData) || uGUITools.IsMiddleMouse(source.PointerData))
                            cameraControl.Touch.RevokeGesture(CameraGestureType.Move);

                        else if (uGUITools.IsRightMouse(source.PointerData))
                            cameraControl.Touch.RevokeGesture(CameraGestureType.Rotate);

                        else if (source.PointerCount <= 0)
                            cameraControl.Touch.RevokeGesture(CameraGestureType.All);
                    }
                    break;

                case EventTriggerType.PointerExit:
                    CameraControl cameraControl1 = CameraControl.Mono;
                    if (cameraControl1 == null)
                        break;

                    // Leaving the listener ends every gesture only when no pointer is still down
                    // on it, so an exit during a multi-touch keeps the gesture alive.
                    if (source.PointerCount <= 0)
                        cameraControl1.Touch.RevokeGesture(CameraGestureType.All);
                    break;
            }
        }

        public static void OnScrollEvent(PointerEventData pointer)
        {
            CameraControl cameraControl = CameraControl.Mono;
            if (cameraControl == null)
                return;

            // Scroll is mapped to a pinch by scaling the vertical delta by 20; for example, a
            // scroll delta of 1.0 pinches by 20.
            cameraControl.Touch.Pinch(pointer.scrollDelta.y * 20.0f);
        }

        /// <summary>
        /// Handles left clicks only. A click can deselect the focused building, show the territory
        /// expansion prompt, play a surface effect, recentre the camera on a dragged NPC, and hide
        /// tutorial hints.
        /// </summary>
        protected static void OnClickEvent(uGUIEventListener source)
        {
            if (!uGUITools.IsLeftMouse(source.PointerData))
                return;

            Player player = GameService.ActivePlayer;
            if (player == null)
                return;

            INewSceneBuildingEditor buildingEditor = Services.Get<INewSceneBuildingEditor>();
            bool isPrimaryTutorial = player.Tutorial.IsPrimaryTutorial();

            // Deselection is allowed only when a building editor exists, it is not in edit mode,
            // and the primary tutorial is not running.
            bool buildingDeselection = buildingEditor != null && !buildingEditor.InEditMode && !isPrimaryTutorial;

            // Outside the primary tutorial, the second tap of a double tap is swallowed: the flag
            // is cleared and no effect, hint hiding or territory check runs. The blur below still
            // follows the unchanged buildingDeselection.
            if (!isPrimaryTutorial && doubleTap.IsDoubleTapped)
            {
                doubleTap.Reset();
            }
            else
            {
                // A click on a locked territory opens the expansion prompt and cancels deselection
                // for this click.
                buildingDeselection &= !CheckLockedTerritory(source);
                SufraceClickEffect(source);
                CorrectDraggedNpc(source);
                if (!isPrimaryTutorial)
                {
                    QuestService.HideQuestHint();

                    uGUITutorialFinger finger = uGUIRegistry.Get<uGUITutorialFinger>();
                    if (finger != null && finger.IsActive)
                        finger.Close();
                }
            }

            // The reason is disposed even when no blur happens, because the using block always
            // runs.
            using (UIFocusReason reason = GetFocusReason(source, UIFocusEventType.PointerClick))
            {
                if (buildingDeselection)
                    FocusService.Mono.UI.Blur(reason);
            }
        }

        /// <summary>
        /// Returns true and emits ShowExpandTerritoryEvent when UIBuildingControl reports that the
        /// click landed on a locked territory.
        /// </summary>
        private static bool CheckLockedTerritory(uGUIEventListener source)
        {
            MapTerritory territory;
            if (UIBuildingControl.IsLockedTerritorry(source, out territory))
            {
                Context.Game.Emit(new ShowExpandTerritoryEvent() { territory = territory.TerritoryEntity });
                return true;
            }
            return false;
        }

        /// <summary>
        /// Casts a ray from the pointer into the scene and chooses an effect and surface name. A
        /// non-null terrain physics layer means water. A hit object outside the Terrain layer
        /// counts as vegetation ("grass"). Otherwise the terrain type at the hit point decides:
        /// sand uses the coast effect, grass uses vegetation, and anything else uses the plain
        /// terrain effect.
        /// </summary>
        private static void SufraceClickEffect(uGUIEventListener source)
        {
            CameraControl cameraControl = CameraControl.Mono;

            if (cameraControl == null)
                return;

            RaycastHit raycast;
            TerrainPhysicsLayer layer;

            if (!CameraService.RayCastAllAndTerrain(cameraControl.camera.ScreenPointToRay(source.PointerData.position), out raycast, out layer, Mathf.Infinity))
                return;

            string effectKey;
            string surfaceKey;
            Vector3 point = raycast.point;

            if (layer != null)
            {
                effectKey = EffectEventType.WaterClick;
                surfaceKey = "water";
            }
            else if (raycast.transform.gameObject.layer != (int)GameLayers.Terrain)
            {
                effectKey = EffectEventType.VegetationClick;
                surfaceKey = "grass";
            }
            else
            {
                TerrainType type = TerrainManager.GetTerrainType(point);

                switch (type)
                {
                    case TerrainType.Sand:
                        effectKey = EffectEventType.WaterCoastClick;
                        surfaceKey = "sand";
                        break;

                    case TerrainType.Grass:
                        effectKey = EffectEventType.VegetationClick;
                        surfaceKey = "grass";
                        break;

                    default:
                        effectKey = EffectEventType.TerrainClick;
                        surfaceKey = "terrain";
                        break;
                }
            }

            // Emits the surface click event, then starts the effect routine at the hit point with
            // 5.0f as its third argument; the resulting promise is not awaited.
            if (effectKey != null)
            {
                SurfaceEvent.CLICK.Emit(new SurfaceEvent()
                {
                    surfaceType = surfaceKey,
                });

                UIBuildingControl.EffectRoutine(effectKey, point, 5.0f).AsPromise();
            }
        }

        /// <summary>
        /// When an NPC is being dragged, a click moves the camera view to the clicked ground or
        /// object point, with a maximum time of 0.1. It uses the shared lazy anonymous point view.
        /// </summary>
        private static void CorrectDraggedNpc(uGUIEventListener source)
        {
            if (NpcDragManager.DraggedNpc == null)
                return;

            CameraControl cameraControl = CameraControl.Mono;

            if (cameraControl == null)
                return;

            RaycastHit raycast;
            TerrainPhysicsLayer layer;

            if (!CameraService.RaycastIngameObjectsAndTerrain(cameraControl.camera.ScreenPointToRay(source.PointerData.position), out raycast, out layer, Mathf.Infinity))
                return;

            CameraPointView.Anonymous point = CameraPointView.Anonymous.Lazy;

            point.point.UseConstant(raycast.point, false);
            point.SetMaxTime(0.1f);

            cameraControl.ViewTo(point, true, false);
        }

        /// <summary>
        /// CanMoveCamera returns -1 for no movement, 0 for a normal drag, and 1 for a drag that
        /// runs with GlobalBlocker.Invalidate raised for the duration of the Touch.Drag call. A
        /// left-button drag that is allowed to move the camera also blurs UI focus first.
        /// </summary>
        protected static void OnDragEvent(uGUIEventListener source)
        {
            int canMove = CanMoveCamera(source);
            if (canMove < 0)
                return;

            if (uGUITools.IsLeftMouse(source.PointerData))
            {
                using (UIFocusReason reason = GetFocusReason(source, UIFocusEventType.PointerDrag))
                {
                    FocusService.Mono.UI.Blur(reason);
                }
            }

            CameraControl cameraControl = CameraControl.Mono;
            if (cameraControl == null)
                return;

            if (canMove > 0)
                CameraControl.GlobalBlocker.Invalidate++;

            cameraControl.Touch.Drag(source.PointerID, source.PointerDelta);

            if (canMove > 0)
                CameraControl.GlobalBlocker.Invalidate--;
        }

        /// <summary>
        /// Returns -1, 0 or 1 for OnDragEvent. Any building being dragged by the editor blocks
        /// camera movement. In road edit mode a single left pointer returns -1, so that drag stays
        /// with road editing; three or more pointers with left, or one middle pointer, return 1.
        /// Outside road mode: left with 1 pointer gives 0, right with 1 pointer gives 1, left with
        /// 3 or more gives 1, middle with 1 gives 1, and anything else, such as left with 2, gives
        /// -1.
        /// </summary>
        protected static int CanMoveCamera(uGUIEventListener source)
        {
            INewSceneBuildingEditor buildingEditor = Services.Get<INewSceneBuildingEditor>();
            if (buildingEditor != null && buildingEditor.BuildingMover != null && buildingEditor.BuildingMover.Dragging)
                return -1;

            PointerEventData data = source.PointerData;
            // The count covers all pointers known to the current EventSystem, not just those on
            // this listener.
            int pointersCount = EventSystemTools.GetPointersCount(EventSystem.current);

            uGUIHUDWindow hud = WindowService.HUDWindow as uGUIHUDWindow;

            if (hud != null && hud.EditMode == HUDWindow.EditMode.Road)
            {
                if (data.IsLeftMouse() && pointersCount >= 3)
                    return 1;

                if (data.IsMiddleMouse() && pointersCount == 1)
                    return 1;

                return -1;
            }

            if (data.IsLeftMouse() && pointersCount == 1)
                return 0;

            if (data.IsRightMouse() && pointersCount == 1)
                return 1;


            if (data.IsLeftMouse() && pointersCount >= 3)
                return 1;

            if (data.IsMiddleMouse() && pointersCount == 1)
                return 1;

            return -1;
        }

        /// <summary>
        /// Fills the shared reason with the listener's event data and the given event type,
        /// creating it on first use.
        /// </summary>
        protected static UIFocusReason GetFocusReason(uGUIEventListener source, UIFocusEventType eventType)
        {
            if (focusReason == null)
            {
                focusReason = new UIFocusReason();
            }

            focusReason.EventData = source.EventData;
            focusReason.FocusEventID = eventType;

            return focusReason;
        }
    }

    /// <summary>
    /// Detects a double tap from the times of successive pointer-down events.
    /// </summary>
    public class DoubleTapHandler
    {
        /// <summary>
        /// The maximum gap between two downs that still counts as a double tap, in milliseconds,
        /// compared against GameTime.UnixTime milliseconds.
        /// </summary>
        protected const int DOUBLE_TAP_LATENCY = 250;

        protected double lastTap = 0;

        public void OnDownEvent(uGUIEventListener source)
        {
            double time = GameTime.UnixTime().TotalMilliseconds;

            // The flag turns on only when the previous down was not already part of a double tap,
            // so rapid taps alternate. For example, downs at 1000, 1200 and 1350 ms give false,
            // true, false. lastTap advances on every down.
            IsDoubleTapped = !IsDoubleTapped && (time - lastTap) < DOUBLE_TAP_LATENCY;

            lastTap = time;
        }

        /// <summary>
        /// Called by OnClickEvent after a double tap has been consumed, so the next click is
        /// treated as a single tap.
        /// </summary>
        public void Reset()
        {
            IsDoubleTapped = false;
        }

        public bool IsDoubleTapped
        {
            get;
            protected set;
        }
    }
}

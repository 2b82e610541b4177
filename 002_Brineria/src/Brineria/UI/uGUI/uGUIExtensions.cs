/*
 * Extension helpers for uGUI objects. They cover null-tolerant activation checks, converting world
 * positions into canvas pixel space, finding the camera for a canvas, computing the offset that
 * keeps an element inside a screen view, and closing an element with a one-shot completion
 * callback. Each helper tolerates a missing instance and returns the input, zero, false or null.
 * The public WorldToCanvasPosition reads the canvas and render mode from the instance and hands
 * them to a private overload, which does the projection.
 */
using System;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.UI.uGUI
{
    public static class uGUIExtensions
    {
        /// <summary>
        /// Default method is disabled because object can be destroyed.
        /// </summary>
        public static void SetActive(this uGUIObject instance, bool value)
        {
            // Unity's object truth test treats a destroyed instance like null. The GetActive
            // comparison skips the call when the state already matches.
            if (!instance)
                return;

            var active = instance.GetActive();
            if (active == value)
                return;

            instance.gameObject.SetActive(value);
        }

        /// <summary>
        /// Set active self without check, from previous value.
        /// </summary>
        public static void SetActiveSelf(this uGUIObject instance, bool value)
        {
            if (!instance)
                return;

            // Unlike SetActive, this calls gameObject.SetActive even when the state would not
            // change.
            instance.gameObject.SetActive(value);
        }

        /// <summary>
        /// Get active, from previous value.
        /// </summary>
        public static bool GetActive(this uGUIObject instance)
        {
            if (!instance)
                return false;
            return UnityTools.GetActive(instance.gameObject);
        }

        /// <summary>
        /// Get all Events for a component.
        /// </summary>
        public static uGUIEventListener GetEvents(this UIBehaviour component)
        {
            return uGUIEventListener.Get(component);
        }

        /// <param name="saveZ">Save Z coordinate of this element.</param>
        public static Vector3 WorldToCanvasPosition(this uGUIObject instance, Vector3 position, bool saveZ = false)
        {
            // Without an instance or a canvas, the position comes back unchanged.
            if (instance == null)
                return position;

            var canvas = instance.Canvas;
            if (canvas != null)
                return instance.WorldToCanvasPosition(canvas, position, canvas.renderMode, saveZ);
            else
                return position;
        }

        private static Vector3 WorldToCanvasPosition(this uGUIObject instance, Canvas canvas, Vector3 position, RenderMode renderMode, bool saveZ)
        {
            if (instance == null)
                return position;

            switch (renderMode)
            {
                case RenderMode.ScreenSpaceCamera:
                case RenderMode.ScreenSpaceOverlay:
                    {
                        if (canvas == null)
                        {
                            Debug.LogError("Object doesn't have Canvas! " + instance.GetHierarchy(), instance);
                            return position;
                        }

                        // Prefers the canvas camera and falls back to the main camera. With
                        // neither, the result is Vector3.zero rather than the input position.
                        var camera = canvas.worldCamera ?? Camera.main;
                        
                        if (camera == null)
                            return Vector3.zero;

                        position = camera.WorldToScreenPoint(position);

                        // Scales screen pixels to the canvas pixel rect. Example: a 960x540 canvas
                        // rect on a 1920x1080 screen turns screen point (800, 400) into (400,
                        // 200).
                        var delta = canvas.pixelRect.size;
                        delta.x /= Screen.width;
                        delta.y /= Screen.height;

                        position.x *= delta.x;
                        position.y *= delta.y;

                        // Unless saveZ is set, the projected depth is replaced by the element's
                        // own z, so the element keeps its depth in the canvas.
                        if (!saveZ)
                            position.z = instance.Position.z;
                        return position;
                    }

                // World-space input is returned as it is, with no projection.
                case RenderMode.WorldSpace:
                    {
                        return position;
                    }

                default:
                    {
                        // Logs the exception instead of throwing it, then returns the input.
                        Debug.LogException(new ArgumentOutOfRangeException("renderMode", renderMode, string.Empty));
                        return position;
                    }
            }
        }

        public static Camera GetCamera(this Canvas canvas)
        {
            Camera camera;
            if (canvas)
                camera = canvas.worldCamera ?? Camera.main;
            else
                camera = Camera.main;

            return camera;
        }

        /// <summary>
        /// Defaults to ScreenView.Default and the instance's own RectTransform. Only overlay
        /// canvases are handled; any other render mode logs an error and returns zero.
        /// </summary>
        public static Vector3 EncloseDeltaPosition(this uGUIObject instance, ScreenView view = null, RectTransform rectTransform = null)
        {
            if (instance == null)
                return Vector3.zero;

            if (view == null)
                view = ScreenView.Default;

            if (rectTransform == null)
                rectTransform = instance.RectTransform;

            Rect rect;
            switch (instance.Canvas.renderMode)
            {
                case RenderMode.ScreenSpaceOverlay:
                    // Measures the rect in screen space and asks the view for the delta that
                    // encloses it.
                    rect = uGUITools.GetScreenRect(instance.Canvas, rectTransform, true);
                    return view.EncloseRectDelta(rect);

                default:
                    Debug.LogError("Render mode not supported: " + instance.Canvas.renderMode);
                    return Vector3.zero;
            }
        }

        /// <summary>
        /// The callback is registered on EVENT_CLOSE before UIExtensions.Close runs, and the
        /// instance is returned for chaining. A null instance returns null without registering
        /// anything.
        /// </summary>
        public static uGUIElement Close(this uGUIElement instance, bool animate, Action<uGUIObject> onComplete)
        {
            if (instance == null)
                return null;

            //Add a one-time callback
            instance.Events.AddEvent(uGUIObject.EVENT_CLOSE, onComplete, new BRARIMEX.EventList.Extra
            {
                executeCount = 1
            });

            UIExtensions.Close(instance, animate);
            return instance;
        }
    }
}

/*
 * Positions UI windows and enforces one visible window per window type. Move3D projects a world
 * point to the screen and hands the result to Move2D. IsExclusive queries the window registry, and
 * WhenExclusive and OpenExclusive build on that check. WithinScreen shifts a window back inside
 * the default screen view.
 */
using System;
using Brineria.UI;
using BRARIMEX.Unity.Engine;
using UnityEngine;

namespace Brineria.Game
{
    public static class WindowExtensions
    {
        public static IUIWindow Move2D(this IUIWindow window, Vector2 position)
        {
            var transform = window as ITransform;
            if(window == null || transform == null)
                return window;

            // Only x and y are replaced, so the window's z position is kept.
            var first = transform.Position;
            first.x = position.x;
            first.y = position.y;
            transform.Position = first;
            return window;
        }

        public static IUIWindow Move3D(this IUIWindow window, Vector3 position)
        {
            // Uses Camera.main for the world-to-screen projection.
            var toMove2D = RectTransformUtility.WorldToScreenPoint(Camera.main, position);
            return Move2D(window, toMove2D);
        }

        public static bool IsExclusive(this IUIWindow window)
        {
            // Unlike the other helpers, this one throws on a null window.
            if(window == null)
                throw new ArgumentNullException("window");

            var windowType = window.WindowType;
            // Exclusive means no other visible window of the same type is registered; the window
            // itself may be hidden.
            return !WindowRegistry.Mono.Exists(x => x != window && x.WindowType == windowType && x.Visible);
        }

        public static bool OpenExclusive(this IUIWindow window, bool force = false)
        {
            if(window == null)
                return false;

            var windowType = window.WindowType;
            if(WindowRegistry.Mono.AnyVisible(windowType, true))
            {
                // Without force, a visible window of the same type blocks the open, and false is
                // returned.
                if(force == false)
                    return false;

                // Every window of the type is hidden, possibly including this one, before it is
                // shown below.
                foreach(var oldWindow in UIWindow.GetWindows(x => x.WindowType == windowType))
                    oldWindow.Visible = false;
            }

            window.Visible = true;
            return true;
        }

        public static void WhenExclusive<T>(this T window, Action<T> action)
            where T: IUIWindow
        {
            if(window != null && window.IsExclusive())
                action(window);
        }

        public static IUIWindow WithinScreen(this IUIWindow window)
        {
            if(window == null)
                return null;

            var transform = window as ITransform;
            var rectTransform = window as IRectTransform;
            if(transform != null && rectTransform != null)
            {
                // The delta from EncloseRectDelta for the window's rect is added to its position,
                // moving the window to keep it inside the default view.
                Vector3 delta = ScreenView.Default.EncloseRectDelta(rectTransform.Rect);
                transform.Position = transform.Position + delta;
            }
            return window;
        }
    }
}

/*
 * Sets up global UI event handling once. It installs a raycast ordering comparer and hooks that
 * run after pointer clicks and scrolls. It sends the back raycaster's trace events to the generic
 * event processor and requires hooks for pointer enter, click, down, up and drag. A static flag,
 * set at the end, turns any later call into a no-op.
 */
#region Using Directives

using System;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using ExecuteEvents = UnityEngine.EventSystems.ExecuteEvents;

#endregion

namespace Brineria.Game.UI.uGUI
{
    public class uGUIHooks
    {
        #region Fields

        /// <summary>
        /// Stays false until Intialize has finished its first run.
        /// </summary>
        private static bool _intialized;

        #endregion

        public static void Intialize()
        {
            if (_intialized)
            {
                return;
            }

            EventSystemTools.RaycastComparer = RaycastComparerLegacy;

            ExecuteEventsHooks.Subscribe(EventTriggerType.PointerClick, ExecuteEventsHooks.HookType.AfterEvent,
                OnAfterPointerClick);

            ExecuteEventsHooks.Subscribe(EventTriggerType.Scroll, ExecuteEventsHooks.HookType.AfterEvent,
                OnAfterScroll);

            uGUIBackRaycaster.EventListener.Trace += UIGenericEvents.ProcessEvent;

            ExecuteEventsHooks.RequireHook(EventTriggerType.PointerEnter);
            ExecuteEventsHooks.RequireHook(EventTriggerType.PointerClick);
            ExecuteEventsHooks.RequireHook(EventTriggerType.PointerDown);
            ExecuteEventsHooks.RequireHook(EventTriggerType.PointerUp);
            ExecuteEventsHooks.RequireHook(EventTriggerType.Drag);

            _intialized = true;
        }

        private static void OnAfterPointerClick(IEventSystemHandler handler, BaseEventData eventData)
        {
            // Clicks a handler has already marked used play no pointer trail effect.
            if (eventData.used)
                return;

            var effect = uGUIPointerTrail.Get();
            if (effect)
            {
                effect.Play(eventData as PointerEventData);
            }
        }

        private static void OnAfterScroll(IEventSystemHandler handler, BaseEventData eventData)
        {
            UIGenericEvents.OnScrollEvent(eventData as PointerEventData);
        }


        /// <summary>
        /// Sorts hits so that negative results come first. A hit from a camera with higher depth
        /// comes first: with depths 0 and 1, the depth-1 hit comes first. Ties then go to higher
        /// sortOrderPriority, lower renderOrderPriority, greater graphic depth, shorter distance
        /// and finally lower index.
        /// </summary>
        private static int RaycastComparerLegacy(RaycastResult x, RaycastResult y)
        {
            if (x.module.eventCamera != null && y.module.eventCamera != null &&
                x.module.eventCamera.depth != y.module.eventCamera.depth)
            {
                if (x.module.eventCamera.depth < y.module.eventCamera.depth)
                    return 1;

                if (x.module.eventCamera.depth == y.module.eventCamera.depth)
                    return 0;

                return -1;
            }

            // Negating the comparison puts the higher sort-order priority first.
            if (x.module.sortOrderPriority != y.module.sortOrderPriority)
                return -x.module.sortOrderPriority.CompareTo(y.module.sortOrderPriority);

            if (x.module.renderOrderPriority != y.module.renderOrderPriority)
                return x.module.renderOrderPriority.CompareTo(y.module.renderOrderPriority);


            if (x.depth != y.depth)
                return y.depth.CompareTo(x.depth);

            if (x.distance != y.distance)
                return x.distance.CompareTo(y.distance);

            return x.index.CompareTo(y.index);
        }
    }
}

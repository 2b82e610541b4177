using System;

using UnityEngine;
using UnityEngine.EventSystems;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using BRARIMEX.UI;

namespace Brineria.UI.uGUI
{
    using static uGUITools;
    using static UnityTools;
    using static ExecuteEventsTools;
    using static EventSystemExtensions;
    using static ListPool<int>;
    using static ObjectPoolCollections;
    using static StringBuilderPool;

    /// <summary>
    /// Handles all ui events from the uGUI EventSystem and can forward those events to other components.
    /// </summary>
    [DisallowMultipleComponent]
    public partial class uGUIEventListener : EventTrigger
    {
        /// <summary>
        /// Per-pointer record kept in the pointers dictionary, keyed by pointer id. eventID is the
        /// latest event seen for the pointer.
        /// </summary>
        public struct PointerState
        {
            public PointerEventData data;
            public EventTriggerType eventID;
            public bool isDown;

            public PointerState(PointerEventData data, EventTriggerType eventID) : this()
            {
                this.isDown = false;
                this.data = data;
                this.eventID = eventID;
            }
        }

        /// <summary>
        /// Invokes all event actions [Execute()].
        /// </summary>
        public static readonly int ANY_EVENT = -1;

        /// <summary>
        /// PointerClick as an int, so it can be passed to the int overloads of AddEvent and
        /// Execute.
        /// </summary>
        public static readonly int CLICK_EVENT = (int)EventTriggerType.PointerClick;

        /// <summary>
        /// The squared drag delta that must be travelled to start a drag. If less than 0, the value is cleared.
        /// </summary>
        public static float MinDragSqrMagnitude
        {
            // An unset threshold reads as -1, so any drag distance, even zero, counts as a drag.
            get => _minDragSqrMagnitude ?? -1;
            // A negative value clears the override instead of storing it, so the getter falls back
            // to -1.
            set => _minDragSqrMagnitude = value >= 0 ? value : (float?)null;
        }

        /// <summary>
        /// The squared drag delta that must be traveled have a click event. Useful for mobile, if to far of a drag was made then must suppress click events. If less than 0, default size is used.
        /// </summary>
        public static float MaxClickSqrDistance
        {
            // The default is computed once, on first read, and then cached. For example, a density
            // of 2 gives (20 * 2)^2 = 1600. A later change to UIScale.Density is not picked up
            // until a negative value is assigned to clear the cache.
            get => _maxClickSqrDistance ?? (_maxClickSqrDistance = Mathf.Pow(20.0f * UIScale.Density, 2.0f)).Value;
            // A negative value clears the cache, so the next read recomputes the default from
            // density.
            set => _maxClickSqrDistance = value >= 0 ? value : (float?)null;
        }

        /// <summary>
        /// One handler subscribes to both PointerDown and PointerUp. It can read IsDown or
        /// EventType to tell them apart.
        /// </summary>
        public event Action<uGUIEventListener> Press
        {
            add
            {
                // Combines with any existing list through the EventList + operator instead of
                // replacing it. A null list from GetEvents must be handled by that operator.
                SetEvents(EventTriggerType.PointerDown, GetEvents(EventTriggerType.PointerDown) + value);
                SetEvents(EventTriggerType.PointerUp, GetEvents(EventTriggerType.PointerUp) + value);
            }

            remove
            {
                SetEvents(EventTriggerType.PointerDown, GetEvents(EventTriggerType.PointerDown) - value);
                SetEvents(EventTriggerType.PointerUp, GetEvents(EventTriggerType.PointerUp) - value);
            }
        }

        /// <summary>
        /// One handler subscribes to both PointerEnter and PointerExit. IsOver tells them apart.
        /// </summary>
        public event Action<uGUIEventListener> Hover
        {
            add
            {
                SetEvents(EventTriggerType.PointerEnter, GetEvents(EventTriggerType.PointerEnter) + value);
                SetEvents(EventTriggerType.PointerExit, GetEvents(EventTriggerType.PointerExit) + value);
            }

            remove
            {
                SetEvents(EventTriggerType.PointerEnter, GetEvents(EventTriggerType.PointerEnter) - value);
                SetEvents(EventTriggerType.PointerExit, GetEvents(EventTriggerType.PointerExit) - value);
            }
        }

        /// <summary>
        /// Routes drag and scroll events of the listener up to the parent handlers.
        /// </summary>
        public static readonly Action<uGUIEventListener> RouteScrollRectEvent = (x) =>
        {
            switch (x.EventType)
            {
            case EventTriggerType.Drag:
            case EventTriggerType.Scroll:
            case EventTriggerType.InitializePotentialDrag:
            case EventTriggerType.BeginDrag:
            case EventTriggerType.EndDrag:

                // Goes through the instance RouteEvent, which does nothing while another route is
                // in progress. This stops a parent that receives the bubbled event from routing it
                // again.
                x.RouteEvent(EventRouting.Bubble);

                break;

            default:
                break;
            }
        };
    }

    partial class uGUIEventListener
    {
        /// <summary>
        /// Actions executed for every event received by this component.
        /// </summary>
        public EventList<Action<uGUIEventListener>> Trace
        {
            // Handlers under ANY_EVENT run before the type-specific handlers on every
            // notification.
            get => GetEvents(ANY_EVENT);
            set => SetEvents(ANY_EVENT, value);
        }

        public EventList<Action<uGUIEventListener>> Click
        {
            get => GetEvents(EventTriggerType.PointerClick);
            set => SetEvents(EventTriggerType.PointerClick, value);
        }

        public EventList<Action<uGUIEventListener>> Drag
        {
            get => GetEvents(EventTriggerType.Drag);
            set => SetEvents(EventTriggerType.Drag, value);
        }
        
        public EventRouting EventRoute
        {
            get => eventRoute;
            set => eventRoute = value;
        }

        public bool PrintEvents
        {
            get => printEvents;
            set => printEvents = value;
        }
    }

    partial class uGUIEventListener
    {
        /// <summary>
        /// Returns the uGUIEventListener required on the component's GameObject.
        /// </summary>
        /// <param name="component"></param>
        public static uGUIEventListener Get(Component component)
        {
            return RequireComponent<uGUIEventListener>(component);
        }

        /// <summary>
        /// Returns the uGUIEventListener required on the GameObject.
        /// </summary>
        /// <param name="gameObject"></param>
        public static uGUIEventListener Get(GameObject gameObject)
        {
            return RequireComponent<uGUIEventListener>(gameObject);
        }

        /// <summary>
        /// Returns the uGUIEventListener in the GameObject or null if one does not exist.
        /// </summary>
        /// <param name="gameObject"></param>
        /// <returns></returns>
        public static uGUIEventListener Try(GameObject gameObject)
        {
            return TryComponent<uGUIEventListener>(gameObject);
        }

        /// <summary>
        /// Attempts to notify the listener of an event.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventID"></param>
        /// <param name="eventData"></param>
        public static void Notify(uGUIEventListener source, EventTriggerType eventID, BaseEventData eventData)
        {
            // The explicit bool conversion uses Unity's null check, so a destroyed listener is
            // skipped as well as a null one.
            if ((bool)source)
            {
                source.NotifyEvent(eventID, eventData);
            }
        }

        /// <summary>
        /// Executes the 'Trace' delegate and the delegate specific to the event that source received.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="proxy"></param>
        public static void Translate(uGUIEventListener source, uGUIEventListener proxy)
        {
            if (!proxy || !source)
            {
                return;
            }

            // The proxy runs its own handlers with source passed as the argument. Handlers must
            // read event state from the listener they are given, not from the proxy.
            proxy.Execute(ANY_EVENT, source);
            // source.EventID is only valid while source is inside NotifyEvent. Called after that,
            // it is ANY_EVENT, and the Trace handlers run a second time.
            proxy.Execute(source.EventID, source);
        }
    }
}

/*
 * Tracks press, hover and drag state for one uGUI object and sends its events to actions
 * registered per event id. Each EventTrigger override updates that state, runs the base
 * EventTrigger handler, then calls NotifyEvent. NotifyEvent records the current event, updates the
 * per-pointer dictionary, may log it, runs ANY_EVENT actions then the event's own actions, calls
 * the OnNotifyEvent hook and may route the event up the hierarchy. The current-event properties
 * are cleared when it returns. Awake must run first, as it creates the pointer dictionary, and
 * LateUpdate drops pointers that are no longer active.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;

using Brineria.Game.UI;

namespace Brineria.UI.uGUI
{
    using static Mathf;
    using static uGUITools;
    using static UnityTools;
    using static ExecuteEventsTools;

    partial class uGUIEventListener
    {
        /// <summary>
        /// Maps a GameObject's instance id to its listener; entries are added in Awake and removed
        /// in OnDestroy, and Dictionary.Add throws if an id is already present.
        /// </summary>
        protected static readonly Dictionary<int, uGUIEventListener> Registry = new Dictionary<int, uGUIEventListener>();

        /// <summary>
        /// Shared by every listener to stop nested routing: while one listener routes an event up
        /// the hierarchy, any NotifyEvent or RouteEvent reached through that routing still runs its
        /// actions but does not route again.
        /// </summary>
        protected static bool canRouteEventsNow = true;

        /// <summary>
        /// Null means no minimum is set; OnDrag then falls back to -1, so any drag movement counts.
        /// </summary>
        static float? _minDragSqrMagnitude;

        /// <summary>
        /// Stays null until MaxClickSqrDistance is first read, which fills it with (20 *
        /// UIScale.Density) squared; a density of 2 gives 40 squared, which is 1600.
        /// </summary>
        static float? _maxClickSqrDistance;

        /// <summary>
        /// Created lazily by the first non-null add or set; the ANY_EVENT key (-1) holds the
        /// actions that run for every event.
        /// </summary>
        private ActionDictionary<uGUIEventListener> _events;

        /// <summary>
        /// Squared drag distance accumulated since pointer down.
        /// </summary>
        protected float totalSqrDistance = 0;

        /// <summary>
        /// Overrides the default minimum drag distance if it has a value.
        /// </summary>
        protected float? minDeltaDistance;

        /// <summary>
        /// When true, OnPointerUp removes click eligibility from any pointer that IsLeftMouse does
        /// not accept.
        /// </summary>
        protected bool onlyLeftMouse = true;

        /// <summary>
        /// Simple way to route the current event to another gameObject with the ExecuteEvents system in uGui.
        /// </summary>
        [SerializeField]
        protected EventRouting eventRoute = EventRouting.Direct;

        /// <summary>
        /// Keyed by pointer id; written by SaveEventData on each pointer event and pruned every
        /// LateUpdate by UpdatePointers.
        /// </summary>
        protected Dictionary<int, PointerState> pointers;

        /// <summary>
        /// When true, CanPrintEvent lets NotifyEvent log every event it handles.
        /// </summary>
        [SerializeField]
        protected bool printEvents = false;
    }

    partial class uGUIEventListener
    {
        /// <summary>
        /// Assigned only inside NotifyEvent and reset to null before it returns, so it is valid
        /// only while actions and hooks for an event run.
        /// </summary>
        public BaseEventData EventData { get; protected set; }

        /// <summary>
        /// Holds EventData cast to PointerEventData, so it is null for non-pointer events and
        /// outside NotifyEvent.
        /// </summary>
        public PointerEventData PointerData { get; protected set; }

        public int EventID { get; protected set; }

        public EventTriggerType EventType { get; protected set; }

        /// <summary>
        /// Is 0 when no pointer data is present, so IsMouse is false between events.
        /// </summary>
        public int PointerID => PointerData?.pointerId ?? 0;

        public Vector2 PointerDelta => PointerData?.delta ?? Vector2.zero;

        public float? MinDeltaDistance
        {
            // Falls back to the static MinDragSqrMagnitude, which is -1 when unset, so this getter
            // never returns null.
            get => minDeltaDistance ?? MinDragSqrMagnitude;
            set
            {
                // Null or negative values clear the override so the static minimum applies again.
                minDeltaDistance = value.HasValue && value.Value >= 0 ? value : null;
            }
        }

        /// <summary>
        /// Reads the dictionary created in Awake.
        /// </summary>
        public int PointerCount => pointers.Count;

        /// <summary>
        /// Is the 'PointerDown' event active. True after 'PointerDown'
        /// </summary>
        public bool IsDown { get; protected set; }

        public bool IsOver { get; protected set; }

        /// <summary>
        /// uGUI's input modules give mouse buttons negative ids (-1 left, -2 right, -3 middle) and
        /// touches their finger ids, which are zero or more.
        /// </summary>
        public bool IsMouse => PointerID < 0;

        public bool IsVirtual => PointerID == -100;

        /// <summary>
        /// True once the distance dragged since pointer down reaches the minimum drag distance.
        /// </summary>
        public bool IsDrag { get; protected set; }

        /// <summary>
        /// Returns the PointerEventData of the pointer id if there is an active pointer of the specified id.
        /// </summary>
        /// <param name="pointerID"></param>
        /// <returns></returns>
        public PointerEventData GetPointer(int pointerID)
        {
            // Returns null when the dictionary does not exist yet or the id is not tracked.
            return pointers != null && pointers.TryGetValue(pointerID, out var state) ? state.data : null;
        }

        /// <summary>
        /// Get the state of an active pointer.
        /// </summary>
        /// <param name="pointerID">The pointer to inspect.</param>
        /// <param name="state">The state of an active pointer.</param>
        /// <returns>True if the pointer state is valid or false otherwise.</returns>
        public bool GetPointerState(int pointerID, out PointerState state)
        {
            if (pointers != null)
            {
                return pointers.TryGetValue(pointerID, out state);
            }

            state = default(PointerState);

            return false;
        }
    }

    partial class uGUIEventListener
    {
        public override void OnPointerClick(PointerEventData eventData)
        {
            // The base call runs the entries configured on the EventTrigger before this listener's
            // own actions.
            base.OnPointerClick(eventData);

            NotifyEvent(EventTriggerType.PointerClick, eventData);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            // Drag tracking is reset before notifying, so PointerDown actions see IsDrag false and
            // no distance travelled.
            IsDown = true;
            IsDrag = false;
            totalSqrDistance = 0;

            base.OnPointerDown(eventData);

            NotifyEvent(EventTriggerType.PointerDown, eventData);
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            IsDown = false;

            // Do it before otheres so no click is sent.
            var max = MaxClickSqrDistance;

            // A max of 0 turns the check off. With max 1600 (40 px), a drag that totalled 45 px
            // gives 2025 and the click is suppressed.
            if (max > 0 && totalSqrDistance > max)
            {
                eventData.eligibleForClick = false;
            }

            // Runs before the base call as well, so a rejected button produces no Click actions on
            // this listener.
            if (onlyLeftMouse && !IsLeftMouse(eventData))
            {
                eventData.eligibleForClick = false;
            }

            base.OnPointerUp(eventData);

            NotifyEvent(EventTriggerType.PointerUp, eventData);
        }

        public override void OnPointerEnter(PointerEventData eventData)
        {
            IsOver = true;

            base.OnPointerEnter(eventData);

            NotifyEvent(EventTriggerType.PointerEnter, eventData);
        }

        public override void OnPointerExit(PointerEventData eventData)
        {
            IsOver = false;

            base.OnPointerExit(eventData);

            NotifyEvent(EventTriggerType.PointerExit, eventData);
        }

        public override void OnDrag(PointerEventData eventData)
        {
            // Adds the length of each frame's delta and keeps the square of the travelled
            // distance, so a back-and-forth drag still builds up distance.
            var travelled = Sqrt(totalSqrDistance) + eventData.delta.magnitude;
            // A previous total of 9 (3 px) plus a 4 px delta gives 7 px, stored as 49; adding the
            // squares would give only 25.
            totalSqrDistance = travelled * travelled;

            // The base handler sees every drag frame, including frames before the threshold is
            // reached.
            base.OnDrag(eventData);

            if (!IsDrag)
            {
                // Uses the instance override, else the static minimum, else -1, which makes any
                // movement a drag. IsDrag stays true until the next PointerDown; with a minimum of
                // 100 (10 px), frames before 10 px send no Drag notification.
                IsDrag = totalSqrDistance >= (minDeltaDistance ?? _minDragSqrMagnitude ?? -1);
            }

            if (IsDrag)
            {
                NotifyEvent(EventTriggerType.Drag, eventData);
            }
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            base.OnBeginDrag(eventData);

            NotifyEvent(EventTriggerType.BeginDrag, eventData);
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            base.OnEndDrag(eventData);

            NotifyEvent(EventTriggerType.EndDrag, eventData);
        }

        public override void OnDrop(PointerEventData eventData)
        {
            base.OnDrop(eventData);

            NotifyEvent(EventTriggerType.Drop, eventData);
        }

        public override void OnScroll(PointerEventData eventData)
        {
            base.OnScroll(eventData);

            NotifyEvent(EventTriggerType.Scroll, eventData);
        }
    }

    partial class uGUIEventListener
    {
        protected virtual void Awake()
        {
            // Must exist before any event arrives, since SaveEventData and PointerCount use it
            // without a null check.
            pointers = new Dictionary<int, PointerState>();

            // Add throws if a listener with this GameObject's instance id is already registered.
            Registry.Add(gameObject.GetInstanceID(), this);
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void LateUpdate()
        {
            UpdatePointers();
        }

        protected virtual void OnValidate()
        {
        }

        protected virtual void OnDestroy()
        {
            Registry.Remove(gameObject.GetInstanceID());
        }

        /// <summary>
        /// Removes any tracked pointers that are no longer active.
        /// </summary>
        protected virtual void UpdatePointers()
        {
            if (pointers == null || pointers.Count <= 0)
            {
                return;
            }

            // The keys are collected first because removing from a Dictionary while enumerating it
            // throws; the pooled list is returned at the end.
            var clear = ListPool<int>.Lazy.Get();

            foreach (var pair in pointers)
            {
                if (RequireRemove(pair.Value))
                {
                    clear.Add(pair.Key);
                }
            }

            for (int x = clear.Count - 1; x >= 0; x--)
            {
                var key = clear[x];

                pointers.Remove(key);
            }

            ListPool<int>.Lazy.Return(clear);
        }

        /// <summary>
        /// Called from NotifyEvent after both action lists run and before routing, while EventID,
        /// EventType and EventData still describe the current event.
        /// </summary>
        protected virtual void OnNotifyEvent(EventTriggerType eventID, BaseEventData eventData)
        {
        }
    }

    partial class uGUIEventListener
    {
        /// <summary>
        /// Adds an action to an event.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="value"></param>
        public void AddEvent(EventTriggerType eventID, Action<uGUIEventListener> value)
        {
            AddEvent((int)eventID, value);
        }

        /// <summary>
        /// Adds an action to an event.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="value"></param>
        public void AddEvent(int eventID, Action<uGUIEventListener> value)
        {
            if (_events == null)
            {
                if (value == null)
                {
                    return; // Can save here, but if something is added and removed then the _events will remain.
                }

                _events = new ActionDictionary<uGUIEventListener>(); // Might as well create one.
            }

            // Adding a null value creates nothing only while _events is still null; once it
            // exists, the value is passed on to ActionDictionary.
            _events.AddEvent(eventID, value);
        }

        /// <summary>
        /// Removes a specific action from an event.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="value"></param>
        public void RemoveEvent(EventTriggerType eventID, Action<uGUIEventListener> value)
        {
            RemoveEvent((int)eventID, value);
        }

        /// <summary>
        /// Removes a specific action from an event.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="value"></param>
        public void RemoveEvent(int eventID, Action<uGUIEventListener> value)
        {
            if (_events == null || _events.Count <= 0)
            {
                return;
            }

            _events.RemoveEvent(eventID, value);
        }

        /// <summary>
        /// Executes all events related to the given [eventID].
        /// </summary>
        /// <param name="eventID"></param>
        public void Execute(EventTriggerType eventID)
        {
            Execute((int)eventID);
        }

        public void ClearEvents()
        {
            if (_events != null)
            {
                _events.Clear();
            }
        }

        /// <summary>
        /// Executes all events related to the given [eventID].
        /// </summary>
        /// <param name="eventID"></param>
        public void Execute(int eventID)
        {
            if (_events == null || _events.Count <= 0)
            {
                return;
            }

            // An exception thrown by an action is logged with this listener as context instead of
            // escaping into the uGUI event dispatch that called NotifyEvent.
            try
            {
                _events.Execute(eventID, this);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex, this);
            }
        }

        /// <summary>
        /// Executes all events related to the given [eventID] and passes [source] as an argument instead of this.
        /// </summary>
        /// <param name="eventID"></param>
        protected void Execute(int eventID, uGUIEventListener source)
        {
            // Lets Translate run this listener's actions with another listener as the argument;
            // exceptions are logged against that source.
            if (_events == null || _events.Count <= 0)
            {
                return;
            }

            try
            {
                _events.Execute(eventID, source);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex, source);
            }
        }

        /// <summary>
        /// Records the event, executes its actions, calls OnNotifyEvent() and routes it.
        /// </summary>
        /// <param name="eventID"></param>
        /// <param name="eventData"></param>
        public void NotifyEvent(EventTriggerType eventID, BaseEventData eventData)
        {
            // The current event is stored first so that actions, the hook and routing can read it.
            EventID = (int)eventID;
            EventType = eventID;

            // Saving before printing means the log's pointer count and pointer list already
            // include this event.
            SaveEventData(eventData, eventID);
            PrintEvent(eventID, eventData);

            // Actions under ANY_EVENT run before the actions for the specific event.
            Execute(ANY_EVENT);
            Execute(eventID);

            OnNotifyEvent(eventID, eventData);

            if (canRouteEventsNow)
            {
                // The flag is cleared during routing, so a listener higher up that receives this
                // event through NotifyEvent does not start a second walk.
                canRouteEventsNow = false;

                RouteEvent(gameObject, eventID, eventData, eventRoute);

                canRouteEventsNow = true;
            }

            EventID = ANY_EVENT;
            // EventType is reset to PointerEnter, the value SetEventType also uses for None, so
            // GetEventType reports Hover between events.
            EventType = EventTriggerType.PointerEnter;

            // Passing null clears EventData and PointerData and returns before touching pointers,
            // so the tracked state keeps this event.
            SaveEventData(null, eventID);
        }

        public void RouteEvent(EventRouting routeType)
        {
            if (!canRouteEventsNow)
            {
                return;
            }

            canRouteEventsNow = false;

            // Routes the current EventType and EventData, which are set only while NotifyEvent
            // runs, with the given routing instead of eventRoute.
            RouteEvent(gameObject, EventType, EventData, routeType);

            canRouteEventsNow = true;
        }

        /// <summary>
        /// Executes a new event on the receiver.
        /// </summary>
        /// <param name="receiver"></param>
        public void TransmitEvent(GameObject receiver)
        {
            if (receiver)
            {
                // Sends the current event to the receiver through ExecuteEventsTools.Execute;
                // outside NotifyEvent, EventData is null.
                ExecuteEventsTools.Execute(receiver, EventData, EventType);
            }
        }

        protected void SaveEventData(BaseEventData value, EventTriggerType eventID)
        {
            EventData = value;
            PointerData = value as PointerEventData;

            if (PointerData == null)
            {
                return;
            }

            // An existing entry keeps its original data. Its eventID and isDown are updated, so
            // RequireRemove decides based on the latest event seen for that pointer.
            if (!pointers.TryGetValue(PointerData.pointerId, out var state))
            {
                state = new PointerState(PointerData, eventID);
            }

            state.eventID = eventID;

            // Any event other than PointerDown sets isDown false, so a Drag after a press records
            // the pointer as not down.
            state.isDown = eventID == EventTriggerType.PointerDown;

            // PointerState is a struct, so the changed copy must be written back, or the
            // dictionary entry would stay as it was.
            pointers[PointerData.pointerId] = state;
        }

        protected void SetEvents(EventTriggerType eventID, EventList<Action<uGUIEventListener>> value)
        {
            SetEvents((int)eventID, value);
        }

        /// <summary>
        /// Replaces the whole action list for an id; the Press and Hover event accessors use it to
        /// store the list they built with GetEvents.
        /// </summary>
        protected void SetEvents(int eventID, EventList<Action<uGUIEventListener>> value)
        {
            if (_events == null)
            {
                if (value == null)
                {
                    return;// Can save here, but if something is added and removed then the _events will remain.
                }

                _events = new ActionDictionary<uGUIEventListener>();// Might as well create one.
            }

            _events.SetEvents(eventID, value);
        }

        protected EventList<Action<uGUIEventListener>> GetEvents(EventTriggerType eventID)
        {
            return GetEvents((int)eventID);
        }

        protected EventList<Action<uGUIEventListener>> GetEvents(int eventID)
        {
            // Null when no action has ever been added or set.
            if (_events == null)
            {
                return null;
            }

            return _events.GetEvents(eventID);
        }
    }

    partial class uGUIEventListener
    {
        public void PrintEvent()
        {
            // Forced, so it logs even when printEvents is false.
            PrintEvent(EventType, EventData, true);
        }

        /// <summary>
        /// Prints out the event currently executing. Useful to debug to verify when events do fire.
        /// </summary>
        /// <param name="eventID"></param>
        protected void PrintEvent(EventTriggerType eventID, BaseEventData eventData, bool force = false)
        {
            if (!force && !CanPrintEvent(eventData, eventID))
            {
                return;
            }

            var log = StringBuilderPool.Lazy.Get();

            // Clears any text left in the pooled builder.
            log.Length = 0;

            log.AppendFormat("On{0}: ", eventID);
            log.AppendLine(GetHierarchy(this));
            log.AppendLine("Frame: " + Time.frameCount);
            log.AppendLine("PointerCount: " + PointerCount);
            log.AppendLine();

            if (eventData != null)
            {
                log.AppendLine("======== Event Data ========");

                if (eventData is PointerEventData ped)
                {
                    var total = GetTotalDelta(ped);

                    log.AppendLine("PointerID: " + ped.pointerId);
                    log.AppendLine($"Total Delta: {total} Sqr: {total.sqrMagnitude}");
                }

                log.AppendLine(eventData.ToString());
            }

            if (pointers != null && pointers.Count > 0)
            {
                log.AppendLine("======== Pointers Data ========");

                foreach (var pair in pointers)
                {
                    var pointer = pair.Value.data;

                    log.AppendLine("Event: " + pair.Value.eventID);
                    log.AppendLine("Pointer ID: " + pair.Key);
                    log.AppendLine("Press: " + GetHierarchy(pointer.pointerPress));
                    log.AppendLine("Raw Press: " + GetHierarchy(pointer.rawPointerPress));
                    log.AppendLine("Now Raycast: " + GetHierarchy(pointer.pointerCurrentRaycast.gameObject));
                    log.AppendLine("Press Raycast: " + GetHierarchy(pointer.pointerPressRaycast.gameObject));
                    log.AppendLine(pointer.ToString());

                    // Walks up from the current raycast hit. If the current raycast GameObject is
                    // null, nothing is listed.
                    for (var xform = pointer.pointerCurrentRaycast.gameObject ? pointer.pointerCurrentRaycast.gameObject.transform : null; xform != null; xform = xform.parent)
                    {
                        var comp = xform.GetComponentQuick<IEventSystemHandler>();

                        log.Append("[");
                        log.Append(comp != null ? comp.GetType().ToString() : "x");
                        log.Append("]: ");
                        log.AppendLine(GetHierarchy(xform));
                    }

                    log.AppendLine("========== || ===========");
                }
            }

            if (EventSystem.current)
            {
                log.AppendLine("======== Event System ========");

                log.Append(EventSystem.current.ToString());
            }

            if (Input.touchCount > 0)
            {
                log.AppendLine("========== Touches ===========");

                for (int i = 0; i < Input.touchCount; i++)
                {
                    var touch = Input.GetTouch(i);

                    log.AppendLine("Finger ID: " + touch.fingerId);
                    log.AppendLine("Phase: " + touch.phase);
                    log.AppendLine("Position: " + touch.position);
                    log.AppendLine("Raw Position: " + touch.rawPosition);
                    log.AppendLine("Delta Position: " + touch.deltaPosition);
                    log.AppendLine("Delta Time: " + touch.deltaTime);
                    log.AppendLine("Tap Count: " + touch.tapCount);
                }
            }

            Debug.Log(ObjectPoolCollections.LazyTextReturn(log));
        }

        /// <summary>
        /// Returns true when PrintEvent() should print the current event.
        /// </summary>
        /// <param name="eventData"></param>
        /// <param name="eventID"></param>
        /// <returns></returns>
        protected bool CanPrintEvent(BaseEventData eventData, EventTriggerType eventID)
        {
            // The arguments are not used; only printEvents decides.
            if (printEvents)
            {
                return true;
            }

            return false;
        }

        protected void RouteEvent(GameObject source, EventTriggerType eventID, BaseEventData eventData, EventRouting routeType)
        {
            // Direct routing never enters the loop. Each pass starts the handler search at the
            // parent of the previous object.
            while (source && routeType != EventRouting.Direct)
            {
                source = GetEventHandler(source.transform.parent.TryGameObject(), eventID);

                if (source == null)
                {
                    break;
                }

                // When Execute returns false, the walk continues upward with the same routing
                // mode.
                if (!ExecuteEventsTools.Execute(source, eventData, eventID))
                {
                    continue;
                }

                var _listener = source.GetComponent<uGUIEventListener>();

                if (_listener)
                {
                    // A handler that has a listener replaces the routing mode with its own
                    // eventRoute, so a Direct listener ends the walk.
                    routeType = _listener.eventRoute;
                }
            }
        }
    }

    partial class uGUIEventListener
    {
        /// <summary>
        /// Returns true if a PointerState should be removed.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        protected static bool RequireRemove(PointerState state)
        {
            if (state.data == null)
            {
                return true;
            }

            var pointerID = state.data.pointerId;

            switch (pointerID)
            {
                // The left mouse entry is dropped on PointerExit; otherwise it falls through to
                // the button check below.
                case PointerInputModule.kMouseLeftId:

                    if (state.eventID == EventTriggerType.PointerExit)
                    {
                        return true;
                    }

                    break;

                default:
                    // Any other pointer is dropped when its latest event is enter, exit, up or
                    // click, and otherwise when its touch or button is no longer active.
                    switch (state.eventID)
                    {
                        case EventTriggerType.PointerEnter:
                        case EventTriggerType.PointerExit:
                        case EventTriggerType.PointerUp:
                        case EventTriggerType.PointerClick:

                            return true;
                    }

                    break;
            }

            if (pointerID >= 0)
            {
                // Touch ids are finger ids. If no active touch has this finger id, the touch has
                // ended.
                var active = false;

                for (int i = 0; i < Input.touchCount; i++)
                {
                    if (Input.GetTouch(i).fingerId == pointerID)
                    {
                        active = true;
                        break;
                    }
                }

                if (!active)
                {
                    return true;
                }
            }
            else
            {
                // Maps mouse ids to Input.GetMouseButton indices: -1 gives 0 (left), -2 gives 1
                // (right), -3 gives 2 (middle).
                var mouse = Abs(pointerID + 1);

                if (!Input.GetMouseButton(mouse))
                {
                    return true;
                }
            }

            return false;
        }
    }

    partial class uGUIEventListener
    {
        /// <summary>
        /// Maps the current EventType to a UIEventType; between events this is Hover, because
        /// NotifyEvent resets EventType to PointerEnter.
        /// </summary>
        public UIEventType GetEventType()
        {
            switch (EventType)
            {
                case EventTriggerType.PointerEnter:
                case EventTriggerType.PointerExit:
                    return UIEventType.Hover;

                case EventTriggerType.PointerDown:
                case EventTriggerType.PointerUp:
                    return UIEventType.Press;

                case EventTriggerType.Select:
                case EventTriggerType.Deselect:
                    return UIEventType.Select;

                case EventTriggerType.PointerClick:

                    // Any even click count counts as a double click: 2 or 4 gives DoubleClick, 3
                    // gives Click.
                    if (PointerData != null && PointerData.clickCount > 0 && (PointerData.clickCount % 2) == 0)
                    {
                        return UIEventType.DoubleClick;
                    }

                    return UIEventType.Click;

                case EventTriggerType.Drag:
                    return UIEventType.Drag;

                default:
                    return UIEventType.None;
            }
        }

        /// <summary>
        /// Hover and Press pick between the paired trigger types using IsOver and IsDown. Select
        /// always maps to Select, never Deselect, and DoubleClick maps to PointerClick like Click.
        /// </summary>
        protected void SetEventType(UIEventType value)
        {
            switch (value)
            {
                case UIEventType.None:
                    EventType = EventTriggerType.PointerEnter;
                    break;

                case UIEventType.Hover:
                    EventType = IsOver ? EventTriggerType.PointerEnter : EventTriggerType.PointerExit;
                    break;

                case UIEventType.Press:
                    EventType = IsDown ? EventTriggerType.PointerDown : EventTriggerType.PointerUp;
                    break;

                case UIEventType.Select:
                    EventType = EventTriggerType.Select;
                    break;

                case UIEventType.Click:
                    EventType = EventTriggerType.PointerClick;
                    break;

                case UIEventType.Drag:
                    EventType = EventTriggerType.Drag;
                    break;

                case UIEventType.DoubleClick:
                    EventType = EventTriggerType.PointerClick;
                    break;
            }
        }
    }
}

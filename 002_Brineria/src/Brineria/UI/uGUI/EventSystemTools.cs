/*
 * Switches the scene's current EventSystem off and back on, counts active pointers, sends pointer
 * events to the top raycast hit, and can replace the order in which EventSystem sorts raycast
 * hits. Deactivate parks EventSystem.current in one static field and Activate restores it, so only
 * one system can be parked at a time. A Tickets object drives both calls, keeping events off while
 * it reports an active ticket. Setting RaycastComparer uses reflection to swap EventSystem's
 * private static comparer for a hook that calls the custom comparer or falls back to the saved
 * original.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.UI.uGUI
{
    public static class EventSystemTools
    {
        #region Private Members
        
        // Event
        private static EventSystem eventSystem;
        private static List<RaycastResult> raycasts;

        // Tickets
        private static Tickets _deactivationTickets;

        // Raycast
        private static System.Comparison<RaycastResult> _raycastComparer;
        private static System.Comparison<RaycastResult> _defaultRaycastComparer;
        #endregion

        #region Properties

        public static Tickets DeactivationTickets
        {
            // Created on first access; changes in its active state reach OnHasActiveChanged below.
            get { return _deactivationTickets ?? (_deactivationTickets = new EventSystemBlockTickects()); }
        }
        public static System.Comparison<RaycastResult> RaycastComparer
        {
            get { return _raycastComparer; }
            set
            {
                _raycastComparer = value;
                // Only a non-null value installs the hook. Assigning null later leaves the hook in
                // place, and the hook then falls back to the saved default comparer.
                if (value != null) InitializeRaycastComparer();
            }
        }

        #endregion

        #region Event methods

        public static void Activate()
        {
            if (eventSystem == null)
                return;
            // Restores and enables the parked system, then clears the field, so a second Activate
            // with nothing parked returns early.
            EventSystem.current = eventSystem;
            eventSystem.enabled = true;
            eventSystem = null;
        }

        public static void Deactivate()
        {
            if (EventSystem.current == null)
                return;
            // Runs only while a current system exists, so calling Deactivate twice keeps the
            // system parked the first time.
            eventSystem = EventSystem.current;
            eventSystem.SetSelectedGameObject(null);

            if (eventSystem.currentInputModule != null)
                eventSystem.currentInputModule.DeactivateModule();

            EventSystem.current = null;
        }
        #endregion

        #region Public Event Extensions methods

        public static void SetActiveEvents(bool isActive)
        {
            if (isActive) Activate();
            else Deactivate();
        }
        /// <summary>
        /// The instance is ignored; the call acts on the static parked system, the same as the
        /// overload above.
        /// </summary>
        public static void SetActiveEvents(this EventSystem instance, bool isActive)
        {
            SetActiveEvents(isActive);
        }
        #endregion

        #region Public Extensions methods

        public static int GetPointersCount(this EventSystem instance)
        {
            // Touches are counted first. The loop then checks mouse buttons from index count up to
            // 2, so with one touch only buttons 1 and 2 are checked, and with three or more
            // touches no button is checked.
            var count = Input.touchCount;

            // Add on all mouse pointer
            for (var i = count; i < 3; i++)
            {
                if (IsMouseButtonActive(i))
                    count++;
            }

            return count;
        }

        public static GameObject ExecuteEvent(this EventSystem instance, PointerEventData pointer, EventTriggerType eventType)
        {
            if (raycasts == null)
            {
                raycasts = new List<RaycastResult>();
            }
            // Results go into the static list shared with GetEventReceiver, in the order set by
            // EventSystem's comparer, which RaycastComparer may have replaced.
            instance.RaycastAll(pointer, raycasts);

            var go = SelectRaycast(raycasts).gameObject;
            return ExecuteEventsTools.ExecuteHierarchy(go, pointer, eventType);
        }

        public static GameObject GetEventReceiver(this EventSystem instance, PointerEventData pointer, EventTriggerType eventType)
        {
            if (raycasts == null)
            {
                raycasts = new List<RaycastResult>();
            }
            instance.RaycastAll(pointer, raycasts);

            var go = SelectRaycast(raycasts).gameObject;
            return ExecuteEventsTools.GetEventHandler(go, eventType);
        }
        #endregion

        #region Private Tools methods

        // Raycast
        private static RaycastResult SelectRaycast(List<RaycastResult> collection)
        {
            // List.Find returns a default RaycastResult when no hit has a GameObject, so the
            // caller then gets a null gameObject.
            return collection.Find(x => x.gameObject != null);
        }

        // Mouse Events
        private static bool IsMouseButtonActive(int mouseID)
        {
            // A button counts as active if it is held, pressed this frame, or released this frame.
            return Input.GetMouseButton(mouseID) || Input.GetMouseButtonDown(mouseID) || Input.GetMouseButtonUp(mouseID);
        }

        private static void InitializeRaycastComparer()
        {
            // The original comparer is captured only once, so later assignments never save the
            // hook itself as the default.
            if (_defaultRaycastComparer != null) return;

            // Get raycast comparer
            const BindingFlags attr = BindingFlags.Static | BindingFlags.NonPublic;
            // Relies on EventSystem having a private static field with exactly this name; if it is
            // absent, a NullReferenceException is thrown and nothing is replaced.
            var comparerField = typeof(EventSystem).GetField("s_RaycastComparer", attr);

            if (comparerField == null)
                throw new System.NullReferenceException("Can't find field for event with name: s_RaycastComparer");

            _defaultRaycastComparer = comparerField.GetValue(null) as System.Comparison<RaycastResult>;

            // Reset raycast comparer
            comparerField.SetValue(null, new System.Comparison<RaycastResult>(RaycastComparerHook));
        }

        private static int RaycastComparerHook(RaycastResult x, RaycastResult y)
        {
            // Reads the custom comparer on every comparison, so a new RaycastComparer value takes
            // effect at the next sort without reinstalling the hook.
            return (_raycastComparer ?? _defaultRaycastComparer)(x, y);
        }

        #endregion

        #region Ticket Version

        // Block Tickets
        private class EventSystemBlockTickects : Tickets
        {
            protected override void OnHasActiveChanged()
            {
                base.OnHasActiveChanged();
                // Events go off while HasActive() is true and come back once it turns false.
                SetActiveEvents(!HasActive());
            }
        }
        #endregion
    }
}

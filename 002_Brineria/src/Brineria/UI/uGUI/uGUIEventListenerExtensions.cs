/*
 * Wraps uGUIEventListener's clear, execute, subscribe and unsubscribe calls with a null check, so
 * callers can act on a listener that may be missing or destroyed without testing it first.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.UI.uGUI
{
    public static class uGUIEventListenerExtensions
    {
        public static void TryClearEvents(this uGUIEventListener instace)
        {
            // Unity's bool conversion is false for a destroyed component as well as for null, so a
            // destroyed listener is skipped.
            if (instace)
            {
                instace.ClearEvents();
            }
        }

        public static void TryExecute(this uGUIEventListener instace, int eventID)
        {
            // Unity overloads == for its objects, so this != null check also treats a destroyed
            // listener as null.
            if (instace != null)
            {
                instace.Execute(eventID);
            }
        }

        public static void TryExecute(this uGUIEventListener instace, EventTriggerType eventID)
        {
            if (instace != null)
            {
                instace.Execute(eventID);
            }
        }

        /// <summary>
        /// With no event id the action is registered under ANY_EVENT, so it runs for every event
        /// the listener receives.
        /// </summary>
        public static void TrySubscribe(this uGUIEventListener instace, Action<uGUIEventListener> action)
        {
            // A null action is ignored and never reaches AddEvent.
            if (instace && action != null)
            {
                instace.AddEvent(uGUIEventListener.ANY_EVENT, action);
            }
        }

        public static void TrySubscribe(this uGUIEventListener instace, int eventID, Action<uGUIEventListener> action)
        {
            if (instace && action != null)
            {
                instace.AddEvent(eventID, action);
            }
        }

        public static void TrySubscribe(this uGUIEventListener instace, EventTriggerType eventID, Action<uGUIEventListener> action)
        {
            if (instace && action != null)
            {
                instace.AddEvent((int)eventID, action);
            }
        }

        public static void TryUnsubscribe(this uGUIEventListener instace, int eventID, Action<uGUIEventListener> action)
        {
            if (instace && action != null)
            {
                instace.RemoveEvent(eventID, action);
            }
        }

        public static void TryUnsubscribe(this uGUIEventListener instace, EventTriggerType eventID, Action<uGUIEventListener> action)
        {
            if (instace && action != null)
            {
                instace.RemoveEvent((int)eventID, action);
            }
        }
    }
}

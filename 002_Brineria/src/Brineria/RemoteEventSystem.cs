/*
 * Routes GameObject events (enable, disable, destroy, parent change, trigger enter, stay and exit)
 * to subscribed delegates stored in a two-level map, keyed first by the GameObject's instance ID
 * and then by the integer event ID. Subscribe and Unsubscribe add or remove entries in the
 * per-event SinglyLinkArray. ClearEvents strips every entry tagged with one component's ID. Each
 * Notify method takes a pooled executer that holds its arguments, and Execute invokes the stored
 * delegates with them before releasing it. All methods share the static map and the static scratch
 * struct.
 */
namespace Brineria
{
    using System.Collections.Generic;
    using BRARIMEX;
    using BRARIMEX.Collections;
    using BRARIMEX.Utility;
    using UnityEngine;

    public static class RemoteEventSystem
    {
        //===================================================================================
        private sealed class ActionExecuter<T> : EventExecuter
        {
            #region ritual
            /// <summary>
            /// Each closed generic type, such as ActionExecuter&lt;GameObject&gt;, gets its own
            /// static pool, shared by every Get call for that type.
            /// </summary>
            private static readonly NativeObjectPool<ActionExecuter<T>> lazy = new NativeObjectPool<ActionExecuter<T>>(1);

            static ActionExecuter()
            {
                // Hands BRARIMEX.Factory a lambda that creates new instances of this closed type;
                // it runs once per closed type, when the type is first used.
                BRARIMEX.Factory.Initialize(() => new ActionExecuter<T>());
            }

            /// <summary>
            /// Takes an instance from the pool and stores the argument in it. The instance must go
            /// back through Release, which Execute does after invoking the subscribers.
            /// </summary>
            public static ActionExecuter<T> Get(T x)
            {
                var executer = lazy.Get();
                executer.x = x;
                return executer;
            }
            #endregion

            private T x;

            /// <summary>
            /// The stored action is cast with as, so a delegate of another signature becomes null
            /// and invoking it throws a NullReferenceException.
            /// </summary>
            public override void ExecuteEvent(object instance)
            {
                (instance as System.Action<T>)(x);
            }

            /// <summary>
            /// Resets the argument before pooling so the idle instance holds no reference to the
            /// last GameObject.
            /// </summary>
            public override void Release()
            {
                x = default(T);
                lazy.Return(this);
            }
        }
        //===================================================================================
        private sealed class ActionExecuter<T1, T2> : EventExecuter
        {
            #region ritual
            private static readonly NativeObjectPool<ActionExecuter<T1, T2>> lazy = new NativeObjectPool<ActionExecuter<T1, T2>>(1);

            static ActionExecuter()
            {
                BRARIMEX.Factory.Initialize(() => new ActionExecuter<T1, T2>());
            }

            /// <summary>
            /// Same pooling pattern as the one-argument executer, used here for trigger events that
            /// pass both the GameObject and the Collider.
            /// </summary>
            public static ActionExecuter<T1, T2> Get(T1 x, T2 y)
            {
                var executer = lazy.Get();
                executer.x = x;
                executer.y = y;
                return executer;
            }
            #endregion

            private T1 x;
            private T2 y;

            public override void ExecuteEvent(object instance)
            {
                (instance as System.Action<T1, T2>)(x, y);
            }

            public override void Release()
            {
                // Both fields are cleared, so a pooled executer keeps neither the GameObject nor
                // the Collider alive.
                x = default(T1);
                y = default(T2);
                lazy.Return(this);
            }
        }

        //===================================================================================
        internal struct EventInfo
        {
            /// <summary>
            /// The subscribing component's ID, which ClearEvents matches to drop all of that
            /// component's entries at once.
            /// </summary>
            public int componentID;
            /// <summary>
            /// Kept as object so one queue can hold delegates of different Action signatures;
            /// ExecuteEvent casts it back.
            /// </summary>
            public object action;
        }



        /// <summary>
        /// Matches entries only by their action. Because the operands are typed object, == is
        /// reference equality, so only the same delegate instance matches.
        /// </summary>
        private sealed class EventInfoEqualityByAction : IEqualityComparer<EventInfo>
        {
            public static readonly EventInfoEqualityByAction Default = new EventInfoEqualityByAction();
            public bool Equals( EventInfo x, EventInfo y)
            {
                return x.action == y.action;
            }
            public int GetHashCode(EventInfo info)
            {
                return info.action.GetHashCode();
            }
        }

        #region backing fields
        /// <summary>
        /// A reused scratch struct. Enqueue and Remove receive copies of it, since it is a value
        /// type.
        /// </summary>
        private static EventInfo _eventInfo;
        #endregion

        /// <summary>
        /// Maps a GameObject instance ID to an inner map of event ID (cast to int) to that event's
        /// queue.
        /// </summary>
        static readonly Dictionary<int, Dictionary<int, SinglyLinkArray<EventInfo>>> eventSystem;

        static RemoteEventSystem ()
        {
            eventSystem = new Dictionary<int, Dictionary<int, SinglyLinkArray<EventInfo>>>(Int32Comparer.Default);
        }

        /// <summary>
        /// Null actions are ignored. The inner map and the queue are created on first use for a
        /// given object and event.
        /// </summary>
        public static void Subscribe(RemoteEventInfo info)
        {
            if(info.action == null)
            {
                return;
            }

            var objectID = info.component.GameObject.GetInstanceID();
            Dictionary<int, SinglyLinkArray<EventInfo>> levelONEDictionary;
            if(eventSystem.TryGetValue(objectID, out levelONEDictionary) == false)
            {
                eventSystem[objectID] = levelONEDictionary = new Dictionary<int, SinglyLinkArray<EventInfo>>(Int32Comparer.Default);
            }

            var eventID = info.eventID;
            SinglyLinkArray<EventInfo> eventQueue;
            if(levelONEDictionary.TryGetValue(eventID, out eventQueue) == false)
            {
                levelONEDictionary[eventID] = eventQueue = new SinglyLinkArray<EventInfo>();
            }

            _eventInfo.componentID = info.component.ComponentID;
            _eventInfo.action = info.action;
            eventQueue.Enqueue(_eventInfo);
        }

        public static void Unsubscribe(RemoteEventInfo info)
        {
            if (info.action == null)
            {
                return;
            }
            var objectID = info.component.GameObject.GetInstanceID();
            Dictionary<int, SinglyLinkArray<EventInfo>> levelONEDictionary;
            if (eventSystem.TryGetValue(objectID, out levelONEDictionary) == false)
            {
                return;
            }

            var eventID = info.eventID;
            SinglyLinkArray<EventInfo> eventQueue;
            if (levelONEDictionary.TryGetValue(eventID, out eventQueue) == false)
            {
                return;
            }

            // componentID is zeroed because EventInfoEqualityByAction ignores it; only the action
            // decides which entry is removed.
            _eventInfo.componentID = 0;
            _eventInfo.action = info.action;
            eventQueue.Remove(_eventInfo, EventInfoEqualityByAction.Default);
        }

        /// <summary>
        /// Adds the component that serves the event's range. The bounds are inclusive, and an ID
        /// outside all three ranges adds nothing.
        /// </summary>
        public static void RequireEvents(GameObject gameObject, RemoteEventID eventID)
        {
            if (IsBetween(eventID, RemoteEventID.PHYSICS, RemoteEventID.PHYSICS_MAX))
            {
                gameObject.RequireComponent<PhysicsEvents>();
            }
            else if (IsBetween(eventID, RemoteEventID.TRANSFORM, RemoteEventID.TRANSFORM_MAX))
            {
                gameObject.RequireComponent<TransformEvents>();
            }
            else if (IsBetween(eventID, RemoteEventID.GAMEOBJECT, RemoteEventID.GAMEOBJECT_MAX))
            {
                gameObject.RequireComponent<ComponentEvents>();
            }
        }

        public static void ClearEvents(IRemoteComponent component)
        {
            var gameObject = component.GameObject;
            // For a UnityEngine.Object, == null is also true once the object has been destroyed,
            // so a destroyed GameObject is skipped here.
            if (gameObject == null)
            {
                return;
            }

            ClearEvents(gameObject.GetInstanceID(), component.ComponentID);
        }

        public static void ClearEvents(int objectID, int componentID)
        {
            Dictionary<int, SinglyLinkArray<EventInfo>> levelONEDictionary;
            if (eventSystem.TryGetValue(objectID, out levelONEDictionary) == false)
            {
                return;
            }

            // The predicate captures componentID and empties matching entries from every event
            // queue of this object. The now-empty queues and the inner map stay in place.
            System.Predicate<EventInfo> compare = (x => x.componentID == componentID);
            var enumerator = levelONEDictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var queue = enumerator.Current.Value;
                if (queue != null)
                {
                    queue.RemoveAll(compare);
                }
            }
        }

        public static void NotifyGameObjectEnable (GameObject x)
        {
            var objectID = x.GetInstanceID();
            var p = ActionExecuter<GameObject>.Get(x);
            Execute(objectID, RemoteEventID.GAMEOBJECT_ENABLE, p);
        }

        public static void NotifyGameObjectDisable (GameObject x)
        {
            var objectID = x.GetInstanceID();
            var p = ActionExecuter<GameObject>.Get(x);
            Execute(objectID, RemoteEventID.GAMEOBJECT_DISABLE, p);
        }

        public static void NotifyGameObjectDestroy (GameObject x)
        {
            var objectID = x.GetInstanceID();
            var p = ActionExecuter<GameObject>.Get(x);
            // Listeners run first; only then is the whole entry for this object dropped, so later
            // notifications with the same ID find nothing to run.
            Execute(objectID, RemoteEventID.GAMEOBJECT_DESTROY, p);

            eventSystem.Remove(objectID);
        }

        public static void NotifyTransformParentChanged (GameObject x)
        {
            var objectID = x.GetInstanceID();
            var p = ActionExecuter<GameObject>.Get(x);
            Execute(objectID, RemoteEventID.TRANSFORM_PARENT_CHANGED, p);
        }

        public static void NotifyTriggerEnter (GameObject x, Collider y)
        {
            var objectID = x.GetInstanceID();
            var p = ActionExecuter<GameObject, Collider>.Get(x, y);
            Execute(objectID, RemoteEventID.PHYSICS_TRIGGER_ENTER, p);
        }

        public static void NotifyTriggerStay (GameObject x, Collider y)
        {
            var objectID = x.GetInstanceID();
            var p = ActionExecuter<GameObject, Collider>.Get(x, y);
            Execute(objectID, RemoteEventID.PHYSICS_TRIGGER_STAY, p);
        }

        public static void NotifyTriggerExit (GameObject x, Collider y)
        {
            var objectID = x.GetInstanceID();
            var p = ActionExecuter<GameObject, Collider>.Get(x, y);
            Execute(objectID, RemoteEventID.PHYSICS_TRIGGER_EXIT, p);
        }

        /// <summary>
        /// Looks up the object's map and then the event's queue, returning early if either is
        /// missing or the queue is empty.
        /// </summary>
        private static void Execute(int objectID, RemoteEventID eventID, EventExecuter executer)
        {
            Dictionary<int, SinglyLinkArray<EventInfo>> levelONEDictionary;
            if (eventSystem.TryGetValue(objectID, out levelONEDictionary) == false)
            {
                return;
            }

            SinglyLinkArray<EventInfo> levelTWOQueue;
            if (levelONEDictionary.TryGetValue ((int) eventID, out levelTWOQueue) == false)
            {
                return;
            }

            if (levelTWOQueue == null || levelTWOQueue.Count < 1)
            {
                return;
            }

            var enumerator = levelTWOQueue.GetEnumerator();
            while (enumerator.MoveNext())
            {
                // Each stored action receives the same pooled arguments; ExecuteEvent casts it to
                // the matching Action type.
                executer.ExecuteEvent(enumerator.current.action);
            }

            // Returns the executer to its pool after all subscribers have run, so its arguments
            // stay valid during the loop.
            executer.Release();
        }

        private static bool IsBetween (RemoteEventID eventID, RemoteEventID min, RemoteEventID max)
        {
            // Inclusive on both ends: an ID equal to min or to max counts as inside the range.
            return eventID >= min && eventID <= max;
        }

        /// <summary>
        /// Lets Execute handle one- and two-argument payloads through a single ExecuteEvent and
        /// Release pair.
        /// </summary>
        private abstract class EventExecuter
        {
            public abstract void ExecuteEvent (object instance);
            public abstract void Release ();
        }
    }
}

/*
 * Keeps reusable instances of one reference type in an untyped DynamicArray, creating new ones
 * through Factory when it is empty and refusing returns past maxCount. Subscribers are stored as
 * pairs of an event id byte and a callback; Get and Return raise Create, Acquire and Return events
 * to them, and objects implementing INativePoolObject receive OnAcquire and OnReturn.
 */
using System;
using System.Diagnostics;
using BRARIMEX.Bits;

namespace BRARIMEX.Collections
{
    public class ObjectPoolContainer
    {
        protected const int IS_TYPE_INITIALIZED_BIT = 0;

        protected Bit8 state;
        protected bool isPoolObjectType;
        protected DynamicArray<KeyValue<byte, object>> events;

        public readonly DynamicArray<object> objects;
        public readonly Type type;

        /// <summary>
        /// With the default of byte.MaxValue, at most 255 objects are held; Return refuses more.
        /// </summary>
        public int maxCount = byte.MaxValue;

        /// <exception cref="ArgumentNullException">If the "type" argument is null.</exception>
        /// <exception cref="InvalidProgramException">If the given "type" is a value type</exception>
        public ObjectPoolContainer( Type type)
        {
            if ( type == null)
            {
                throw new ArgumentNullException("type");
            }
            if (type.IsValueType)
            {
                throw new InvalidProgramException("No reason to create container for value type objects!");
            }
            this.type = type;
            this.objects = new DynamicArray<object>();

            // If the native object type implements INativePoolObject it has its custom events..
            isPoolObjectType = typeof(INativePoolObject).IsAssignableFrom(type);
        }

        public object Get()
        {
            // An empty store means a new instance is made instead of popping one.
            bool requestType = objects.size < 1;
            var retVal = requestType ? Factory.Create(type, state.Set(IS_TYPE_INITIALIZED_BIT)) : objects.Pop();

            // INativePoolObject.OnAcquire is inside this check, so it runs only while at least one
            // event is subscribed, whereas Return calls OnReturn regardless.
            if ( events != null && events.size > 0)
            {
                if ( requestType)
                {
                    // A new object raises Create before Acquire; a reused one raises only Acquire.
                    Notify( (byte)ObjectPoolEvent.Create, retVal);
                }

                if (isPoolObjectType)
                {
                    (retVal as INativePoolObject).OnAcquire();
                }

                Notify( (byte)ObjectPoolEvent.Acquire, retVal);
            }
            return retVal;
        }
        public bool Return( object value)
        {
            if ( value == null)
            {
                return false;
            }

            // At the cap the value is not stored and no callbacks run; the caller keeps the
            // object.
            if ( objects.size >= maxCount)
            {
                return false;
            }

            objects.Add(value);
            if (isPoolObjectType)
            {
                (value as INativePoolObject).OnReturn();
            }

            if (events != null && events.size > 0)
            {
                Notify( (byte)ObjectPoolEvent.Return, value);
            }
            return true;
        }

        public void Subscribe(ObjectPoolEvent eventID, Action<object> callback)
        {
            if (callback == null)
            {
                return;
            }

            if (events == null)
            {
                events = new DynamicArray<KeyValue<byte, object>>();
            }
            // Each call adds one pair, so subscribing the same callback twice makes it fire twice
            // per event.
            events.Add( new KeyValue<byte, object>( (byte)eventID, callback));
        }
        public void Unsubscribe(ObjectPoolEvent eventID, object callback)
        {
            int eventIndex = IndexOfEvent((byte)eventID, callback);
            if (eventIndex < 0)
            {
                return;
            }

            // Only the first matching pair is removed.
            events.RemoveAt(eventIndex);
        }

        protected int IndexOfEvent(byte eventID, object callback)
        {
            if (events == null)
            {
                return -1;
            }

            for (int i = 0; i < events.size; i++)
            {
                KeyValue<byte, object> evt = events.array[i];
                if ( evt.key != eventID)
                {
                    continue;
                }
                // Matching is by reference, so Unsubscribe needs the same delegate object given to
                // Subscribe; a separately created delegate does not match.
                if ( !ReferenceEquals( evt.value, callback))
                {
                    continue;
                }

                return i;
            }
            return -1;
        }

        protected void Notify( byte eventID, object instance)
        {
            // Callbacks run in subscription order; Get and Return check events for null before
            // calling this.
            for (int i = 0; i < events.size; ++i)
            {
                KeyValue<byte, object> evt = events.array[i];
                if (evt.key != eventID)
                {
                    continue;
                }

                (evt.value as Action<object>).Invoke(instance);
            }
        }

        /// <summary>
        /// Calls are compiled only when DEBUG or UNITY_EDITOR is defined; it throws when the
        /// instance is already stored.
        /// </summary>
        [Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
        void AssertIsUnique(object value)
        {
            if (objects.IndexOfReference(value) < 0)
            {
                return;
            }

            throw new InvalidProgramException("Container already contains object instance: " + value);
        }
    }

}

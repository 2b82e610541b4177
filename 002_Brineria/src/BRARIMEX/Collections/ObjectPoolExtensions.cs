/*
 * Extension methods for moving objects in and out of pools. The Return helpers push single items
 * or whole sequences into a NativeObjectPool, some skipping null entries. The GetTemporary family
 * takes an object from a pool and wraps it with that pool in a small IDisposable struct, so a
 * using block returns the object when Dispose runs; a null pool yields a null object and an empty
 * wrapper whose Dispose does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Extensions;

namespace BRARIMEX.Collections
{
    public static class ObjectPoolExtensions
    {
        //========== class ObjectPoolExtensions ==============================

        public static void ReturnNotNull<T>(this NativeObjectPool<T> instance, T value)
            where T : class
        {
            // A null pool or value is ignored instead of throwing.
            if (instance == null || value == null)
            {
                return;
            }
            instance.Return(value);
        }

        public static void ReturnMany<T>(this NativeObjectPool<T> instance, IEnumerable<T> values)
            where T : class, new()
        {
            IEnumerator<T> it = values.GetEnumerator();
            while (it.MoveNext())
            {
                // Null items reach Return, which ignores them.
                instance.Return(it.Current);
            }
        }

        public static void ReturnManyNotNull<T>(this NativeObjectPool<T> instance, IEnumerable<T> values)
            where T : class, new()
        {
            IEnumerator<T> it = values.GetEnumerator();
            while (it.MoveNext())
            {
                T current = it.Current;
                if (current != null)
                {
                    instance.Return(current);
                }
            }
        }

        public static void ReturnManyNotNull<T>(this NativeObjectPool<T> instance, DynamicArray<T> values)
            where T : class, new()
        {
            // Only the first size entries are live, so the loop stops there rather than at the
            // array's length.
            for (int i = 0; i < values.size; i++)
            {
                T current = values.array[i];
                if (current != null)
                {
                    instance.Return(current);
                }
            }
        }

        public static void ReturnAllNotNull<T>(this NativeObjectPool<T> instance, ref DynamicArray<T> values)
            where T : class, new()
        {
            // A null array leaves the caller's reference untouched.
            if (values == null)
            {
                return;
            }

            if (instance != null)
            {
                for (int i = 0; i < values.size; i++)
                {
                    T current = values.array[i];
                    if (current != null)
                    {
                        instance.Return(current);
                    }
                }
            }

            // The array goes back to its own pool even when instance is null, in which case its
            // items are not returned anywhere; the caller's reference is then cleared.
            DynamicArray<T>.Lazy.Return(values);
            values = null;
        }

        public static TemporaryNativeObject<T> GetTemporary<T>(
            this NativeObjectPool<T> instance,
            out T retVal)
            where T : class
        {
            if (instance != null)
            {
                // The wrapper remembers this pool, and its Dispose hands the object back.
                retVal = instance.Get();
                return new TemporaryNativeObject<T>(instance, retVal);
            }
            retVal = null;
            return default(TemporaryNativeObject<T>);
        }


        /// <summary>
        /// Same pattern for IObjectPool&lt;T&gt;; the wrapper returns the value through
        /// ReturnObject.
        /// </summary>
        public static TemporaryReferenceObject GetTemporary<T>(this IObjectPool<T> instance, out T retVal)
            where T : class
        {
            if (instance != null)
            {
                retVal = instance.Get();
                return new TemporaryReferenceObject(instance, retVal);
            }
            retVal = null;
            return default(TemporaryReferenceObject);
        }

        public static TemporaryReferenceObject GetTemporary<T>(this QuickObjectPool<T> instance, Func<T> factory, out T retVal)
            where T : class
        {
            if (instance != null)
            {
                // The factory goes to the pool's Get; the wrapper then returns the value through
                // ReturnObject.
                retVal = instance.Get(factory);
                return new TemporaryReferenceObject(instance, retVal);
            }
            retVal = null;
            return default(TemporaryReferenceObject);
        }

        public static TemporaryReferenceObject GetTemporary(this IObjectPool instance, out object retVal)
        {
            if (instance != null)
            {
                return new TemporaryReferenceObject(instance, retVal = instance.GetObject());
            }
            retVal = null;
            return default(TemporaryReferenceObject);
        }

        public static TemporaryReferenceObject GetTemporaryAs<T>(this IObjectPool instance, out T retVal)
            where T : class
        {
            if (instance != null)
            {
                // The wrapper stores the result of the as cast, so when the pooled object is not a
                // T both retVal and the wrapper's value are null.
                retVal = instance.GetObject() as T;
                return new TemporaryReferenceObject(instance, retVal);
            }
            retVal = null;
            return default(TemporaryReferenceObject);
        }

        //========== struct TemporaryReferenceObject =========================

        public struct TemporaryReferenceObject : IDisposable
        {
            /// <summary>
            /// Both fields are public, so a caller can swap the pool or value before Dispose.
            /// </summary>
            public object value;
            public IObjectPool objectPool;

            internal TemporaryReferenceObject(IObjectPool objectPool, object value)
            {
                this.value = value;
                this.objectPool = objectPool;
            }

            public void Dispose()
            {
                if (objectPool != null)
                {
                    objectPool.ReturnObject(value);
                }
                // Only this copy is cleared; because the struct is copied by value, another copy
                // of the same wrapper still holds the pool and would return the value again.
                objectPool = null;
            }
        }

        //========== struct TemporaryNativeObject<T> =========================

        public struct TemporaryNativeObject<T> : IDisposable
            where T : class
        {
            public T value;
            public NativeObjectPool<T> objectPool;

            internal TemporaryNativeObject(NativeObjectPool<T> objectPool, T value)
            {
                this.value = value;
                this.objectPool = objectPool;
            }

            public void Dispose()
            {
                if (objectPool != null)
                {
                    // A null value is ignored by NativeObjectPool.Return.
                    objectPool.Return(value);
                }
                objectPool = null;
            }
        }
    }
}

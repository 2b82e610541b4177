/*
 * Pools reference objects on an array-backed stack: Get pops the top item or makes a new one when
 * empty, and Return pushes, growing the array as needed. The static hooks onAcquireGlobal and
 * onReturnGlobal belong to the closed generic type, so every pool of the same T shares them; they
 * run on each Get and Return, followed by INativePoolObject's OnAcquire or OnReturn when the
 * object implements it.
 */
using System;
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
    public class NativeObjectPool<T>
        where T : class
    {
        /// <summary>
        /// The initial stack capacity
        /// </summary>
        protected const int DefaultCapacity = 4;

        /// <summary>
        /// Items sit in indices 0 to size-1; a popped slot is set to null so the pool keeps no
        /// reference to an object it has handed out.
        /// </summary>
        protected T[] array;
        protected int size;
        protected HashSet<object> unique;
        public static Action<T> onAcquireGlobal;
        public static Action<T> onReturnGlobal;

        public NativeObjectPool()
        {
            this.size = 0;
            // If this shared array has length zero, the first Return allocates DefaultCapacity
            // slots.
            this.array = Arrays< T>.Empty;
        }
        public NativeObjectPool(int capacity)
        {
            this.size = 0;
            this.array = new T[capacity];
        }

        public int Count
        {
            get { return size; }
        }

        public T Get()
        {
            T result;
            if (size <= 0)
            {
                // With nothing stored, a new object comes from Factory.Create; the hooks below
                // still run for it.
                result = Factory.Create<T>(false);
            }
            else
            {
                result = array[--size];
                array[size] = null;
            }

            if (onAcquireGlobal != null)
            {
                onAcquireGlobal(result);
            }

            if ((result as INativePoolObject) != null)
            {
                (result as INativePoolObject).OnAcquire();
            }

            return result;
        }
        public T Get(Func<T> factory)
        {
            if (factory == null)
                throw new ArgumentNullException("factory");

            T result;
            if (size <= 0)
            {
                result = factory();
            }
            else
            {
                result = array[--size];
                array[size] = null;  //remove so it doesnt leak
            }

            if (onAcquireGlobal != null) onAcquireGlobal(result);

            if ((result as INativePoolObject) != null)
            {
                (result as INativePoolObject).OnAcquire();
            }

            return result;
        }

        public void Clear()
        {
            if (size > 0)
            {
                Array.Clear(array, 0, size);
            }
            size = 0;
        }

        public void Return(T value)
        {
            if (value == null)
            {
                return;
            }

            if (size == array.Length)
            {
                // Growth doubles the array: starting empty, the length goes 0, 4, 8, 16 as the
                // first, fifth and ninth Return arrive.
                T[] newArray = new T[array.Length == 0 ? DefaultCapacity : 2 * array.Length];
                Array.Copy(array, 0, newArray, 0, size);
                array = newArray;
            }


            // No check is made for an instance already in the stack, so returning the same object
            // twice stores it twice.
            array[size++] = value;

            // The hook runs after the push; ListPool uses it to clear each list.
            if (onReturnGlobal != null)
            {
                onReturnGlobal(value);
            }

            if ((value as INativePoolObject) != null)
            {
                (value as INativePoolObject).OnReturn();
            }
        }

        public bool Return( ref T value)
        {
            if (value == null)
            {
                return false;
            }

            if (size == array.Length)
            {
                T[] newArray = new T[array.Length == 0 ? DefaultCapacity : 2 * array.Length];
                Array.Copy(array, 0, newArray, 0, size);
                array = newArray;
            }


            array[size++] = value;

            if (onReturnGlobal != null)
            {
                onReturnGlobal(value);
            }

            if ((value as INativePoolObject) != null)
            {
                (value as INativePoolObject).OnReturn();
            }

            // The caller's variable is set to null so the caller no longer holds the pooled
            // object; the method returns false either way.
            value = null;
            return false;
        }

        protected bool SubmitUnique(object instnace)
        {
            if ( unique == null)
            {
                // Created on first use and compared by reference, so Add reports false only for
                // the very same instance, not for an equal one.
                unique = new HashSet<object>(ReferenceEquality.Default);
            }

            return unique.Add(instnace);
        }
        protected bool RemoveUnique(object instance)
        {
            return unique == null ? false : unique.Remove(instance);
        }
    }
}

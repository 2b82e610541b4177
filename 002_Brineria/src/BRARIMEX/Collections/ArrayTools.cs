/*
 * Provides array helpers that take the array by ref and replace it with a resized copy keeping the
 * first count items, plus binary searches over lists and arrays. GrowExact allocates exactly the
 * requested capacity, while GrowPow2 rounds it up so one-at-a-time growth reallocates rarely. Both
 * grow methods return whether they replaced the array. Every BinarySearch overload expects the
 * range to be sorted in the comparer's order. Each returns the index of a match, or else the
 * bitwise complement of the insertion point.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BRARIMEX.Collections
{
    public class ArrayTools
    {
        /// <summary>
        /// grows the array to the exact capacity specified - 
        /// </summary>
        /// <param name="array"></param>
        /// <param name="count"></param>
        /// <param name="capacity"></param>
        /// <returns></returns>
        public static bool GrowExact<T>(ref T[] array, int count, int capacity)
        {
            // A negative capacity returns false instead of throwing. A null array counts as length
            // 0, so any positive capacity replaces it.
            if (capacity < 0)
            {
                return false;
            }

            // check capacity before actually allocating capacity
            int length = array != null ? array.Length : 0;
            // When the array is already large enough nothing is allocated, and false tells the
            // caller the same array is still in use.
            if (capacity <= length)
            {
                return false;
            }
            
            // With no live items nothing is copied, so a null array is never read. For example,
            // length 4, count 4 and capacity 5 give a new 5-slot array holding the 4 items.
            if (count <= 0) // no need to copy anything.
            {
                array = new T[capacity];
            }
            else
            {
                T[] copy = new T[capacity];
                if (count > 0)
                {
                    System.Array.Copy(array, 0, copy, 0, count);
                }
                array = copy;
            }
            
            return true;
        }

        /// <summary>
        /// a quicker growth algorithm to run larger growth patterns
        /// </summary>
        /// <param name="array"></param>
        /// <param name="count"></param>
        /// <param name="capacity"></param>
        /// <returns></returns>
        public static bool GrowPow2<T>(ref T[] array, int count, int capacity)
        {
            if (capacity < 0)
            {
                return false;
            }

            // check capacity before actually allocating capacity
            int length = array != null ? array.Length : 0;
            if (capacity <= length)
            {
                return false;
            }
            
            /* Most arrays do not grow to grow large, and are often small.
             * By doing the growth in powers of two, we avoid having many small differences
             * in size, and instead can usually resize an array in just a couple of steps */
            if (count > 0)
            {
                // With live items the length is rounded up by BRARIMEXMath.NextPow2 and is never
                // below 4, so one-by-one growth reallocates at only a few sizes. For example,
                // capacity 3 gives 4.
                uint pow2 = capacity > 4 ? BRARIMEXMath.NextPow2((uint)capacity) : 4;
                // If BRARIMEXMath.NextPow2 returns 0, the length falls back to 0x7FFFFFFF, the
                // largest int.
                T[] copy = new T[pow2 > 0 ? pow2 : 0x7FFFFFFF];
                if (count > 0)
                {
                    System.Array.Copy(array, 0, copy, 0, count);
                }
                array = copy;
            }
            else
            {
                // An array with no live items is sized to exactly capacity with no rounding. So a
                // heap's first Enqueue (count 0, capacity 1) gets one slot, and its second (count
                // 1, capacity 2) gets 4.
                array = new T[capacity];
            }
            
            return true;
        }

        public static void Resize<T>(ref T[] array, int count, int capacity)
        {
            // Shrinking below count would lose live items, so it throws. The array must also be
            // non-null, because its Length is read next.
            if (capacity < count)
            {
                throw new System.ArgumentOutOfRangeException("capacity");
            }
            
            if (array.Length == capacity)
            {
                return;
            }

            // This is reached only when count is also 0 or less, and the shared empty array avoids
            // allocating a new zero-length one.
            if (capacity <= 0)
            {
                array = Arrays<T>.Empty;
                return;
            }
            
            // Unlike the grow methods, this can shrink: length 10 with count 3 and capacity 3
            // gives a 3-slot copy.
            T[] copy = new T[capacity];
            if (count > 0)
            {
                System.Array.Copy(array, 0, copy, 0, count);
            }
            array = copy;
        }
        
        #region A copy of the List<T>.BinarySearch functionality that is exposed to arrays
        
        public static int BinarySearch<T>(List<T> collection, T value)
        {
            return BinarySearch(collection, 0, collection.Count, value);
        }

        public static int BinarySearch<T>(List<T> collection, int index, int count, T value)
        {
            if (collection == null)
            {
                throw new System.ArgumentNullException("collection");
            }

            if (index < 0)
            {
                throw new System.ArgumentOutOfRangeException("index", "index is less than the lower bound of array.");
            }

            if (count < 0)
            {
                throw new System.ArgumentOutOfRangeException("count", "Value has to be >= 0.");
            }

            // Written as a subtraction so that index + count is never computed and cannot
            // overflow. It rejects any window that runs past Count.
            if (index > collection.Count - count)
            {
                throw new System.ArgumentException("index and count do not specify a valid range in array.");
            }

            System.Collections.Generic.Comparer<T> comparer = System.Collections.Generic.Comparer<T>.Default;
            int low = index;
            // high is inclusive, so a count of 0 leaves high below low, skips the loop and returns
            // ~index.
            int high = index + count - 1;
            while (low <= high)
            {
                // Takes the midpoint without computing low + high, which could overflow. '-' binds
                // tighter than '>>', so this is low + (high - low) / 2.
                index = low + (high - low >> 1);
                // Worked run: searching for 5 in [1, 3, 7] checks 3 and moves low to 2, then
                // checks 7 and moves high to 1. The loop exits and returns ~2, which is -3. With
                // duplicates, the search returns whichever equal element the halving reaches
                // first, not necessarily the first one.
                int order = comparer.Compare(value, collection[index]);
                if (order == 0)
                {
                    return index;
                }

                if (order > 0)
                {
                    low = index + 1;
                }
                else
                {
                    high = index - 1;
                }
            }

            // ~low is negative. For example, a value belonging at position 3 returns -4, and
            // ~result recovers 3.
            return ~low;
        }

        /// <summary>
        /// Same search, but with a Comparison delegate that always receives the sought value as its
        /// first argument and the element as its second.
        /// </summary>
        public static int BinarySearch<T>(List<T> collection, int index, int count, T value, System.Comparison<T> comparer)
        {
            if (collection == null)
            {
                throw new System.ArgumentNullException("collection");
            }

            if (comparer == null)
            {
                throw new System.ArgumentNullException("comparer");
            }

            if (index < 0)
            {
                throw new System.ArgumentOutOfRangeException("index", "index is less than the lower bound of array.");
            }

            if (count < 0)
            {
                throw new System.ArgumentOutOfRangeException("count", "Value has to be >= 0.");
            }

            if (index > collection.Count - count)
            {
                throw new System.ArgumentException("index and count do not specify a valid range in array.");
            }

            int low = index;
            int high = index + count - 1;
            while (low <= high)
            {
                index = low + (high - low >> 1);
                int order = comparer(value, collection[index]);
                if (order == 0)
                {
                    return index;
                }

                if (order > 0)
                {
                    low = index + 1;
                }
                else
                {
                    high = index - 1;
                }
            }

            return ~low;
        }
        
        /// <summary>
        /// The array overload checks the window against array.Length, and elements outside the
        /// window are never compared.
        /// </summary>
        public static int BinarySearch<T>(T[] array, int index, int count, T value, System.Comparison<T> comparer)
        {
            if (array == null)
            {
                throw new System.ArgumentNullException("array");
            }

            if (comparer == null)
            {
                throw new System.ArgumentNullException("comparer");
            }

            if (index < 0)
            {
                throw new System.ArgumentOutOfRangeException("index", "index is less than the lower bound of array.");
            }

            if (count < 0)
            {
                throw new System.ArgumentOutOfRangeException("count", "Value has to be >= 0.");
            }

            if (index > array.Length - count)
            {
                throw new System.ArgumentException("index and count do not specify a valid range in array.");
            }

            int low = index;
            int high = index + count - 1;
            while (low <= high)
            {
                index = low + (high - low >> 1);
                int order = comparer(value, array[index]);
                if (order == 0)
                {
                    return index;
                }

                if (order > 0)
                {
                    low = index + 1;
                }
                else
                {
                    high = index - 1;
                }
            }

            return ~low;
        }

        /// <summary>
        /// Compares key with each element's Key, so the range must be sorted by Key in the
        /// comparer's order. The struct constraint lets array[index].Key be read without boxing the
        /// element.
        /// </summary>
        public static int BinarySearchValueType<T, TKey>(T[] array, int index, int count, TKey key, IComparer<TKey> comparer) where T : struct, IHaveKey<TKey>
        {
            if (array == null)
            {
                throw new System.ArgumentNullException("array");
            }

            if (comparer == null)
            {
                throw new System.ArgumentNullException("comparer");
            }

            if (index < 0)
            {
                throw new System.ArgumentOutOfRangeException("index", "index is less than the lower bound of array.");
            }

            if (count < 0)
            {
                throw new System.ArgumentOutOfRangeException("count", "Value has to be >= 0.");
            }

            if (index > array.Length - count)
            {
                throw new System.ArgumentException("index and count do not specify a valid range in array.");
            }

            int low = index;
            int high = index + count - 1;
            while (low <= high)
            {
                index = low + (high - low >> 1);
                int order = comparer.Compare(key, array[index].Key);
                if (order == 0)
                {
                    return index;
                }

                if (order > 0)
                {
                    low = index + 1;
                }
                else
                {
                    high = index - 1;
                }
            }

            return ~low;
        }
        #endregion
    
    }
}

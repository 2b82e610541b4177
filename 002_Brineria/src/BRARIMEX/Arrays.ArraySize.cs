/*
 * Provides array helpers that treat an array plus a separate element count as a growable list, and
 * a struct that bundles the two. Callers own both the array and the size variable and pass them by
 * ref. Add, AddUnique, every AddRange overload and Insert call GrowPow2 before writing, so the
 * array is replaced with a power-of-two capacity only when the needed count exceeds the current
 * length. Remove, RemoveAt, DeleteAt, RemoveAll and the Bag variants shift or swap elements and
 * reset the freed slots to default. The Clear overloads zero the used prefix, and the ref forms
 * also reset the count.
 */
using System;

using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX
{
    /// <summary>
    /// Pairs an array with the number of its leading elements in use, so the array's Length acts as
    /// capacity and size as the count.
    /// </summary>
    public struct ArraySize<T> : IDisposable
    {
        public T[] array;
        public int size;

        /// <summary>
        /// The default value, with a null array and size 0, handed back when a null array is
        /// converted.
        /// </summary>
        private static readonly ArraySize<T> Null = default(ArraySize<T>);

        /// <summary>
        /// An empty array with size 0.
        /// </summary>
        public static readonly ArraySize<T> Empty = new ArraySize<T> { array = new T[0], size = 0 };

        /// <summary>
        /// Drops the array reference and zeroes the count without clearing the elements, so any
        /// other holder of the same array still sees them.
        /// </summary>
        public void Dispose()
        {
            array = null;
            size = 0;
        }

        /// <summary>
        /// Wraps the given array without copying it and treats every slot as used, so a 3-element
        /// array becomes size 3.
        /// </summary>
        public static implicit operator ArraySize<T>(T[] array)
        {
            if (array == null) return Null;

            return new ArraySize<T>
            {
                array = array,
                size = array.Length
            };
        }
    }

    public static class Arrays
    {
        /// <summary>
        /// Searches array[index .. index+length-1], which must be sorted by comparer. It returns
        /// the match position, or the bitwise complement of the insertion point when there is no
        /// match. For {1,3,5} and value 4: mid 1 holds 3 so lo becomes 2, mid 2 holds 5 so hi
        /// becomes 1, the loop ends and ~2 = -3 is returned. The caller recovers insertion point 2
        /// with ~(-3).
        /// </summary>
        public static int BinarySearch<T>(this T[] array, T value, int index, int length, IComparer<T> comparer)
        {
            if (null == comparer) throw new ArgumentNullException("comparer");
            if (index < 0) throw new ArgumentOutOfRangeException("from", "Value is less than the lower bound of array.");
            if (length < 0) throw new ArgumentOutOfRangeException("to", "Value has to be >= 0.");
            // Written as a subtraction so the check itself does not compute index + length.
            if (array.Length - index < length) throw new ArgumentException("from and to do not specify a valid range in array.");

            int lo = index;
            int hi = index + length - 1;

            while (lo <= hi)
            {
                // (lo + hi) might overflow if lo and hi are both large positive numbers.
                index = lo + ((hi - lo) >> 1);

                int order = comparer.Compare(array[index], value);

                // With duplicates, whichever equal element a midpoint lands on first is returned,
                // not necessarily the lowest one.
                if (order == 0) return index;
                if (order < 0)
                {
                    lo = index + 1;
                }
                else
                {
                    hi = index - 1;
                }
            }

            return ~lo;
        }

        public static void Clear(this Array array)
        {
            if (array == null) return;
            Array.Clear(array, 0, array.Length);
        }

        public static void Clear(this Array array, int size)
        {
            if (array == null || size < 1) return;
            Array.Clear(array, 0, size);
        }
        
        /// <summary>
        /// Resets size to 0 even when the array is null or the count was already zero, so the
        /// caller's list always ends up empty.
        /// </summary>
        public static void Clear(this Array array, ref int size)
        {
            if (array != null && size > 0) Array.Clear(array, 0, size);
            size = 0;
        }

        /// <summary>
        /// Clears the same used prefix of two parallel arrays that share one count, as kept by the
        /// two-array Add.
        /// </summary>
        public static void Clear(this Array array1, Array array2, ref int size)
        {
            if (size > 0)
            {
                if (array1 != null) Array.Clear(array1, 0, size);
                if (array2 != null) Array.Clear(array2, 0, size);
            }
            size = 0;
        }

        public static int IndexOf<T>(this T[] array, T value)
        {
            if (array == null) return -1;
            return Array.IndexOf(array, value, 0, array.Length);
        }

        public static int IndexOf<T>(this T[] array, Func<T, bool> match)
        {
            if (array == null) return -1;

            for (int i = 0, iMax = array.Length; i < iMax; ++i)
            {
                if (match(array[i])) return i;
            }

            return -1;
        }

        public static int IndexOf<T>(this T[] array, T value, IEqualityComparer<T> comparer)
        {
            if (array == null) return -1;

            for (int i = 0, iMax = array.Length; i < iMax; ++i)
            {
                if (comparer.Equals(value, array[i])) return i;
            }

            return -1;
        }

        public static int IndexOf<T>(this T[] array, T value, int index)
        {
            if (array == null) return -1;
            return Array.IndexOf(array, value, index, array.Length - index);
        }

        public static int IndexOf<T>(this T[] array, T value, int index, int count)
        {
            if (array == null) return -1;
            return Array.IndexOf(array, value, index, count);
        }

        public static int IndexOf<T>(this T[] array, T value, int index, int count, IEqualityComparer<T> comparer)
        {
            if (array == null) return -1;

            // i holds the exclusive end index + count while index itself walks forward as the
            // cursor; a count of 0 runs the loop zero times.
            for (int i = index + count; index < i; ++index)
            {
                if (comparer.Equals(value, array[index])) return index;
            }

            return -1;
        }

        /// <summary>
        /// Makes the array exactly capacity slots long, lowering size if it exceeds the new length
        /// and copying only the first size elements. It returns false and changes nothing when the
        /// length already equals capacity.
        /// </summary>
        public static bool Resize<T>(ref T[] array, ref int size, int capacity)
        {
            if (capacity < 0) throw new ArgumentOutOfRangeException("capacity", capacity, null);

            if (array != null && array.Length == capacity) return false;

            if (capacity == 0)
            {
                size = 0;
                // A zero capacity assigns Arrays<T>.Empty instead of allocating a new zero-length
                // array.
                array = Arrays<T>.Empty;
                return true;
            }

            var newArray = new T[capacity];
            if (size > capacity) size = capacity;
            if (size > 0) Array.Copy(array, 0, newArray, 0, size);
            array = newArray;
            return true;
        }
        
        /// <summary>
        /// Grows to exactly capacity and never shrinks; with no used count given, the whole old
        /// length is copied.
        /// </summary>
        public static bool GrowExact<T>(ref T[] array, int capacity)
        {
            if (capacity < 0) throw new ArgumentOutOfRangeException("capacity", capacity, null);

            int currentCapacity = array != null ? array.Length : 0;
            if (capacity <= currentCapacity) return false;

            if (currentCapacity > 0)
            {
                var newArray = new T[capacity];
                Array.Copy(array, 0, newArray, 0, currentCapacity);
                array = newArray;
            }
            else array = new T[capacity];

            return true;
        }

        /// <summary>
        /// Like the other GrowExact, but copies only the first size elements, so with size 0 the
        /// old contents are dropped.
        /// </summary>
        public static bool GrowExact<T>(ref T[] array, int size, int capacity)
        {
            if (capacity < 0) throw new ArgumentOutOfRangeException("capacity", capacity, null);

            if (array != null && capacity <= array.Length) return false;

            if (size > 0)
            {
                var newArray = new T[capacity];
                if (size > 0) Array.Copy(array, 0, newArray, 0, size);
                array = newArray;
            }
            else array = new T[capacity];

            return true;
        }
        
        /// <summary>
        /// Works on an untyped Array and builds the replacement with the same element type through
        /// Array.CreateInstance. A null array throws here because no element type could be read
        /// from it.
        /// </summary>
        public static bool GrowPow2(ref Array array, int size, int capacity)
        {
            if (array == null) throw new ArgumentNullException("array");

            if (capacity < 0) return false;

            if (capacity <= array.Length) return false;
            
            // Requests below 4 are raised to 4 so a small list does not reallocate on each of its
            // first adds.
            if (capacity < 4) capacity = 4;
            else
            {
                // Smearing the highest set bit into every lower bit and adding one gives the next
                // power of two strictly above the request: 5 becomes 7 then 8, while an exact
                // power like 8 becomes 15 then 16.
                capacity |= capacity >> 1;
                capacity |= capacity >> 2;
                capacity |= capacity >> 4;
                capacity |= capacity >> 8;
                capacity |= capacity >> 16;
                capacity += 1;
            }

            if (size > 0)
            {
                var newArray = Array.CreateInstance(array.GetType().GetElementType(), capacity);
                if (size > 0) Array.Copy(array, 0, newArray, 0, size);
                array = newArray;
            }
            else array = Array.CreateInstance(array.GetType().GetElementType(), capacity);

            return true;
        }

        /// <summary>
        /// A negative or already satisfied capacity returns false, so callers can call this before
        /// every write; a null array counts as capacity 0.
        /// </summary>
        public static bool GrowPow2<T>(ref T[] array, int size, int capacity)
        {
            if (capacity < 0) return false;

            if (array != null && capacity <= array.Length) return false;
            
            if (capacity < 4) capacity = 4;
            else
            {
                // Same rounding as the untyped overload, so a request of 9 becomes 15 and then 16.
                capacity |= capacity >> 1;
                capacity |= capacity >> 2;
                capacity |= capacity >> 4;
                capacity |= capacity >> 8;
                capacity |= capacity >> 16;
                capacity += 1;
            }

            // Only the first size elements are carried over into the new array.
            if (size > 0)
            {
                var newArray = new T[capacity];
                if (size > 0) Array.Copy(array, 0, newArray, 0, size);
                array = newArray;
            }
            else array = new T[capacity];

            return true;
        }
        
        public static void Sort<T>(this T[] array)
        {
            if (array == null) return;
            Array.Sort(array, 0, array.Length);
        }

        /// <summary>
        /// Fewer than 2 elements are already in order, so the framework sort is skipped.
        /// </summary>
        public static void Sort<T>(this T[] array, int index, int count)
        {
            if (array == null || count < 2) return;
            Array.Sort(array, index, count);
        }

        public static void Sort<T>(this T[] array, int index, int count, IComparer<T> comparer)
        {
            if (array == null || count < 2) return;
            Array.Sort(array, index, count, comparer);
        }
        
        /// <summary>
        /// Reallocation happens only when size + 1 exceeds the length, so adds starting from a null
        /// array allocate at counts 1, 5 and 9, growing to 4, 8 and 16 slots.
        /// </summary>
        public static void Add<T>(ref T[] array, ref int size, T item)
        {
            GrowPow2(ref array, size, size + 1);
            array[size++] = item;
        }

        /// <summary>
        /// Both arrays are grown against the same count before either is written, which keeps them
        /// index-aligned.
        /// </summary>
        public static void Add<T1, T2>(ref T1[] array1, ref T2[] array2, ref int size, T1 value1, T2 value2)
        {
            GrowPow2(ref array1, size, size + 1);
            GrowPow2(ref array2, size, size + 1);
            array1[size] = value1;
            array2[size] = value2;
            ++size;
        }

        /// <summary>
        /// Scans the used prefix linearly; an item the comparer already finds there leaves the list
        /// unchanged and returns false.
        /// </summary>
        public static bool AddUnique<T>(ref T[] array, ref int size, T item, IEqualityComparer<T> comparer)
        {
            for (int i = 0; i < size; ++i)
            {
                if (comparer.Equals(item, array[i])) return false;
            }

            GrowPow2(ref array, size, size + 1);
            array[size++] = item;
            return true;
        }
        
        public static void AddRange<T>(ref T[] array, ref int size, T[] items)
        {
            if (items == null) return;

            int count = items.Length;
            if (count < 1) return;

            GrowPow2(ref array, size, size + count);
            Array.Copy(items, 0, array, size, count);
            size += count;
        }
        
        public static void AddRange<T>(ref T[] array, ref int size, ICollection<T> items)
        {
            if (items == null) return;

            int count = items.Count;
            if (count < 1) return;

            GrowPow2(ref array, size, size + count);
            // ICollection.CopyTo writes straight into the grown array, starting at the current
            // end.
            items.CopyTo(array, size);
            size += count;
        }

        /// <summary>
        /// Copies only the first count items, so a caller can append another array-plus-size list.
        /// </summary>
        public static void AddRange<T>(ref T[] array, ref int size, T[] items, int count)
        {
            if (count < 1) return;

            GrowPow2(ref array, size, size + count);
            Array.Copy(items, 0, array, size, count);
            size += count;
        }
        
        /// <summary>
        /// Opens a gap of repeat slots at index by shifting the tail right, then fills the gap with
        /// item. For [a,b,c] with index 1 and repeat 2, b and c move to slots 3 and 4, slots 1 and
        /// 2 take item, and size becomes 5. An index equal to size appends.
        /// </summary>
        public static void Insert<T>(ref T[] array, ref int size, int index, T item, int repeat = 1)
        {
            if (index > size) throw new ArgumentOutOfRangeException("index");
            if (repeat < 1) throw new ArgumentOutOfRangeException("count");

            GrowPow2(ref array, size, size + repeat);
            if (index < size) Array.Copy(array, index, array, index + repeat, size - index);
            for (int i = 0; i < repeat; ++i) array[index + i] = item;
            size += repeat;
        }

        /// <summary>
        /// Removes the first equal element within the used prefix and keeps the order of the rest.
        /// </summary>
        public static bool Remove<T>(this T[] array, ref int size, T item)
        {
            int index = Array.IndexOf(array, item, 0, size);
            if (index < 0) return false;
            // The prefix decrement makes size the new count. Elements after index slide left by
            // one, and the vacated last slot is reset so it keeps no stale reference.
            if (index < --size) Array.Copy(array, index + 1, array, index, size - index);
            array[size] = default(T);
            return true;
        }

        /// <summary>
        /// Same shift-left removal as Remove but at a known position, returning the removed
        /// element; DeleteAt does the same without returning it.
        /// </summary>
        public static T RemoveAt<T>(this T[] array, ref int size, int index)
        {
            T item = array[index];
            if (index < --size) Array.Copy(array, index + 1, array, index, size - index);
            array[size] = default(T);
            return item;
        }

        public static void DeleteAt<T>(this T[] array, ref int size, int index)
        {
            if (index < --size) Array.Copy(array, index + 1, array, index, size - index);
            array[size] = default(T);
        }

        /// <summary>
        /// Compacts in place with a read cursor and a write cursor, keeping survivors in order. For
        /// [a,x,b,x,x,c] removing x: outIndex stops at 1, b is copied to 1, the x at 3 and 4 are
        /// skipped, and c is copied to 2. Slots 3 to 5 are then cleared, size becomes 3 and 3 is
        /// returned.
        /// </summary>
        public static int RemoveAll<T>(this T[] array, ref int size, T item, IEqualityComparer<T> comparer)
        {
            // A null comparer removes nothing and returns 0.
            if (comparer == null) return 0;

            int outIndex = 0;
            while (outIndex < size && !comparer.Equals(item, array[outIndex])) ++outIndex;

            // With no match the array and size are left untouched.
            if (outIndex >= size) return 0;

            int inIndex = outIndex + 1;

            while (inIndex < size)
            {
                while (inIndex < size && comparer.Equals(item, array[inIndex])) ++inIndex;

                if (inIndex < size) array[outIndex++] = array[inIndex++];
            }

            Array.Clear(array, outIndex, size - outIndex);
            int removed = size - outIndex;
            size = outIndex;
            return removed;
        }

        /// <summary>
        /// Moves the last element into the removed slot instead of shifting, so removal takes
        /// constant time but element order is not kept.
        /// </summary>
        public static T BagRemoveAt<T>(this T[] array, ref int size, int index)
        {
            T item = array[index];
            array[index] = array[--size];
            array[size] = default(T);
            return item;
        }

        public static void BagDeleteAt<T>(this T[] array, ref int size, int index)
        {
            array[index] = array[--size];
            array[size] = default(T);
        }
        
        /// <summary>
        /// A null or empty collection yields Arrays&lt;T&gt;.Empty rather than a new array.
        /// </summary>
        public static T[] ToArray<T>(this ICollection<T> items)
        {
            if (items == null) return Arrays<T>.Empty;

            int count = items.Count;
            if (count < 1) return Arrays<T>.Empty;

            var array = new T[count];
            items.CopyTo(array, 0);
            return array;
        }

        private static uint NextPow2(uint x)
        {
            x |= x >> 1;
            x |= x >> 2;
            x |= x >> 4;
            x |= x >> 8;
            x |= x >> 16;
            return x + 1;
        }
    }
}

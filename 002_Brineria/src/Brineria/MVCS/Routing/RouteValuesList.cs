/*
 * Stores route values as two parallel arrays of keys and values, searched linearly by hash and
 * then by string, and grown to powers of two. A value whose IsEmpty is true removes an existing
 * key, and a value without HasValue is never added. Removal moves the last entry into the gap, so
 * entry order is not stable. Lists handed out by Get and all key enumerators come from static
 * pools and are reused after Dispose, so they should not be touched afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
    public class RouteValuesList :
        IDisposable,
        IEnumerable,
        ICloneable,
        IEnumerable<RouteKey>,
        ICloneable<RouteValuesList>,
        IRouteValues
    {
        /// <summary>
        /// Pooled variant handed out by Get. Dispose clears it and pushes it back onto the pool
        /// only when reusable is set, which Get does for instances it pops from the pool.
        /// </summary>
        private sealed class RouteValuesListOfCache : RouteValuesList
        {
            public bool reusable;

            public override void Dispose()
            {
                base.Dispose();
                if (reusable)
                    cache.Push(this);
                reusable = false;
            }
        }

        private class KeyEnumerator :
            IDisposable,
            IEnumerator,
            IEnumerator<RouteKey>
        {
            /// <summary>
            /// Static pool of enumerators shared by every list.
            /// </summary>
            private static readonly Stack cache = new Stack();
            public static KeyEnumerator Get(RouteValuesList source)
            {
                var result = cache.Count > 0 ? cache.Pop() as KeyEnumerator : new KeyEnumerator();
                result._source = source;
                result._index = 0;
                return result;
            }

            /// <summary>
            /// An _index of int.MinValue marks an enumerator sitting in the pool. In that state
            /// every member except Dispose throws InvalidProgramException.
            /// </summary>
            private int _index;
            private RouteValuesList _source;
            private RouteKey _key;
            
            public RouteKey Current
            {
                get
                {
                    if (_index == int.MinValue)
                        throw new InvalidProgramException();
                    return _key;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    if (_index == int.MinValue)
                        throw new InvalidProgramException();
                    return _key;
                }
            }

            public bool MoveNext()
            {
                if (_index == int.MinValue)
                    throw new InvalidProgramException();
                _key = default(RouteKey);
                // Enumeration reads the live size and arrays, so adding or removing keys while
                // enumerating changes what is returned.
                if (_index >= _source.size)
                    return false;
                _key = _source.keys[_index++];
                return true;
            }

            public void Reset()
            {
                if (_index == int.MinValue)
                    throw new InvalidProgramException();
                _index = 0;
            }

            public void Dispose()
            {
                _source = null;
                // A second Dispose returns early, so each enumerator is pushed onto the pool at
                // most once per Get.
                if (_index == int.MinValue)
                    return;
                Reset();
                _index = int.MinValue;
                cache.Push(this);
            }
        }
        
        /// <summary>
        /// Pool of lists for Get, shared by the whole process through a static field.
        /// </summary>
        private static readonly Stack cache = new Stack();
        public static readonly RouteKey[] EmptyKeys = new RouteKey[0];
        public static readonly PackValue[] EmptyValues = new PackValue[0];

        /// <summary>
        /// Only the first size slots of keys and values hold entries; capacity is the array length
        /// after the last grow or resize.
        /// </summary>
        protected int size;
        protected int capacity;
        /// <summary>
        /// Public, and read in place by RouteValuesExtensions.ToTextDictionary.
        /// </summary>
        public RouteKey[] keys;
        public PackValue[] values;
        
        System.Collections.Generic.IEnumerator<RouteKey> System.Collections.Generic.IEnumerable<RouteKey>.GetEnumerator()
        {
            return KeyEnumerator.Get(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return KeyEnumerator.Get(this);
        }
        
        object ICloneable.Clone()
        {
            return Clone();
        }

        public static RouteValuesList Get()
        {
            if (cache.Count < 1)
                return new RouteValuesListOfCache();
            var result = cache.Pop() as RouteValuesListOfCache;
            result.reusable = true;
            return result;
        }

        public int Count { get { return size; } }

        public bool IsReadOnly { get { return false; } }
        
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerable<RouteKey> Keys { get { return this; } }

        public PackValue this[RouteKey key]
        {
            // Throws IndexOutOfRangeException for a missing key, since IndexOfKey returns -1; Get
            // is the non-throwing lookup.
            get { return values[IndexOfKey(key)]; }
            set { Set(key, value, true); }
        }

        public bool Has(RouteKey key)
        {
            return IndexOfKey(key) >= 0;
        }

        public bool Get(RouteKey key, out PackValue value)
        {
            var index = IndexOfKey(key);
            if (index < 0)
            {
                value = default(PackValue);
                return false;
            }
            
            value = values[index];
            return true;
        }

        public void Add(RouteKey key, PackValue value)
        {
            Set(key, value, false);
        }

        /// <summary>
        /// With overwrite off, an existing key throws ArgumentException. An existing key given an
        /// empty value is removed instead of stored. A new key is appended only when the value
        /// HasValue, so setting an empty value for an absent key does nothing.
        /// </summary>
        public void Set(RouteKey key, PackValue value, bool overwrite)
        {
            var index = IndexOfKey(key);
            if (!overwrite && index >= 0)
                throw new ArgumentException("Value with same key already exist! Key: " + (string)key);
            if (index >=0)
            {
                if (value.IsEmpty)
                {
                    RemoveAt(index);
                }
                else
                {
                    values[index] = value;
                }
            }
            else if (value.HasValue)
            {
                // Example: with size 4 and capacity 4, GrowPow2(5) turns 5 into 7 and adds 1,
                // giving capacity 8.
                if (capacity <= size)
                    GrowPow2(size + 1);
                keys[size] = key;
                values[size] = value;
                ++size;
            }
        }

        public bool Remove(RouteKey key)
        {
            var index = IndexOfKey(key);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void Replace(RouteKey[] kBuffer, PackValue[] vBuffer, int offset, int count)
        {
            // The count entries from the buffers, starting at offset, become the whole content in
            // buffer order. The arrays grow first when capacity is too small.
            if (size > 1)
            {
                Array.Clear(keys, 0, size);
                Array.Clear(values, 0, size);
            }
            if (capacity < count)
                GrowPow2(count);
            if (count > 0)
            {
                Array.Copy(kBuffer, offset, keys, 0, count);
                Array.Copy(vBuffer, offset, values, 0, count);
            }
            size = count;
        }

        public void CopyKeysTo(RouteKey[] buffer, int offset)
        {
            Array.Copy(keys, 0, buffer, offset, size);
        }
        
        public void CopyValuesTo(PackValue[] buffer, int offset)
        {
            Array.Copy(values, 0, buffer, offset, size);
        }

        /// <summary>
        /// Overwrite replaces values for keys other already has, and Union fills only the keys
        /// other lacks. Add passes overwrite false, which makes a RouteValuesList target throw on
        /// the first key it already holds.
        /// </summary>
        public void CopyTo(IRouteValues other, RouteValuesCopyPolicy policy)
        {
            switch (policy)
            {
                case RouteValuesCopyPolicy.Overwrite:
                    for (int i = 0; i < size; i++)
                        other.Set(keys[i], values[i], true);
                    break;
                case RouteValuesCopyPolicy.Add:
                    for (int i = 0; i < size; i++)
                        other.Set(keys[i], values[i], false);
                    break;
                case RouteValuesCopyPolicy.Union:
                    for (int i = 0; i < size; i++)
                        if (!other.Has(keys[i]))
                            other.Set(keys[i], values[i], true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("policy");
            }
        }

        /// <summary>
        /// The copy is a plain RouteValuesList with exactly size slots, so disposing it only clears
        /// it and never returns it to the pool.
        /// </summary>
        public RouteValuesList Clone()
        {
            var result = new RouteValuesList();
            if (size < 1)
                return result;
            result.Resize(size);
            Array.Copy(keys, 0, result.keys, 0, size);
            Array.Copy(values, 0, result.values, 0, size);
            result.size = size;
            return result;
        }

        public void Clear()
        {
            if (size < 1)
                return;
            Array.Clear(keys, 0, size);
            Array.Clear(values, 0, size);
            size = 0;
        }

        /// <summary>
        /// Shrinks the arrays to exactly size slots, sharing the static empty arrays when there are
        /// no entries.
        /// </summary>
        public void TrimExcess()
        {
            if (capacity == size)
                return;
            if (size > 0)
            {
                var localKeys = new RouteKey[size];
                Array.Copy(keys, 0, localKeys, 0, size);
                keys = localKeys;
                var localValues = new PackValue[size];
                Array.Copy(values, 0, localValues, 0, size);
                values = localValues;
            }
            else
            {
                keys = EmptyKeys;
                values = EmptyValues;
            }
            capacity = size;
        }

        public virtual void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Moves the last entry into the removed slot and clears the old last slot, which changes
        /// entry order.
        /// </summary>
        protected void RemoveAt(int index)
        {
            --size;
            keys[index] = keys[size];
            values[index] = values[size];
            keys[size] = default(RouteKey);
            values[size] = default(PackValue);
        }

        /// <summary>
        /// Sets every bit below the highest set bit and adds 1, giving the smallest power of two
        /// above next: 5 gives 8, 8 gives 16, and 1 gives 2. Existing entries are then copied into
        /// the new arrays.
        /// </summary>
        protected void GrowPow2(int next)
        {
            capacity = next;
            capacity |= capacity >> 1;
            capacity |= capacity >> 2;
            capacity |= capacity >> 4;
            capacity |= capacity >> 8;
            capacity |= capacity >> 16;
            capacity = capacity + 1;
            var localKeys = capacity > 0 ? new RouteKey[capacity] : EmptyKeys;
            if (size > 0)
                Array.Copy(keys, 0, localKeys, 0, size);
            keys = localKeys;
            var localValues = capacity > 0 ? new PackValue[capacity] : EmptyValues;
            if (size > 0)
                Array.Copy(values, 0, localValues, 0, size);
            values = localValues;
        }

        /// <summary>
        /// Sets capacity to exactly next, cutting size down when the entries no longer fit. Clone
        /// uses it to size the copy.
        /// </summary>
        protected void Resize(int next)
        {
            if (capacity == next)
                return;
            capacity = next;
            if (size > capacity)
                size = capacity;
            var localKeys = capacity > 0 ? new RouteKey[capacity] : EmptyKeys;
            if (size > 0)
                Array.Copy(keys, 0, localKeys, 0, size);
            keys = localKeys;
            var localValues = capacity > 0 ? new PackValue[capacity] : EmptyValues;
            if (size > 0)
                Array.Copy(values, 0, localValues, 0, size);
            values = localValues;
        }

        /// <summary>
        /// Linear scan that compares the cached hash before the string, so most mismatches cost one
        /// int comparison.
        /// </summary>
        protected int IndexOfKey(RouteKey key)
        {
            for (int i = 0; i < size; i++)
            {
                if (keys[i].key != key.key)
                    continue;
                if (keys[i].value != key.value)
                    continue;
                return i;
            }
            return -1;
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

/*
 * Presents an ordered list of read-only route value sets as one read-only set. Lookups ask each
 * set in list order and return the first hit, so earlier sets shadow later ones. Count, key
 * enumeration and the copy methods visit every set, so shadowed duplicates are included. The key
 * enumerator chains the enumerators of the inner sets and is pooled, with Dispose returning it to
 * a static stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.MVCS.Routing
{
    public class RouteValuesReadOnlySequence :
        IDisposable,
        IEnumerable,
        IEnumerable<RouteKey>,
        IRouteValuesReadOnly
    {
        private class KeyEnumerator :
            System.IDisposable,
            System.Collections.IEnumerator,
            System.Collections.Generic.IEnumerator<RouteKey>
        {
            private static readonly System.Collections.Stack cache = new System.Collections.Stack();
            
            /// <summary>
            /// Pops a pooled enumerator or makes a new one, then points it at the source's item
            /// list and its first set.
            /// </summary>
            public static KeyEnumerator Get(RouteValuesReadOnlySequence source)
            {
                var result = cache.Count > 0 ? cache.Pop() as KeyEnumerator : new KeyEnumerator();
                result._items = source.items;
                result._index = 0;
                return result;
            }

            /// <summary>
            /// _index is the next inner set to open, and int.MinValue marks an enumerator in the
            /// pool, where every member except Dispose throws.
            /// </summary>
            private int _index;
            /// <summary>
            /// Holds the current set's Keys and the enumerator open on them; both are null between
            /// sets.
            /// </summary>
            private IEnumerable<RouteKey> _enumerable;
            private System.Collections.Generic.IEnumerator<RouteKey> _enumerator;
            private DynamicArray<IRouteValuesReadOnly> _items;

            public RouteKey Current
            {
                get
                {
                    if (_index == int.MinValue)
                        throw new System.InvalidProgramException();
                    return _enumerator.Current;
                }
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    if (_index == int.MinValue)
                        throw new System.InvalidProgramException();
                    return _enumerator.Current;
                }
            }

            public bool MoveNext()
            {
                if (_index == int.MinValue)
                    throw new System.InvalidProgramException();
                // Drains the open inner enumerator and disposes it when exhausted, then opens the
                // next set that has at least one entry. Empty sets are skipped without creating an
                // enumerator. With sets of 0, 2 and 1 entries it yields the second set's 2 keys,
                // then the third set's key, then false.
                while (true)
                {
                    if (_enumerator != null)
                    {
                        if (_enumerator.MoveNext())
                            return true;
                        _enumerator.Dispose();
                        _enumerator = null;
                        _enumerable = null;
                    }

                    if (_index >= _items.size)
                        return false;
                    var values = _items.array[_index++];
                    if (values.Count < 1)
                        continue;
                    
                    _enumerable = values.Keys;
                    _enumerator = _enumerable.GetEnumerator();
                }
            }

            public void Reset()
            {
                if (_index == int.MinValue)
                    throw new System.InvalidProgramException();
                if (_enumerator != null)
                    _enumerator.Dispose();
                _enumerator = null;
                _enumerable = null;
                _index = 0;
            }

            public void Dispose()
            {
                // Releases the inner enumerator even when this one is already pooled, then pushes
                // itself back onto the pool once.
                Disposer.Dispose(_enumerator);
                _enumerator = null;
                _items = null;
                _enumerable = null;
                if (_index == int.MinValue)
                    return;
                Reset();
                _index = int.MinValue;
                cache.Push(this);
            }
        }

        /// <summary>
        /// Sets in lookup order; earlier entries win in Get, Has and the indexer.
        /// </summary>
        public readonly DynamicArray<IRouteValuesReadOnly> items;

        public RouteValuesReadOnlySequence()
        {
            items = new DynamicArray<IRouteValuesReadOnly>();
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return KeyEnumerator.Get(this);
        }

        public int Count
        {
            get
            {
                // Sums the counts of all sets, so a key present in two sets counts twice.
                int size = 0;
                for (int i = 0; i < items.size; ++i)
                    size = size + items.array[i].Count;
                return size;
            }
        }

        public bool IsReadOnly { get { return true; } }

        public IEnumerable<RouteKey> Keys { get { return this; } }

        public BRARIMEX.Runtime.Serialization.PackValue this[RouteKey key]
        {
            get
            {
                BRARIMEX.Runtime.Serialization.PackValue result;
                for (int i = 0; i < items.size; ++i)
                    if (items.array[i].Get(key, out result))
                        return result;
                // A key found in no set gives a default PackValue rather than throwing.
                return default(BRARIMEX.Runtime.Serialization.PackValue);
            }
        }
        
        public bool Has(RouteKey key)
        {
            for (int i = 0; i < items.size; ++i)
                if(items.array[i].Has(key))
                    return true;
            return false;
        }

        public bool Get(RouteKey key, out BRARIMEX.Runtime.Serialization.PackValue value)
        {
            for (int i = 0; i < items.size; ++i)
                if (items.array[i].Get(key, out value))
                    return true;
            value = default(BRARIMEX.Runtime.Serialization.PackValue);
            return false;
        }

        /// <summary>
        /// Each set copies in list order with the same policy, so under Overwrite the values from
        /// later sets replace those from earlier ones in other.
        /// </summary>
        public void CopyTo(IRouteValues other, RouteValuesCopyPolicy policy)
        {
            for (int i = 0; i < items.size; ++i)
                items.array[i].CopyTo(other, policy);
        }
        
        /// <summary>
        /// Writes each set's keys back to back from offset, so buffer must hold Count entries past
        /// offset.
        /// </summary>
        public void CopyKeysTo(RouteKey[] buffer, int offset)
        {
            for (int i = 0; i < items.size; ++i)
            {
                var values = items.array[i];
                int count = values.Count;
                if (count < 1)
                    continue;
                values.CopyKeysTo(buffer, offset);
                offset += count;
            }
        }
        
        public void CopyValuesTo(BRARIMEX.Runtime.Serialization.PackValue[] buffer, int offset)
        {
            for (int i = 0; i < items.size; ++i)
            {
                var values = items.array[i];
                int count = values.Count;
                if (count < 1)
                    continue;
                values.CopyValuesTo(buffer, offset);
                offset += count;
            }
        }

        /// <summary>
        /// Empties the item list; the sets themselves are not disposed here.
        /// </summary>
        public void Dispose()
        {
            items.Clear();
        }
        
        public System.Collections.Generic.IEnumerator<RouteKey> GetEnumerator()
        {
            return KeyEnumerator.Get(this);
        }
    }
}

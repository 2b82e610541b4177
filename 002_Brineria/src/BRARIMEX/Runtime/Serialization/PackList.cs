/*
 * Stores pack entries in two parallel arrays of keys and values, where the first size slots are in
 * use, and finds keys by a linear scan. Writing an empty value removes its key, and a removal
 * moves the last entry into the gap. Growth raises capacity to a power of two. Static Get hands
 * out PackListOfCache instances, which push themselves onto a shared stack when disposed, and
 * Get(int) searches that stack for a fitting capacity. Key enumeration likewise reuses pooled
 * enumerators, which return to their own stack on Dispose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Serialization;

namespace BRARIMEX.Runtime.Serialization
{
    public class PackList : 
        IDisposable, 
        IEnumerable, 
        IEnumerable<PackKey>, 
        IPackObject,
        IPackInfo,
        IPackReadOnly,
        IPackWriteOnly
    {
        /// <summary>
        /// Slots 0..size-1 of keys and values hold entries; the slots from size up to capacity hold
        /// default values.
        /// </summary>
        protected int size;
        /// <summary>
        /// Length the arrays are treated as having; Write grows them when size reaches it.
        /// </summary>
        protected int capacity;
        
        /// <summary>
        /// Public arrays; only the first size slots hold entries.
        /// </summary>
        public PackKey[]   keys;
        public PackValue[] values;

        public PackList()
        {
            // Starts on the shared zero-length arrays with capacity 0, so the first Write
            // allocates.
            keys   = EmptyKeys;
            values = EmptyValues;
        }

        public PackList( int capacity )
        {
            if ( capacity < 0 )
                return;
            this.capacity = capacity;

            // A capacity of 0 reuses the shared empty arrays instead of allocating.
            if ( capacity < 1 )
            {
                keys   = EmptyKeys;
                values = EmptyValues;            
            }
            else
            {
                keys   = new PackKey[capacity];
                values = new PackValue[capacity];                
            }
        }
        
        /// <summary>
        /// Shared zero-length arrays; no list writes into them, because capacity stays 0 until
        /// GrowPow2 replaces them.
        /// </summary>
        public static readonly PackKey[]   EmptyKeys   = new PackKey[0];
        public static readonly PackValue[] EmptyValues = new PackValue[0];

        /// <summary>
        /// cache holds disposed pooled lists. parkedCache is scratch space while GetWithCapacity sorts
        /// through them.
        /// </summary>
        private static readonly Stack cache  = new Stack();
        private static readonly Stack parkedCache = new Stack();
        
        #region IEnumerator

        IEnumerator<PackKey> IEnumerable<PackKey>.GetEnumerator()
        {
            // Each call takes an enumerator from the pool; foreach disposes it, which pushes it
            // back.
            return KeyEnumerator.Get( this );
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            return KeyEnumerator.Get( this );
        }

        public static PackList Get()
        {
            // Reuses the most recently disposed pooled list, which Dispose already cleared, or
            // makes a new one when the pool is empty.
            if ( cache.Count < 1 )
                return new PackListOfCache();
            
            var pack = (PackListOfCache)cache.Pop();
            // Marks the list as out of the pool so that its next Dispose pushes it back.
            pack.inCache = false;
            return pack;
        }
        
        public static PackList Get( int capacity )
        {
            if ( cache.Count < 1 )
                return new PackListOfCache();
            
            // Falls back to a new list of the requested capacity when no pooled list is chosen.
            var pack = GetWithCapacity( capacity ) ?? new PackListOfCache( capacity );
            pack.inCache = false;
            return pack;
        }
        
        private class KeyEnumerator : IEnumerator<PackKey>
        {
            /// <summary>
            /// Next slot to read; int.MinValue marks a disposed enumerator, and every member except
            /// Dispose throws in that state.
            /// </summary>
            private int _index = 0;
            private PackKey _key = new PackKey();
            private PackList _pack;
            /// <summary>
            /// Pool of enumerators shared by all lists, separate from the list pool.
            /// </summary>
            private static readonly Stack cache = new Stack();
            
            public KeyEnumerator() {}

            object IEnumerator.Current
            {
                get
                {
                    if ( _index == int.MinValue )
                        throw new InvalidProgramException();
                
                    return _key;
                }
            }

            public static KeyEnumerator Get( PackList pack )
            {
                KeyEnumerator e;
                if ( cache.Count > 0 )
                {
                    e = (KeyEnumerator)cache.Pop();
                }
                else
                {
                    e = new KeyEnumerator();
                }

                // Binds the enumerator to the list and restarts it at the first slot.
                e._pack = pack;
                e._index = 0;
                return e;
            }
            
            public PackKey Current
            {
                get
                {
                    if ( _index == int.MinValue )
                        throw new InvalidProgramException();
                
                    return _key;
                }
            }

            public bool MoveNext()
            {
                if ( _index == int.MinValue )
                    throw new InvalidProgramException();
                
                // Current reads as Null once enumeration has run past the end.
                _key = PackKey.Null;
                // Reads size on every step, so writes made during enumeration change what is seen;
                // a removal moves the last key into the removed slot.
                if ( _index >= _pack.size )
                    return false;
                _key = _pack.keys[_index++];
                return true;
            }

            public void Reset()
            {
                if ( _index == int.MinValue )
                    throw new InvalidProgramException();
            
                _index = 0;
            }

            public void Dispose()
            {
                // Drops the list reference and pushes to the pool only once: a second Dispose sees
                // int.MinValue and returns.
                _pack = null;
                if ( _index == int.MinValue )
                    return;
                Reset();
                _index = int.MinValue;
                cache.Push( this );
            }
        }
        
        #endregion

        #region IPackReadOnly

        public int Count
        {
            get { return size; }
        }

        public IEnumerable<PackKey> Keys
        {
            // The list itself enumerates its keys, and each enumeration uses a pooled enumerator.
            get { return this; }
        }

        public PackValue this[PackKey key]
        {
            get
            {
                PackValue value;
                // A missing key yields a default PackValue.
                TryGetValue( key, out value );
                return value;
            }
            // Indexer writes overwrite existing keys, and assigning an empty value removes the
            // key.
            set { Write( key, value, true ); }
        }
        
        public bool ContainsKey( PackKey key )
        {
            return IndexOfKey( key ) >= 0;
        }

        public bool TryGetValue( PackKey key, out PackValue value )
        {
            int i = IndexOfKey( key );

            if ( i < 0 )
            {
                value = new PackValue();
                return false;
            }

            value = values[i];
            return true;
        }

        public void GetByIndex( int index, out PackKey key, out PackValue value )
        {
            if ( index < 0 )
                throw new ArgumentOutOfRangeException( "index" );
            if ( index >= size )
                throw new ArgumentOutOfRangeException( "index" );

            key   = keys[index];
            value = values[index];
        }

        #endregion
        
        #region IPackWriteOnly

        /// <summary>
        /// Null names are rejected, and an empty value removes the key instead of storing it. With
        /// overwrite false an existing key throws; otherwise the value is replaced in place, or a
        /// new key is appended at index size.
        /// </summary>
        public void Write( PackKey key, PackValue value, bool overwrite )
        {
            if ( key.name == null )
                throw new ArgumentException( "Key can't be null!", "key" );

            if ( value.IsEmpty )
            {
                Remove( key );
                return;
            }
            
            int i = IndexOfKey( key );
            if ( (!overwrite) && (i >= 0) )
                throw new ArgumentException( "Value with same key already exist! Key: " + (string)key );

            if ( i >= 0 )
            {
                values[i] = value;
            }
            else
            {
                // Example: with size 4 and capacity 4, GrowPow2(5) sets capacity to 8; on an empty
                // list, GrowPow2(1) sets capacity to 2.
                if ( capacity <= size )
                    GrowPow2( (uint)size + 1 );

                keys[size] = key;
                values[size] = value;
                size++;
            }
        }

        #endregion
        
        #region Mutable Methods
        
        public bool Remove( PackKey key )
        {
            int i = IndexOfKey( key );
            if ( i < 0 )
                return false;

            //NOTE: We don't preserver ordering but it is faster!
            size--;
            // Fills the gap with the last entry and clears the old last slot, so no stale entry
            // stays beyond size.
            keys[i]   = keys[size];
            values[i] = values[size];
            keys[size]   = new PackKey();
            values[size] = new PackValue();

            return true;
        }

        public void TrimExcess()
        {
            // Shrinks the arrays to exactly size entries, or back to the shared empty arrays when
            // the list is empty.
            if ( capacity == size )
                return;

            if ( size > 0 )
            {
                var newKeys = new PackKey[size];
                Array.Copy( keys, 0, newKeys, 0, size );
                keys = newKeys;

                var newValues = new PackValue[size];
                Array.Copy( values, 0, newValues, 0, size );
                values = newValues;
            }
            else
            {
                this.keys   = EmptyKeys;
                this.values = EmptyValues;
            }

            capacity = size;
        }

        /// <summary>
        /// Appends the used keys to the given list without clearing it first.
        /// </summary>
        public void CopyKeysTo( IList<PackKey> keys )
        {
            for ( int i=0; i<size; ++i )
                keys.Add( this.keys[i] );
        }
        
        /// <summary>
        /// The target must have room for size keys starting at offset, or Array.Copy throws.
        /// </summary>
        public void CopyKeysTo( PackKey[] keys, int offset )
        {
            if ( size > 0 )
                Array.Copy( this.keys, 0, keys, offset, size );
        }

        #endregion
        
        #region IDisposable

        public void Clear()
        {
            if ( size < 1 )
                return;
            
            // Clears only the used slots; capacity and the arrays are kept for reuse.
            Array.Clear( keys, 0, size );
            Array.Clear( values, 0, size );
            this.size = 0;
        }
        
        public virtual void Dispose()
        {
            // Calls Free on each stored value before clearing the slots; capacity is kept.
            for ( int i=0; i<size; ++i )
            {
                values[i].Free();
            }
            Clear();
        }

        #endregion
        
        #region Optimized Search Methods

        protected int IndexOfKey( PackKey key )
        {
            for ( int i=0; i<size; ++i )
            {
                // Compares the integer hash first and checks the name only when the hashes match,
                // because different names can share a hash.
                if ( keys[i].key != key.key )
                    continue;
                
                if ( keys[i].name != key.name ) //NOTE: Hash coll check
                    continue;

                return i;
            }
            return -1;
        }

        #endregion
        #region Capacity

        /// <summary>
        /// Allocates arrays at the power of two that NextPow2 returns, capped at Int32.MaxValue,
        /// and copies the used entries over.
        /// </summary>
        protected void GrowPow2( uint next )
        {
            next = NextPow2( next );
            capacity = (int)(next < Int32.MaxValue ? next : Int32.MaxValue);
            
            var newKeys = new PackKey[capacity];
            if ( size > 0 )
                Array.Copy( keys, 0, newKeys, 0, size );
            keys = newKeys;
            
            var newValues = new PackValue[capacity];
            if ( size > 0 )
                Array.Copy( values, 0, newValues, 0, size );
            values = newValues;
        }

        private static uint NextPow2( uint x )
        {
            // Spreads the highest set bit into all lower bits, then adds one, giving the smallest
            // power of two strictly greater than x: 5 becomes 7 and then 8, and 4 also becomes 7
            // and then 8.
            x |= x >> 1;
            x |= x >> 2;
            x |= x >> 4;
            x |= x >> 8;
            x |= x >> 16;
            return x + 1;
        }
        #endregion
        #region PackList Cache

        /// <summary>
        /// Pooled variant handed out by Get; its Dispose clears it and pushes it onto the shared
        /// stack.
        /// </summary>
        private sealed class PackListOfCache : PackList
        {
            public bool inCache;

            public PackListOfCache()
            {}

            public PackListOfCache( int capacity ) : base( capacity )
            {}

            public override void Dispose()
            {
                base.Dispose();
                
                // inCache stops a second Dispose from pushing the same list twice.
                if ( inCache )
                    return;
                cache.Push( this );
                inCache = true;
            }
        }
        
        /// <summary>
        /// Prefers a pooled list whose capacity equals the request, otherwise the smallest larger
        /// one. Smaller ones are parked in parkedCache and pushed back by OptimzeCache. Returns null if
        /// none fits.
        /// </summary>
        private static PackListOfCache GetWithCapacity( int capacity )
        {
            PackListOfCache pack = null;
            while ( cache.Count > 1 )
            {
                var e = (PackListOfCache)cache.Pop();
                if ( e.capacity < capacity )
                {
                    parkedCache.Push( e );
                }
                else if ( e.capacity == capacity )
                {
                    pack = e;
                    break;
                }
                else if ( pack == null )
                {
                    pack = e;
                }
                else if ( e.capacity < pack.capacity )
                {
                    parkedCache.Push( pack );
                    pack = e;
                }                
            }
            
            // Returns the parked lists to the pool whether or not a list was found.
            OptimzeCache();
            return pack;
        }
        
        private static void OptimzeCache()
        {
            // Empties parkedCache onto cache.
            for ( int i = parkedCache.Count; i > 0; --i )
            {
                cache.Push( parkedCache.Pop() );
            }
        }

        #endregion
    }
    
    /// <summary>
    /// Wraps one PackValueType, with shared instances for common primitive kinds; Equals is not
    /// overridden, so two instances compare by reference.
    /// </summary>
    public sealed class PackTypeRef
    {
        public readonly PackValueType type;
        
        public PackTypeRef( PackValueType type ) 
        {
            this.type = type;
        }

        public static readonly PackTypeRef Bool     = new PackTypeRef( PackValueType.Bool );
        public static readonly PackTypeRef Byte     = new PackTypeRef( PackValueType.UInt8 );
        public static readonly PackTypeRef Char     = new PackTypeRef( PackValueType.Char );
        public static readonly PackTypeRef Int32    = new PackTypeRef( PackValueType.Int32 );
        public static readonly PackTypeRef Int64    = new PackTypeRef( PackValueType.Int64 );
        public static readonly PackTypeRef UInt32   = new PackTypeRef( PackValueType.UInt32 );
        public static readonly PackTypeRef UInt64   = new PackTypeRef( PackValueType.UInt64 );
        public static readonly PackTypeRef Float    = new PackTypeRef( PackValueType.Single );
        public static readonly PackTypeRef Double   = new PackTypeRef( PackValueType.Double );
        public static readonly PackTypeRef DateTime = new PackTypeRef( PackValueType.DateTime );

        public override string ToString()
        { 
            // Prints the enum member name.
            return type.ToString(); 
        }
    }
}

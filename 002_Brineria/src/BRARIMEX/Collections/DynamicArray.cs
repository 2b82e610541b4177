/*
 * A growable list of T kept as a backing array plus a separate count: only the first size slots
 * are live and the rest is spare capacity. Every growing call asks Arrays.GrowPow2 for room,
 * passing the current count and the count needed. Removing one element shifts the tail left and
 * resets the freed slot to default. Instances can come from a shared pool through Get and go back
 * on Dispose, and OnReturn empties them for reuse. Both array and size are public, so callers and
 * the extension methods can change them directly.
 */
namespace BRARIMEX.Collections
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Implements the generic and non-generic list interfaces. The non-generic members cast object
    /// arguments to T and call the typed methods, and INativePoolObject.OnReturn empties the
    /// instance for reuse.
    /// </summary>
    public class DynamicArray<T>: IDisposable, IList, ICollection, IEnumerable<T>, INativePoolObject, IList<T>
    {
        /// <summary>
        /// Type information for T, filled once in the static constructor. Clear and OnReturn read
        /// RequireToClearArray from it, and RemoveNulls reads isValueType.
        /// </summary>
        public static readonly TypeMeta ElementType;

        /// <summary>
        /// Shared pool for this closed type. Get takes instances from it, and Dispose hands back
        /// only those that came from Get.
        /// </summary>
        public static readonly NativeObjectPool<DynamicArray<T>> Lazy;

        /// <summary>
        /// Backing storage, where only indices below size hold live elements. It starts as the
        /// shared empty array. GrowPow2 receives it by reference and may replace it, so a reference
        /// taken before a growing call may no longer be the storage afterwards.
        /// </summary>
        public T[] array = Arrays<T>.Empty;
        
        
        /// <summary>
        /// Pool state marker: 0 for an instance made with new, 1 after Get handed it out, and 2
        /// once Dispose has returned it to Lazy. Only 1 makes Dispose return the instance.
        /// </summary>
        private byte _reusable;

        /// <summary>
        /// Created on the first AsReadOnly call and handed out again on every later call.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<T> _readOnly;

        /// <summary>
        /// Number of live elements, the prefix of array in use. It must not exceed array.Length, or
        /// the write at array[size] in Add and AddUnsafe fails. It is public and is also set by the
        /// Size extension.
        /// </summary>
        public int size;

        public DynamicArray()
        {
            this.size  = 0;
            this.array = Arrays<T>.Empty;
        }
        
        /// <summary>
        /// Preallocates capacity slots and leaves Count at 0. A capacity of 0 gives a new
        /// zero-length array rather than the shared empty one.
        /// </summary>
        public DynamicArray(int capacity)
        {
            if(capacity < 0)
                throw new ArgumentOutOfRangeException( "capacity" );

            this.array = new T[capacity];
        }

        public DynamicArray(IEnumerable<T> collection)
        {
            if(collection == null)
                throw new ArgumentNullException( "collection" );
            
            // A collection reports its count, so one exact-size array is filled by CopyTo. Any
            // other sequence starts with 4 slots and is appended element by element through Add.
            var col = collection as ICollection<T>;
            if(col != null) {
                this.size  = col.Count;
                this.array = new T[this.size];
                col.CopyTo( this.array, 0 );
            }
            else {
                this.size = 0;
                this.array = new T[4];

                foreach(var element in collection) {
                    Add( element );
                }
            }
        }

        static DynamicArray()
        {
            // Runs once per closed T. It caches the type metadata, creates the pool and registers
            // a parameterless creation delegate for DynamicArray<T> with Factory.
            ElementType = TypeMeta.Require( typeof(T) );
            Lazy        = new NativeObjectPool<DynamicArray<T>>();
            
            Factory.Initialize( typeof(DynamicArray<T>), () => new DynamicArray<T>() );
        }

        #region IList, ICollection, IEnumerable

        bool IList.IsFixedSize => false;

        object ICollection.SyncRoot => null;

        bool ICollection.IsSynchronized => false;

        object IList.this[int index]
        {
            get
            {
                // Only the upper bound is checked here. A negative index reaches the array access,
                // which throws IndexOutOfRangeException instead.
                if(index >= this.size)
                    throw new ArgumentOutOfRangeException( "index" );
                return this.array[index];
            }
            set
            {
                if(index >= this.size)
                    throw new ArgumentOutOfRangeException( "index" );
                this.array[index] = (T)value;
            }
        }

        int IList.Add(object value)
        {
            this.Add( (T)value );
            // After Add the new element sits at index size - 1, which IList.Add reports.
            return this.size - 1;
        }

        bool IList.Contains(object value)
        {
            // The is-test fails for null as well as for other types. So through these non-generic
            // members a null argument is reported absent, and Remove and IndexOf ignore it, even
            // for a reference T.
            return value is T && this.Contains( (T)value );
        }

        void IList.Remove(object value)
        {
            if(value is T) {
                this.Remove( (T)value );
            }
        }

        int IList.IndexOf(object value)
        {
            return value is T ? this.IndexOf( (T)value ) : -1;
        }

        void IList.Insert(int index, object value)
        {
            this.Insert( index, (T)value );
        }

        void ICollection.CopyTo(Array toArray, int index)
        {
            // Copies only the live prefix. Array.Copy checks the element types when the
            // destination has a different element type.
            Array.Copy( this.array, 0, toArray, index, this.size );
        }

        void INativePoolObject.OnAcquire()
        {
        }

        /// <summary>
        /// Empties the instance but keeps its backing array. Live slots are wiped only when
        /// ElementType.RequireToClearArray is set.
        /// </summary>
        void INativePoolObject.OnReturn()
        {
            if(ElementType.RequireToClearArray && this.size > 0) {
                Array.Clear( this.array, 0, this.size );
            }

            this.size = 0;
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return new EnumeratorGeneric( this );
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator( this );
        }

        #endregion
        
        /// <summary>
        /// Takes an instance from the shared pool and marks it with 1 so that Dispose sends it
        /// back. Instances created with new are never returned to the pool by Dispose.
        /// </summary>
        public static DynamicArray<T> Get()
        {
            var instance = Lazy.Get();
            instance._reusable = 1;

            return instance;
        }

        #region Properties

        public int Count => this.size;

        public bool IsReadOnly => false;

        /// <summary>
        /// Возвращает или задает общее количество элементов, которое может вместить внутренняя структура массива без выделения
        /// дополнительной памяти..
        /// </summary>
        /// <returns>
        /// Количество элементов, которое может содержаться в <see cref="P:BRARIMEX.Collections.DynamicArray`1.array" /> массиве до момента
        /// предполагаемого изменения размера.
        /// </returns>
        public int Capacity
        {
            get => this.array.Length;
            // Resize receives size by reference, so setting the capacity may also change Count.
            set { Arrays.Resize( ref this.array, ref this.size, value ); }
        }

        /// <summary>
        /// True while at least one spare slot remains, so one AddUnsafe can write without growing.
        /// </summary>
        public bool HasEmpty => this.size < this.array.Length;

        public bool IsFull => this.size >= this.array.Length;
        
        /// <summary>
        /// Возвращает или задает значение по указанному индексу в <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </summary>
        /// 
        /// <returns>
        /// Элемент <see cref="T:BRARIMEX.Collections.DynamicArray`1" /> содержащийся в указанном положении.
        /// </returns>
        /// <param name="index">
        /// Индекс от нуля (0) отсчитываемый для элемента <see cref="T:BRARIMEX.Collections.DynamicArray`1" /> для получения.
        /// </param>
        /// <exception cref="T:System.ArgumentOutOfRangeException">
        /// <paramref name="index" /> is less than 0.
        /// -or-
        /// <paramref name="index" /> is equal to or greater than <see cref="P:BRARIMEX.Collections.DynamicArray`1.size" /> (<see cref="P:BRARIMEX.Collections.DynamicArray`1.Count" />).
        /// </exception>
        public T this[int index]
        {
            get
            {
                // Both bounds are checked against Count, not Capacity. Spare slots past size are
                // therefore unreachable here even though the array holds them.
                if(index < 0)
                    throw new ArgumentOutOfRangeException( "index" );

                if(index >= this.size)
                    throw new ArgumentOutOfRangeException( "index" );
                return this.array[index];
            }
            set
            {
                if(index < 0)
                    throw new ArgumentOutOfRangeException( "index" );

                if(index >= this.size)
                    throw new ArgumentOutOfRangeException( "index" );
                this.array[index] = value;
            }
        }

        #endregion

        #region Methods 

        public T Get(int index)
        {
            // Any index outside the live range, negative ones included, returns default(T) instead
            // of throwing.
            if(index < 0 || index >= this.size)
                return default(T);
            return this.array[index];
        }

        public T Get(int index, T defaultValue)
        {
            if(index < 0 || index >= this.size)
                return defaultValue;
            return this.array[index];
        }

        /// <summary>
        /// Extends Count to index + 1 when needed. For example, size 2 and index 5 ensure capacity
        /// 6 and set size 6, so slots 2 to 5 become live with whatever the backing array holds
        /// there. The slot is then passed by reference to Factory.TryCreate and returned as it
        /// stands afterwards.
        /// </summary>
        public T RequireByIndex(int index)
        {
            var sizeRequired = index + 1;
            if(this.size < sizeRequired) {
                this.EnsureCapacity( sizeRequired );
                this.size = sizeRequired;
            }
            
            Factory.TryCreate( ref this.array[index] );

            return this.array[index];
        }

        /// <summary>
        /// Добавляет объект в конец <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </summary>
        /// <param name="value">
        /// Объект для добавления в конец <see cref="T:BRARIMEX.Collections.DynamicArray`1" />. Объект может быть null для reference типов.
        /// </param>
        public void Add(T value)
        {
            // Room for size + 1 elements must exist before the write at index size.
            Arrays.GrowPow2( ref this.array, this.size, this.size + 1 );
            this.array[this.size++] = value;
        }

        /// <summary>
        /// Добавляет уникальный объект в конец <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </summary>
        /// <param name="value">
        /// Объект для добавления в конец <see cref="T:BRARIMEX.Collections.DynamicArray`1" />. Объект может быть null для reference типов.
        /// </param>
        public bool AddUniqueObject(T value)
        {
            // Both sides are compared as object references. Equal but distinct objects are both
            // added, and a null value matches an existing null.
            var tobj = (object)value;

            for(var i = 0; i < this.size; i++) {
                var vobj = (object)this.array[i];

                if(tobj == vobj) {
                    return false;
                }
            }

            Arrays.GrowPow2( ref this.array, this.size, this.size + 1 );
            this.array[this.size++] = value;

            return true;
        }
        
        /// <summary>
        /// Добавляет уникальный объект в конец <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </summary>
        /// <param name="value">
        /// Объект для добавления в конец <see cref="T:BRARIMEX.Collections.DynamicArray`1" />. Объект может быть null для reference типов.
        /// </param>
        public bool AddUnique(T value, IEqualityComparer<T> comparer)
        {
            // Scans linearly with the given comparer before appending, and returns false without
            // changes when a match exists.
            for(var i = 0; i < this.size; i++) {
                if(comparer.Equals(value, this.array[i])) {
                    return false;
                }
            }

            Arrays.GrowPow2( ref this.array, this.size, this.size + 1 );
            this.array[this.size++] = value;

            return true;
        }

        /// <summary>
        /// Neither grows nor checks. The caller must first make room, for example with
        /// EnsureFitMore or by checking HasEmpty; otherwise the write throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void AddUnsafe(T value)
        {
            this.array[this.size++] = value;
        }

        public T Dequeue()
        {
            if(this.size < 1)
                throw new IndexOutOfRangeException();

            var result = this.array[0];
            // RemoveAt shifts every remaining element left by one, so each call costs time
            // proportional to Count.
            this.RemoveAt( 0 );
            return result;
        }

        public T Pop()
        {
            if(this.size < 1)
                throw new IndexOutOfRangeException();

            // The pre-decrement makes size the index of the last element. The vacated slot is then
            // reset, so the array no longer references the popped value.
            var result = this.array[--this.size];
            this.array[this.size] = default(T);

            return result;
        }

        public T Pop(Func<T> factory)
        {
            // On an empty array the factory result is returned directly and is not stored.
            if(this.size < 1)
                return factory();

            var result = this.array[--this.size];
            this.array[this.size] = default(T);

            return result;
        }

        public T PopObject(Func<object> factory)
        {
            // The factory result is cast to T, and the cast throws if the object is not a T.
            if(this.size < 1)
                return (T)factory();

            var result = this.array[--this.size];
            this.array[this.size] = default(T);

            return result;
        }

        public T PopObject(Func<object,T> factory, object parameter)
        {
            if(this.size < 1)
                return factory(parameter);

            var result = this.array[--this.size];
            this.array[this.size] = default(T);

            return result;
        }

        public T Peek()
        {
            if(this.size < 1)
                throw new IndexOutOfRangeException();

            return this.array[this.size - 1];
        }
        
        public T Peek(T defaultValue)
        {
            // An empty array returns defaultValue; otherwise the last element is returned without
            // being removed.
            return (this.size > 0) ? this.array[this.size - 1] : defaultValue;
        }

        public T Random()
        {
            // Empty returns default(T), and a single element is returned without drawing a number.
            // Otherwise the index comes from BRARIMEXMath.Random.Next called with the count.
            if(this.size <= 0)
                return default(T);
            
            if(this.size == 1)
                return this.array[0];

            return this.array[BRARIMEXMath.Random.Next(this.size)];
        }
        
        /// <summary>
        /// Appends times extra copies of the current contents. After times++ the count is
        /// multiplied: size 3 and times 2 give newsize 9, and block [0,3) is copied to 3 and to 6.
        /// Zero or negative times, or an empty array, leave everything unchanged.
        /// </summary>
        public void Scale(int times)
        {
            if(this.size < 1 || times < 1)
                return;

            times++;

            var newsize = this.size * times;

            Arrays.GrowPow2( ref this.array, this.size, newsize );
            
            // Each pass copies the first block, which never changes, into the next free block, so
            // source and destination never overlap.
            for(var i = 1; i < times; i++) {
                Array.Copy( this.array, 0, this.array, this.size * i, this.size );
            }

            this.size = newsize;
        }
        
        public void Insert(int index, T item)
        {
            if(index > this.size)
                throw new ArgumentOutOfRangeException( "index" );

            // index may equal Count, which appends. Room is made first, then Array.Copy shifts the
            // tail one slot right; Array.Copy handles overlapping ranges within one array.
            Arrays.GrowPow2( ref this.array, this.size, this.size + 1 );
            if(index < this.size) {
                Array.Copy( this.array, index, this.array, index + 1, this.size - index );
            }

            this.array[index] = item;
            this.size++;
        }

        /// <summary>
        /// Inserts count copies of item at index. For example, size 4, index 1 and count 2 move
        /// elements 1 to 3 to positions 3 to 5 and write item into 1 and 2. The index check runs
        /// before the count check, so a bad index throws even when count is below 1.
        /// </summary>
        public void Insert(int index, T item, int count)
        {
            if(index > this.size)
                throw new ArgumentOutOfRangeException( "index" );

            if(count < 1)
                return;
            
            Arrays.GrowPow2( ref this.array, this.size, this.size + count );
            if(index < this.size) {
                Array.Copy( this.array, index, this.array, index + count, this.size - index );
            }

            for(var i = 0; i < count; i++) {
                this.array[index + i] = item;
            }

            this.size += count;
        }

        public void AddRange(T[] source)
        {
            // A null or empty source adds nothing.
            var length = (source != null) ? source.Length : 0;
            if(length < 1)
                return;

            Arrays.GrowPow2( ref this.array, this.size, this.size + length );
            
            Array.Copy( source, 0, this.array, this.size, length );
            this.size += length;
        }

        /// <summary>
        /// Copies the first count elements of source, so source must be non-null and hold at least
        /// count elements.
        /// </summary>
        public void AddRange(T[] source, int count)
        {
            if(count < 1)
                return;

            Arrays.GrowPow2( ref this.array, this.size, this.size + count );
            
            Array.Copy( source, 0, this.array, this.size, count );
            this.size += count;
        }

        public void AddRange(DynamicArray<T> source)
        {
            if(source == null || source.size < 1)
                return;
            
            Arrays.GrowPow2( ref this.array, this.size, this.size + source.size );
            
            // Copies the other instance's live prefix straight from its backing array.
            Array.Copy( source.array, 0, this.array, this.size, source.size );
            this.size += source.size;
        }
        
        public void AddRange(ICollection<T> source)
        {
            var length = (source != null) ? source.Count : 0;
            if(length < 1)
                return;

            Arrays.GrowPow2( ref this.array, this.size, this.size + length );
            
            // Room is made first, and source.CopyTo then writes straight into the spare slots
            // starting at size.
            source.CopyTo( this.array, this.size );
            this.size += length;
        }

        public void AddRange(List<T> source)
        {
            AddRange((ICollection<T>)source);
        }

        public void AddRange(Array source)
        {
            var length = (source != null) ? source.Length : 0;
            if(length < 1)
                return;

            Arrays.GrowPow2( ref this.array, this.size, this.size + length );
            
            // With a non-generic Array, Array.Copy checks the element types at run time and throws
            // when an element cannot be stored as T.
            Array.Copy( source, 0, this.array, this.size, length );
            this.size += length;
        }

        public void AddRange(ICollection source)
        {
            var length = (source != null) ? source.Count : 0;
            if(length < 1)
                return;

            Arrays.GrowPow2( ref this.array, this.size, this.size + length );
            
            // Relies on the collection's CopyTo accepting the T[] destination.
            source.CopyTo( this.array, this.size );
            this.size += length;
        }

        /// <summary>
        /// Chooses an overload by run-time type. Arrays and DynamicArray are bulk-copied, and
        /// collections are copied through CopyTo after a single growth. Any other sequence is
        /// appended one element at a time, and null adds nothing.
        /// </summary>
        public void AddRange(IEnumerable<T> source)
        {
            if(source == null)
                return;

            // T[] and DynamicArray<T> also implement ICollection<T>, so they are tested first;
            // that way they are copied with Array.Copy rather than through the interface.
            if(source is T[]) {
                this.AddRange( source as T[] );
            }
            else if(source is DynamicArray<T>) {
                this.AddRange( source as DynamicArray<T> );
            }
            else if(source is ICollection<T>) {
                this.AddRange( source as ICollection<T> );
            }
            else if(source is ICollection) {
                this.AddRange( source as ICollection );
            }
            else {
                var enumerator = source.GetEnumerator();
                while(enumerator.MoveNext()) {
                    this.Add( enumerator.Current );
                }

                // Disposed after the loop, since IEnumerator<T> implements IDisposable.
                enumerator.Dispose();
            }
        }

        /// <summary>
        /// Shifts the tail right by the collection's count and lets CopyTo fill the gap at index.
        /// An index equal to Count appends. Unlike the IEnumerable overload, a null collection is
        /// not handled here.
        /// </summary>
        public void InsertRange(int index, ICollection<T> collection)
        {
            if(index > this.size)
                throw new ArgumentOutOfRangeException( "index" );

            var count = collection.Count;
            if(count < 1)
                return;
            
            Arrays.GrowPow2( ref this.array, this.size, this.size + count );

            if(index < this.size) {
                Array.Copy( this.array, index, this.array, index + count, this.size - index );
            }

            collection.CopyTo( this.array, index );
            this.size += count;
        }

        /// <summary>
        /// Collections go to the bulk overload, which does the index check. Other sequences are
        /// inserted one at a time with index advanced after each, keeping their order: inserting a
        /// and b at 1 puts a at 1, then b at 2. Each of these inserts shifts the tail again.
        /// </summary>
        public void InsertRange(int index, IEnumerable<T> collection)
        {
            if(collection == null)
                return;

            var capacity = collection as ICollection<T>;
            if(capacity != null) {
                this.InsertRange( index, capacity );
            }
            else {
                if(index > this.size)
                    throw new ArgumentOutOfRangeException( "index" );

                using(var enumerator = collection.GetEnumerator()) {
                    while(enumerator.MoveNext()) {
                        Insert( index++, enumerator.Current );
                    }
                }
            }
        }

        /// <summary>
        /// Returns a <see cref="T:System.Collections.ObjectModel.ReadOnlyCollection`1" /> wrapper for
        /// the current collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.ObjectModel.ReadOnlyCollection`1" /> that acts as a read-only
        /// wrapper around the current <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </returns>
        public System.Collections.ObjectModel.ReadOnlyCollection<T> AsReadOnly()
        {
            // The wrapper wraps this instance rather than a copy, so later changes show through
            // it.
            return this._readOnly ?? (this._readOnly =
                       new System.Collections.ObjectModel.ReadOnlyCollection<T>( this ));
        }

        /// <summary>
        /// Search the array using a binary search for the specified object.
        /// </summary>
        /// <returns>
        /// Указывает на искомый объект.
        /// Отрицательное число, возвращенное этим методом, является побитым дополнением последнего индекса. Значения
        /// не содержится в выборке. Это указывает на сделать поиск по индексу в котором цель должна быть вставлена для сохранения
        /// сгруппированным.
        /// </returns>
        /// <param name="value">
        /// The object for which to search.
        /// </param>
        public int BinarySearch(T value)
        {
            return this.BinarySearch( value, Comparer<T>.Default );
        }

        /// <summary>
        /// Needs [0,size) sorted in the comparer's order. When nothing is found it returns the
        /// complement of the insertion point. For example, searching [1,3,5] for 4 ends with l 2
        /// and returns ~2 = -3, and an empty array returns ~0 = -1. With duplicates, any matching
        /// index may be returned.
        /// </summary>
        public int BinarySearch(T value, IComparer<T> comparer)
        {
            const int FIRST = 0;
            
            int l, m, i = l = FIRST;
            int h        = FIRST + this.size - 1;

            while(l <= h) {
                // Takes the midpoint as l plus half the distance, which stays within int range
                // where (l + h) / 2 could overflow for large indices.
                i          = l + ((h - l) >> 1);
                var comp = comparer.Compare( value, this.array[i] );

                if(comp == 0) {
                    return i;
                }

                if(comp > 0) {
                    l = i + 1;
                }
                else {
                    h = i - 1;
                }
            }

            return ~l;
        }

        /// <summary>
        /// Same search, but it compares key with selector(element), so the array must be sorted by
        /// the selected key under this comparer.
        /// </summary>
        public int BinarySearchBy<TKey>(TKey key, Func<T, TKey> selector, IComparer<TKey> comparer)
        {
            const int FIRST = 0;
            
            int l, m, i = l = FIRST;
            int h        = FIRST + this.size - 1;

            while(l <= h) {
                i          = l + ((h - l) >> 1);
                var comp = comparer.Compare( key, selector( this.array[i] ) );

                if(comp == 0) {
                    return i;
                }

                if(comp > 0) {
                    l = i + 1;
                }
                else {
                    h = i - 1;
                }
            }

            return ~l;
        }

        /// <summary>
        /// Возвращает отсчитываемый от нуля индекс первого появления указанного объекта в <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </summary>
        /// 
        /// <returns>
        /// Отсчитываемый от нуля индекс первого появления <paramref name="item" /> внутри <see cref="T:BRARIMEX.Collections.DynamicArray`1" />, если найдено; Иначе -1.
        /// </returns>
        /// <param name="item">
        /// The object to locate in <see cref="T:BRARIMEX.Collections.DynamicArray`1" />. The value can be null for reference types.
        /// </param>
        public int IndexOf(T item)
        {
            // The default comparer treats a null item as equal to a null element.
            var comparer = EqualityComparer<T>.Default;

            for(var i = 0; i < this.size; i++) {
                if(comparer.Equals( item, this.array[i] )) {
                    return i;
                }
            }

            return -1;
        }

        public int IndexOf(T item, IEqualityComparer<T> comparer)
        {
            for(var i = 0; i < this.size; i++) {
                if(comparer.Equals( item, this.array[i] )) {
                    return i;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// The cast to object lets the null test compile for any T. For a non-nullable value type,
        /// a boxed element is never null, so the result is -1.
        /// </summary>
        public int IndexOfNull()
        {
            for(var i = 0; i < this.size; i++) {
                if((object)this.array[i] == null) {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Searches for the specified object and returns the zero-based index of 
        /// the first occurrence using reference comparison within the entire 
        /// <see cref="DynamicArray{T}"/>.
        /// </summary>
        /// <returns>
        /// The zero-based index of the first occurrence of item within the entire 
        /// <see cref="DynamicArray{T}"/>, if found; otherwise, –1.
        /// </returns>
        /// <param name="item">
        /// The object to locate in the DynamicArray{T}. 
        /// The value can be null for reference types.
        /// </param>
        public int IndexOfReference(T item)
        {
            var objptr = (object)item;
            // ReSharper disable once CompareNonConstrainedGenericWithNull
            for(var i = 0; i < this.size; i++) {
                if(objptr == (object)this.array[i]) {
                    return i;
                }
            }

            return -1;
        }

        public int IndexOfLast(T item)
        {
            // Scans from the end, so the last match wins.
            var comparer = EqualityComparer<T>.Default;
            for(var i = this.size - 1; i >= 0; i--) {
                if(comparer.Equals( item, this.array[i] )) {
                    return i;
                }
            }

            return -1;
        }

        public int IndexOfLast(T item, IEqualityComparer<T> comparer)
        {
            for(var i = this.size - 1; i >= 0; i--) {
                if(comparer.Equals( item, this.array[i] )) {
                    return i;
                }
            }

            return -1;
        }

        public bool Contains(T item)
        {
            var comparer = EqualityComparer<T>.Default;

            for(var i = 0; i < this.size; i++) {
                if(comparer.Equals( item, this.array[i] )) {
                    return true;
                }
            }

            return false;
        }

        public bool Contains(T item, IEqualityComparer<T> comparer)
        {
            for(var i = 0; i < this.size; i++) {
                if(comparer.Equals( item, this.array[i] )) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks the index against neither 0 nor Count. Any index inside the backing array is
        /// accepted, including spare slots past size, where the write does not change Count.
        /// </summary>
        public T Replace(int index, T other)
        {
            var result = this.array[index];
            this.array[index] = other;

            return result;
        }

        /// <summary>
        /// Replaces only the first element equal to item and returns its index, or returns -1 and
        /// leaves the array untouched.
        /// </summary>
        public int Replace(T item, T other)
        {
            var comparer = EqualityComparer<T>.Default;
            for(var i = 0; i < this.size; i++) {
                if(!comparer.Equals( this.array[i], item ))
                    continue;

                this.array[i] = other;
                return i;
            }

            return -1;
        }

        public int Replace(T item, T other, IEqualityComparer<T> comparer)
        {
            for(var i = 0; i < this.size; i++) {
                if(!comparer.Equals( this.array[i], item ))
                    continue;

                this.array[i] = other;
                return i;
            }

            return -1;
        }

        public bool Remove(T value)
        {
            // IndexOf has already produced a valid index, so the unchecked removal is enough.
            var index = this.IndexOf( value );
            if(index < 0)
                return false;

            this.RemoveAtUnsafe( index );

            return true;
        }
        
        public bool RemoveObject(object value)
        {
            for(var i = 0; i < this.size; i++) {
                // Matches by reference identity, comparing each element cast to object with value.
                if((object)this.array[i] != value)
                    continue;

                this.RemoveAtUnsafe( i );
                return true;
            }

            return false;
        }

        public bool Remove(T value, IEqualityComparer<T> comparer)
        {
            var index = this.IndexOf( value, comparer );
            if(index < 0)
                return false;

            this.RemoveAtUnsafe( index );

            return true;
        }

        public bool RemoveLast(T value)
        {
            var index = this.IndexOfLast( value );
            if(index < 0)
                return false;

            this.RemoveAtUnsafe( index );

            return true;
        }

        public bool RemoveLast(T value, IEqualityComparer<T> comparer)
        {
            var index = this.IndexOfLast( value, comparer );
            if(index < 0)
                return false;

            this.RemoveAtUnsafe( index );

            return true;
        }

        /// <summary>
        /// Removes the element at the specified index of the <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// Does nothing when <paramref name="index" /> is out of range.
        /// </summary>
        /// <param name="index">
        /// The zero-based index of the element to remove.
        /// </param>
        public void RemoveAt(int index)
        {
            if(index < 0 || index >= this.size)
                return;
            
            // size is decremented first, and then serves both as the new count and as the index of
            // the old last slot. For example, size 5 and index 2 make size 4, copy elements 3 and
            // 4 down to 2 and 3, and reset slot 4. Removing the last index skips the copy.
            if(index < --this.size) {
                Array.Copy( this.array, index + 1, this.array, index, (this.size - index) );
            }

            this.array[this.size] = default(T);
        }

        /// <summary>
        /// Performs no bounds check, so callers must pass 0 ≤ index &lt; size.
        /// </summary>
        protected void RemoveAtUnsafe(int index)
        {
            if(index < --this.size) {
                Array.Copy( this.array, index + 1, this.array, index, (this.size - index) );
            }

            this.array[this.size] = default(T);
        }

        /// <summary>
        /// Resets the first identical element to default in place, without shifting or changing
        /// Count, and returns its index or -1. The hole stays live until RemoveNulls or
        /// RemoveDefaults compacts it.
        /// </summary>
        public int FreeByReferenceEquals(object value)
        {
            for(var i = 0; i < this.size; i++) {
                if((object)this.array[i] != value)
                    continue;

                this.array[i] = default(T);
                
                return i;
            }

            return -1;
        }

        /// <summary>
        /// Removes all null values in the <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </summary>
        /// 
        /// <returns>
        /// The number of nulls removed from the <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </returns>
        public int RemoveNulls()
        {
            // Value-type elements are never null, so nothing can be removed.
            if(ElementType.isValueType)
                return 0;

            int c;

            // c stops at the first null, which becomes the first write position; every element
            // before it stays in place.
            for(c = 0; c < this.size && this.array[c] != null; c++) {
            }

            if(c >= this.size)
                return 0;

            int read = c + 1;

            while(read < this.size) {
                for(; read < this.size && this.array[read] == null; read++) {
                }
                
                if(read < this.size) {
                    // Compacts in one pass, keeping order: c is the write position and read the
                    // read position.
                    this.array[c++] = this.array[read++];
                }
            }

            // Slots from c to the old count now hold leftovers, so they are cleared, and the
            // difference is the number removed. For example, [a, null, b, null, d] compacts to [a,
            // b, d], clears slots 3 and 4 and returns 2.
            Array.Clear( this.array, c, this.size - c );
            var result = this.size - c;
            this.size = c;

            return result;
        }

        public int RemoveDefaults()
        {
            return this.RemoveDefaults( EqualityComparer<T>.Default );
        }

        /// <summary>
        /// Runs the same one-pass compaction as RemoveNulls, matching elements equal to default(T)
        /// under the comparer. It works for value types too, for example removing zeros from an int
        /// array. A null comparer removes nothing.
        /// </summary>
        public int RemoveDefaults(IEqualityComparer<T> comparer)
        {
            if(comparer == null)
                return 0;

            int write = 0;
            while(write < this.size && !comparer.Equals( default(T), this.array[write] )) {
                ++write;
            }

            if(write >= this.size)
                return 0;
            
            var read = write + 1;
            while(read < this.size) {
                while(read < this.size && comparer.Equals( default(T), this.array[read] )) {
                    ++read;
                }

                if(read < this.size) {
                    this.array[write++] = this.array[read++];
                }
            }

            Array.Clear( this.array, write, this.size - write );
            var result = this.size - write;
            this.size  = write;
            
            return result;
        }

        public int RemoveAll(T item)
        {
            return this.RemoveAll( item, EqualityComparer<T>.Default );
        }

        /// <summary>
        /// Removes every element the comparer equates with item and keeps the remaining elements in
        /// order. It returns the number removed, or 0 for a null comparer.
        /// </summary>
        public int RemoveAll(T item, IEqualityComparer<T> comparer)
        {
            if(comparer == null)
                return 0;

            int write = 0;
            while(write < this.size && !comparer.Equals( item, this.array[write] )) {
                ++write;
            }

            if(write >= this.size)
                return 0;
            
            var read = write + 1;
            while(read < this.size) {
                while(read < this.size && comparer.Equals( item, this.array[read] )) {
                    ++read;
                }

                if(read < this.size) {
                    this.array[write++] = this.array[read++];
                }
            }

            Array.Clear( this.array, write, this.size - write );
            var result = this.size - write;
            this.size  = write;
            
            return result;
        }

        /// <summary>
        /// Predicate form of the same compaction. match is evaluated exactly once per element, from
        /// first to last.
        /// </summary>
        public int RemoveAll(Predicate<T> match)
        {
            if(match == null)
                return 0;

            int write = 0;
            while(write < this.size && !match( this.array[write] )) {
                ++write;
            }

            if(write >= this.size)
                return 0;
            
            var read = write + 1;
            while(read < this.size) {
                while(read < this.size && match( this.array[read] )) {
                    ++read;
                }

                if(read < this.size) {
                    this.array[write++] = this.array[read++];
                }
            }

            Array.Clear( this.array, write, this.size - write );
            var result = this.size - write;
            this.size  = write;
            
            return result;
        }

        /// <summary>
        /// Works like RemoveAll(match), but also reports each surviving element that moves, passing
        /// move its value, old index and new index. In [a, x, b, c] with x matched, b is reported
        /// as (b, 2, 1) and c as (c, 3, 2). Elements before the first match are not reported.
        /// </summary>
        public int RemoveAll(Predicate<T> match, MoveElement move)
        {
            if(match == null)
                return 0;

            int write = 0;
            while(write < this.size && !match( this.array[write] )) {
                ++write;
            }

            if(write >= this.size)
                return 0;
            
            var read = write + 1;
            while(read < this.size) {
                while(read < this.size && match( this.array[read] )) {
                    ++read;
                }

                if(read < this.size) {
                    var from = read;
                    var to = write;
                    var value = this.array[read];
                    this.array[write++] = this.array[read++];
                    // Called after the element has been written to its new slot, so array already
                    // holds it at index to.
                    move( value, from, to );
                }
            }

            Array.Clear( this.array, write, this.size - write );
            var result = this.size - write;
            this.size  = write;
            
            return result;
        }

        [SuppressMessage("ReSharper", "FormatStringProblem")]
        public void Sort()
        {
            // Sorts only the live prefix and leaves the spare slots alone.
            Array.Sort( this.array, 0, this.size, Comparer<T>.Default );
        }

        public void Sort(IComparer<T> comparer)
        {
            Array.Sort( this.array, 0, this.size, comparer );
        }

        public void Sort(int index, int count, IComparer<T> comparer)
        {
            // index and count go straight to Array.Sort and are not checked against Count.
            Array.Sort( this.array, index, count, comparer );
        }

        /// <summary>
        /// Гарантирует, что емкость <see cref="T:BRARIMEX.Collections.DynamicArray`1" />. 
        /// </summary>
        /// <param name="capacity">
        /// Минимальное количество элементов, которое может содержаться в <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </param>
        public void EnsureCapacity(int capacity)
        {
            // capacity is the total number of elements needed, not an increment; compare
            // EnsureFitMore.
            Arrays.GrowPow2( ref this.array, this.size, capacity );
        }

        /// <summary>
        /// Гарантирует, что емкость <see cref="T:BRARIMEX.Collections.DynamicArray`1" /> как минимум равняется
        /// текущему размеру, и досрочно подтверждает, что количество элементов в текущем экземпляре
        /// <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </summary>
        public void EnsureFitMore(int count)
        {
            // Makes room for count elements beyond Count, so that many AddUnsafe calls can follow.
            Arrays.GrowPow2( ref this.array, this.size, this.size + count );
        }

        /// <summary>
        /// Check for duplicates
        /// </summary>
        public bool HasDuplicates(IEqualityComparer<T> equality)
        {
            // Compares every pair once, so the cost grows with the square of Count. Fewer than two
            // elements return false.
            for(var i = 0; i < this.size - 1; i++) {
                var iobj = this.array[i];
                for(var j = i + 1; j < this.size; j++) {
                    if(equality.Equals( iobj, this.array[j] )) {
                        return true;
                    }
                }
            }
            
            return false;
        }

        /// <summary>
        /// Sets the capacity to the actual number of elements in the <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </summary>
        public void TrimExcess()
        {
            // A backing array already of exact size is kept. Otherwise, a count of 0 gets a new
            // zero-length array rather than the shared empty one.
            if(this.array.Length == this.size)
                return;

            var result = new T[this.size];
            Array.Copy( this.array, 0, result, 0, this.size );
            this.array = result;
        }

        /// <summary>
        /// Удаляет все элементы из <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </summary>
        public void Clear()
        {
            // Slots are wiped only when the type info demands it; otherwise old values remain in
            // the backing array past size. Capacity is kept either way.
            if(this.size > 0 && ElementType.RequireToClearArray) {
                Array.Clear( this.array, 0, this.size );
            }

            this.size = 0;
        }

        /// <summary>
        /// Копирует <see cref="T:BRARIMEX.Collections.DynamicArray`1" /> или любой его раздел в существующий одномерный <see cref="T:System.Array" />, начиная с указанного индекса целевого массива.
        /// </summary>
        /// <param name="toArray">
        /// Одномерного <see cref="T:System.Array" /> с нулевой индексацией, которые является целевым с копированных элементов из <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        ///             Индексация обозначенного <see cref="T:System.Array" /> должны начинаться с нуля.
        /// </param>
        /// <param name="index">
        /// Начало записи в массив <paramref name="toArray" />.
        /// </param>
        public void CopyTo(T[] toArray, int index)
        {
            // Copies only the live prefix, so toArray must have room for Count elements starting
            // at index.
            Array.Copy( this.array, 0, toArray, index, this.size );
        }

        /// <summary>
        /// Копирует элементы <see cref="T:BRARIMEX.Collections.DynamicArray`1" /> в новый массив.
        /// </summary>
        /// <returns>
        /// Массив, содержащий копии элементов <see cref="T:BRARIMEX.Collections.DynamicArray`1" />.
        /// </returns>
        public T[] ToArray()
        {
            // An empty array returns the shared zero-length array instead of allocating one.
            if(this.size < 1)
                return Arrays<T>.Empty;

            var result = new T[this.size];
            
            Array.Copy( this.array, 0, result, 0, this.size );

            return result;
        }

        /// <summary>
        /// Array.Copy downcasts each element to TValue and throws when one is not a TValue.
        /// </summary>
        public TValue[] ToArray<TValue>()
            where TValue : T
        {
            if(this.size < 1)
                return Arrays<TValue>.Empty;

            var result = new TValue[this.size];
            
            Array.Copy( this.array, 0, result, 0, this.size );

            return result;
        }

        /// <summary>
        /// Clears first, then hands an instance marked 1 back to the pool and marks it 2. Any other
        /// instance, including one already returned, swaps its backing array for the shared empty
        /// one, so a second Dispose does not return the instance again.
        /// </summary>
        public virtual void Dispose()
        {
            this.Clear();

            switch(this._reusable) {
                case 1:
                    Lazy.Return( this );
                    this._reusable = 2;
                    break;
                default:
                    this.array = Arrays<T>.Empty;
                    break;
            }
        }

        /// <summary>
        /// Returns an enumerator for this instance.
        /// </summary>
        /// <returns>
        /// The enumerator.
        /// </returns>
        public Enumerator GetEnumerator()
        {
            return new Enumerator( this );
        }

        public static implicit operator ArrayRange<T>(DynamicArray<T> x)
        {
            // Gives ArrayRange the live backing array itself, with offset 0 and length Count.
            return new ArrayRange<T>( x.array, 0, x.size );
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Starts before the first element, and Current is meaningful only after MoveNext has
        /// returned true. MoveNext reads size on every step, so changes made during iteration shift
        /// or shorten the walk and are not detected.
        /// </summary>
        public struct Enumerator: IEnumerator, IDisposable
        {
            private int              _index;
            private DynamicArray<T> _instance;

            // ReSharper disable once ConvertToAutoProperty
            object IEnumerator.Current => this._instance.array[this._index];

            // ReSharper disable once ConvertToAutoProperty
            public T Current => this._instance.array[this._index];

            internal Enumerator(DynamicArray<T> instance)
            {
                this._index = -1;
                this._instance = instance;
            }

            public bool MoveNext()
            {
                return ++this._index < this._instance.size;
            }

            public void Reset()
            {
                this._index = -1;
            }

            public void Dispose()
            {
                // Drops the array reference, so the enumerator cannot be used afterward.
                this._instance = null;
            }
        }

        /// <summary>
        /// Same logic as Enumerator; it is returned when the array is iterated through
        /// IEnumerable&lt;T&gt;.
        /// </summary>
        public struct EnumeratorGeneric: IEnumerator<T>
        {
            private int              _index;
            private DynamicArray<T> _instance;

            // ReSharper disable once ConvertToAutoProperty
            object IEnumerator.Current => this._instance.array[this._index];

            // ReSharper disable once ConvertToAutoProperty
            public T Current => this._instance.array[this._index];

            internal EnumeratorGeneric(DynamicArray<T> instance)
            {
                this._index    = -1;
                this._instance = instance;
            }

            public bool MoveNext()
            {
                return ++this._index < this._instance.size;
            }

            public void Reset()
            {
                this._index = -1;
            }

            public void Dispose()
            {
                this._instance = null;
            }
        }
        
        /// <summary>
        /// Callback for RemoveAll(match, move), receiving the element, its index before the move
        /// and its index after.
        /// </summary>
        public delegate void MoveElement(T value, int prev, int now);

        #endregion
      
    }
}

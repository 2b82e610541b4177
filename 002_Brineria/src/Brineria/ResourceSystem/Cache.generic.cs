using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
namespace Brineria.ResourceSystem
{
    public interface ICache
    {
        /// <summary>
        /// The name of this storage. (Convenient to debug.)
        /// </summary>
        string Name { get; set; }

        int Count { get; }

        void Clean();
        void Clear();
    }

    public interface ICache<TKey> : ICache
    {
        bool Exist(TKey key);

        /// <summary>
        /// If it doesn't exist, it will return false.
        /// </summary>
        bool Delete(TKey key);
    }

    public interface ICache<TKey, TValue> : ICache<TKey>, IEnumerable<TValue>
        where TValue : class
    {
        /// <summary>
        /// If it doesn't exist, it will return null.
        /// </summary>
        TValue Get(TKey key);
        /// <summary>
        /// If it doesn't exist, it will not over <paramref name="value"/> actually and return false.
        /// </summary>
        bool Get(TKey key, out TValue value);

        /// <summary>
        /// Set the <paramref name="value"/> to the specified <paramref name="key"/>.
        /// </summary>
        /// <returns>Return true if this caching is changed. (New or overwrite.)</returns>
        bool Save(TKey key, TValue value);
    }

    /// <summary>
    /// Automatically dispose all elements in this cache.
    /// (Object must be reference type.)
    /// </summary>
    public class Cache<TKey> : TinyDisposableObject, IEnumerable, ICache<TKey>
    {
        /// <summary>
        /// A default Entry, whose value is null, marks a freed slot.
        /// </summary>
        public struct Entry
        {
            public readonly TKey key;
            public readonly object value;

            public Entry(TKey key, object value)
            {
                this.value = value;
                this.key = key;
            }
        }

        protected readonly DynamicArray<Entry> objects;
        /// <summary>
        /// Maps a key to its slot in objects. Deleted keys are removed from here at once, while
        /// their slots stay as holes until Clean.
        /// </summary>
        protected readonly Dictionary<TKey, int> indexByKey;

        public Cache(IEqualityComparer<TKey> keyEquality)
        : base()
        {
            this.objects = new DynamicArray<Entry>();
            this.indexByKey = new Dictionary<TKey, int>(keyEquality);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        #region ICache
        public string Name { get; set; }

        /// <summary>
        /// The number of slots, including items that have been removed from this container.
        /// If you should get real size, please use <see cref="Clean"/> for clean this dirty assets.
        /// </summary>
        public int Count
        {
            get
            {
                return objects.size;
            }
        }
        #endregion ICache

        #region ICache<TKey>
        /// <summary>
        /// Deleted keys report false even before Clean.
        /// </summary>
        public bool Exist(TKey key)
        {
            return indexByKey.ContainsKey(key);
        }

        /// <summary>
        /// The slot is blanked rather than shifted, so the indices stored for other keys stay
        /// valid. Count does not drop until Clean.
        /// </summary>
        public bool Delete(TKey key)
        {
            int index;
            if (!indexByKey.TryGetValue(key, out index)) { return false; }
            var objs = objects.array;
            var entry = objs[index];
            objs[index] = new Entry();
            indexByKey.Remove(key);
            OnDeleteEntry(entry, index);
            return true;
        }
        #endregion ICache<TKey>

        /// <summary>
        /// To clean all dirty or removed assets.
        /// (Maybe this cache has been removed some elements so call this method to clean the dirty caching.
        /// This method will slide elements and release the references to unused elements.)
        /// </summary>
        public void Clean()
        {
            // Compacts live entries toward the front and updates their indices. Example: [A, _, B,
            // _, C] becomes [A, B, C], with B moving 2→1, C moving 4→2, and size going 5→3. A live
            // entry is recognised by a non-null value, which Save guarantees.
            int i = 0;
            var objs = this.objects.array;
            var size = this.objects.size;
            // Entries before the first hole are already in place and are not touched.
            while (i < size && objs[i].value != null) { i++; }
            if (i >= size)
            {
                // No any dirty items. (No any removed items and no any empty space.)
                return;
            }
            int k = i + 1;
            while (k < size)
            {
                while (k < size && objs[k].value == null) { k++; }
                if (k >= size) { break; }
                // Exchange.
                {
                    var key = objs[k].key;
                    this.indexByKey[key] = i;
                }
                objs[i++] = objs[k++];
            }
            // Clears the tail so that moved entries are not referenced twice and freed values can
            // be collected.
            Array.Clear(objs, i, size - i);
            this.objects.size = i;
        }

        /// <summary>
        /// Neither disposes values nor calls OnDeleteEntry.
        /// </summary>
        public virtual void Clear()
        {
            this.objects.Clear();
            this.indexByKey.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Normal class instance or local value structure instance will be dispose automatically, 
            // but Unity object and other special 
            // instance may not to be dispose so we use cache to dispose them for good performance.
            for (int i = (objects.size - 1); i >= 0; i--)
            {
                // Holes hold a null value, so the cast skips them.
                var item = objects[i].value as IDisposable;
                if (item != null)
                {
                    item.Dispose();
                }
            }
            Clear();
        }

        /// <summary>
        /// The index must point at a live slot; a hole's key is default(TKey).
        /// </summary>
        protected void RemoveByIndex(int index)
        {
            var objs = this.objects.array;
            var entry = objs[index];
            objs[index] = new Entry();
            this.indexByKey.Remove(entry.key);
            OnDeleteEntry(entry, index);
        }

        protected virtual void OnNewEntry(Entry entry, int index)
        {
        }

        protected virtual void OnModifyEntry(Entry entry, int index)
        {
        }

        protected virtual void OnDeleteEntry(Entry entry, int index)
        {
        }

        #region Custom Features
        #region Enumerator
        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        /// <summary>
        /// Walks every slot up to size, returning holes as null, unlike the typed enumerator which
        /// skips them.
        /// </summary>
        public struct Enumerator : IEnumerator
        {
            int index;
            Cache<TKey> cache;

            public Enumerator(Cache<TKey> cache)
            {
                this.index = -1;
                this.cache = cache;
            }

            public object Current
            {
                get
                {
                    // Reads the live array with no version check, so changes made while
                    // enumerating are visible.
                    return this.cache.objects.array[index].value;
                }
            }

            public bool MoveNext()
            {
                if ((this.index + 1) >= this.cache.objects.size)
                {
                    return false;
                }
                ++this.index;
                return true;
            }

            public void Reset()
            {
                this.index = -1;
            }
        }
        #endregion Enumerator
        #endregion Custom Features
    }

    /// <summary>
    /// 缓存管理类；
    /// </summary>
    public class Cache<TKey, TValue> : Cache<TKey>, ICache<TKey, TValue>
        where TValue : class
    {
        public Cache(IEqualityComparer<TKey> keyEquality)
            : base(keyEquality)
        { }

        IEnumerator IEnumerable.GetEnumerator()
        {
            for (int i = 0; i < this.objects.size; i++)
            {
                var obj = this.objects.array[i].value;
                if (obj != null)
                {
                    yield return obj;
                }
            }
        }

        public TValue Get(TKey key)
        {
            int index;
            if (indexByKey.TryGetValue(key, out index))
            {
                return objects.array[index].value as TValue;
            }
            return null;
        }

        public bool Get(TKey key, out TValue value)
        {
            int index;
            if (indexByKey.TryGetValue(key, out index))
            {
                value = objects.array[index].value as TValue;
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        public bool Save(TKey key, TValue value)
        {
            return Save(key, value, false);
        }

        public bool Save(TKey key, TValue value, bool overwrite)
        {
            // A null value is never stored. With overwrite it deletes the key; without it, nothing
            // changes and false is returned.
            if (value == null)
            {
                return overwrite ? Delete(key) : false;
            }
            Entry entry;
            int index;
            if (indexByKey.TryGetValue(key, out index))
            {
                // Without overwrite, an existing key keeps its value. So Save(key, value) only
                // ever adds new keys.
                if (!overwrite) { return false; }
                // Duplicated key but not same value.
                objects.array[index] = entry = new Entry(key, value);
                OnModifyEntry(entry, index);
                return true;
            }
            else
            {
                // New cache.
                objects.Add(entry = new Entry(key, value));
                // New entries are always appended and never reuse holes; the index is the last
                // slot.
                indexByKey.Add(key, index = objects.size - 1);
                OnNewEntry(entry, index);
                return true;
            }
        }

        #region Custom Features
        /// <summary>
        /// Skips freed slots, unlike the base enumerator.
        /// </summary>
        public new IEnumerator<TValue> GetEnumerator()
        {
            for (int i = 0; i < objects.size; i++)
            {
                var obj = objects.array[i].value;
                if (obj != null)
                {
                    yield return obj as TValue;
                }
            }
        }
        #endregion Custom Features
    }
}

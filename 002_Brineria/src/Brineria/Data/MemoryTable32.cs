/*
 * Keeps entities of one type in memory, keyed by an int primary key in the inherited entities
 * dictionary. Every insert, replace and removal also updates any registered secondary-key indexes
 * and calls the add and delete hooks. Add and AddUnsafe insert, Save inserts or replaces, Delete
 * removes, and Find, the indexer and the struct Enumerator read. Each write also widens the
 * observed key range, which GetNextKey uses to propose a key above or below every key seen so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Brineria.Data
{
    public class MemoryTable32<TEntity> : MemoryTable32, ITable, ITable<int>, ITable<int, TEntity>, IBatchTable<TEntity>
        where TEntity : class, ITableEntity<int>
    {
        /// <summary>
        /// Largest and smallest key ever stored. Both start at 0, so the range always includes 0.
        /// Delete never narrows it, so removed keys at either end are not proposed again by
        /// GetNextKey.
        /// </summary>
        protected int maxPrimaryKey;
        protected int minPrimaryKey;
        /// <summary>
        /// Created on the first UseSecondaryKey call. Entries that are not
        /// ISecondaryKeys&lt;TEntity&gt; are skipped when keys are saved or deleted.
        /// </summary>
        protected BRARIMEX.Collections.DynamicArray<object> secondaryKeys;

        protected System.Action<TEntity> updateEntityAction;
        protected System.Action<object> updateEntityAsObjectAction;

        public MemoryTable32()
        {

        }

        #region IBatchTable<TEntity>

        public System.Action<TEntity> UpdateEntityAction
        {
            get
            {
                // Built once and cached, so callers get the same delegate on every read. The int
                // result of Save is discarded.
                if (this.updateEntityAction == null)
                {
                    this.updateEntityAction = x => Save(x);
                }

                return this.updateEntityAction;
            }
        }

        public System.Action<object> UpdateEntityAsObjectAction
        {
            get
            {
                if (this.updateEntityAsObjectAction == null)
                {
                    // Objects that are not TEntity, including null, are ignored rather than passed
                    // to Save.
                    this.updateEntityAsObjectAction = x => { if (x is TEntity) Save(x as TEntity); };
                }

                return this.updateEntityAsObjectAction;
            }
        }

        public TEntity this[int primaryKey]
        {
            get
            {
                object entity;
                return this.entities.TryGetValue(primaryKey, out entity) ? entity as TEntity : null;
            }
        }

        public struct Enumerator
        {
            private bool moveNext;
            private Dictionary<int, object>.Enumerator e;

            public int key;
            public TEntity value;

            public Enumerator(MemoryTable32<TEntity> table)
            {
                // With a null table or a null dictionary, moveNext starts false and the default
                // enumerator is never used, so iteration yields nothing.
                moveNext = table != null && table.entities != null;
                e = moveNext ? table.entities.GetEnumerator() : new Dictionary<int, object>.Enumerator();
                key = 0;
                value = null;
            }

            public TEntity Current
            {
                get
                {
                    return this.value;
                }
            }

            public bool MoveNext()
            {
                if (moveNext)
                {
                    // Once the dictionary enumerator reports the end, moveNext stays false, and
                    // later calls return false without touching it.
                    moveNext = e.MoveNext();
                    if (moveNext)
                    {
                        var item = e.Current;
                        this.key = item.Key;
                        this.value = item.Value as TEntity;
                        return true;
                    }
                }
                return false;
            }
        }

        public void Add(TEntity entity)
        {
            if (entity == null)
            {
                throw new System.ArgumentNullException("entity");
            }

            var primaryKey = entity.PrimaryKey;
            // Dictionary.Add throws on a duplicate key before the key range, indexes or hook are
            // touched, so a failed Add leaves the table unchanged.
            this.entities.Add(primaryKey, entity);
            UpdateAutoKey(primaryKey);
            SaveSecondaryKey(entity);
            OnAddEntity(entity);
        }

        public int Save(TEntity entity)
        {
            if (entity == null)
            {
                throw new System.ArgumentNullException("entity");
            }

            var primaryKey = entity.PrimaryKey;
            UpdateAutoKey(primaryKey);

            // Recycle old one.
            {
                object o;
                // When the key is already present, the old entity's secondary keys and delete hook
                // are handled before it is overwritten, because afterwards it can no longer be
                // reached. The method always returns 0.
                if (this.entities.TryGetValue(primaryKey, out o))
                {
                    var e = o as TEntity;
                    DeleteSecondaryKey(e);
                    OnDeleteEntity(e);
                }
            }

            this.entities[primaryKey] = entity;
            SaveSecondaryKey(entity);
            OnAddEntity(entity);
            return 0;
        }

        public void SaveMany(IList<TEntity> collection)
        {
            if (collection == null)
            {
                return;
            }

            // Entities are saved one at a time. A null element makes Save throw, and the elements
            // before it stay saved.
            for (int i = 0, imax = collection.Count; i < imax; i++)
            {
                var e = collection[i];
                Save(e);
            }
        }

        public void SaveManyObjects(IList collection)
        {
            if (collection == null)
            {
                return;
            }

            for (int i = 0, imax = collection.Count; i < imax; i++)
            {
                // Elements that are null or not TEntity are skipped silently.
                var e = collection[i] as TEntity;
                if (e == null)
                {
                    continue;
                }

                Save(e);
            }
        }

        public override int Delete(int key)
        {
            object o;
            // A missing key yields -1 and a removal yields 0. Indexes and the delete hook run
            // while the entity is still stored, and removal comes last.
            if (!this.entities.TryGetValue(key, out o))
            {
                return -1;
            }

            DeleteSecondaryKey(o as TEntity);
            OnDeleteEntity(o as TEntity);
            this.entities.Remove(key);
            return 0;
        }

        public TEntity Find(int key)
        {
            object o;
            if (this.entities.TryGetValue(key, out o))
            {
                return o as TEntity;
            }

            return null;
        }

        public TEntity GetRandomEntity(System.Random randomizer = null)
        {
            int key;
            // When GetRandomKey reports no key, null is returned instead of indexing the
            // dictionary.
            if (GetRandomKey(out key, randomizer))
            {
                return this.entities[key] as TEntity;
            }

            return null;
        }

        #endregion

        #region IDataTable

        public int GetNextKey(bool useRuntimeKey)
        {
            if (useRuntimeKey)
            {
                // Runtime keys grow downward from the smallest key seen. With keys {-3, 7} this
                // returns -4, and with an empty table it returns -1. At int.MinValue it returns
                // -1.
                var primaryKey = this.minPrimaryKey;
                return primaryKey <= int.MinValue ? -1 : primaryKey - 1;
            }
            
            {
                // Otherwise keys grow upward. With keys {-3, 7} this returns 8, with an empty
                // table it returns 1, and a maximum of int.MaxValue throws OverflowException.
                var primaryKey = this.maxPrimaryKey;
                if (primaryKey >= int.MaxValue)
                {
                    throw new OverflowException();
                }
                return primaryKey + 1;
            }
        }

        #endregion

        public void UseSecondaryKey(ISecondaryKeys<TEntity> keys)
        {
            if (keys == null)
            {
                return;
            }

            if (this.secondaryKeys == null)
            {
                this.secondaryKeys = new BRARIMEX.Collections.DynamicArray<object>();
            }

            // There is no duplicate check, so an index registered twice receives each save and
            // delete twice. Entities already in the table are not indexed by this call.
            this.secondaryKeys.Add(keys);
        }

        protected void UpdateAutoKey(int key)
        {
            if (key > this.maxPrimaryKey)
            {
                this.maxPrimaryKey = key;
            }

            if (key < this.minPrimaryKey)
            {
                this.minPrimaryKey = key;
            }
        }

        /// <summary>
        /// Same steps as Add, but with no null check on entity.
        /// </summary>
        protected void AddUnsafe(TEntity entity)
        {
            AddUnsafe(entity.PrimaryKey, entity);
        }

        /// <summary>
        /// Stores the entity under the given key, which need not match entity.PrimaryKey. A
        /// duplicate key throws from Dictionary.Add.
        /// </summary>
        protected void AddUnsafe(int primaryKey, TEntity entity)
        {
            this.entities.Add(primaryKey, entity);
            UpdateAutoKey(primaryKey);
            SaveSecondaryKey(entity);
            OnAddEntity(entity);
        }

        protected void SaveSecondaryKey(TEntity entity)
        {
            if (this.secondaryKeys == null)
            {
                return;
            }

            var keys = this.secondaryKeys;
            for (var i = 0; i < keys.size; i++)
            {
                var sk = keys.array[i] as ISecondaryKeys<TEntity>;
                if (sk == null)
                {
                    continue;
                }

                sk.SaveKey(entity);
            }
        }

        protected void DeleteSecondaryKey(TEntity entity)
        {
            if (this.secondaryKeys == null)
            {
                return;
            }

            var keys = this.secondaryKeys;
            for (var i = 0; i < keys.size; i++)
            {
                var sk = keys.array[i] as ISecondaryKeys<TEntity>;
                if (sk == null)
                {
                    continue;
                }

                sk.DeleteKey(entity);
            }
        }

        /// <summary>
        /// Hook for subclasses, called after Add, AddUnsafe and Save have stored and indexed the
        /// entity.
        /// </summary>
        protected virtual void OnAddEntity(TEntity entity)
        {

        }

        /// <summary>
        /// Hook called with the entity that is leaving the table: by Delete before removal, and by
        /// Save before replacement.
        /// </summary>
        protected virtual void OnDeleteEntity(TEntity entity)
        {

        }

        public MemoryTable32<TEntity>.Enumerator GetEnumerator()
        {
            return new MemoryTable32<TEntity>.Enumerator(this);
        }
    }
}

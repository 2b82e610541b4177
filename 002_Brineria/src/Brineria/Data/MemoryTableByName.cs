using System;
using System.Collections.Generic;
using BRARIMEX;

namespace Brineria.Data
{
    /// <summary>
    /// An in-memory database table that accepts strings as the key type.
    /// </summary>
    public class MemoryTableByName<TEntity> : ITable, ITable<string, TEntity>, ITable<string>, IBatchTable<TEntity>
        where TEntity : class, ITableEntity<string>
    {
        /// <summary>
        /// Both comparers are built from the same equality type or comparer, so lookup keys match
        /// stored keys. A lookup key built with a different rule could miss an entry that is
        /// present.
        /// </summary>
        protected readonly IEqualityComparer<string> equality;
        /// <summary>
        /// Values are stored as object so the untyped ITable&lt;string&gt;.Find can return them as
        /// they are. The typed Find casts them back.
        /// </summary>
        protected readonly Dictionary<TextKey, object> entities;

        public MemoryTableByName(TextKeyEqualityType equalityType = TextKeyEqualityType.Latin)
        {
            this.equality = TextKey.GetTextEquality(equalityType);
            this.entities = new Dictionary<TextKey, object>(TextKey.GetEquality(equalityType));
        }

        public MemoryTableByName(IEqualityComparer<string> equality)
        {
            this.equality = equality;
            this.entities = new Dictionary<TextKey, object>(new TextKey.Equality(equality));
        }

        /// <summary>
        /// Gets the number of entities stored in this table.
        /// </summary>
        public int Count
        {
            get { return entities.Count; }
        }

        /// <summary>
        /// Delete all the entities in the table.
        /// </summary>
        public void DeleteAll()
        {
            entities.Clear();
        }

        /// <summary>
        /// Determine whether or not an entity exists using a unique key.
        /// </summary>
        public bool Exists(string key)
        {
            return entities.ContainsKey(new TextKey(key, equality));
        }

        /// <summary>
        /// Find an entity by its unique key.
        /// </summary>
        public TEntity Find(string key)
        {
            object entity;
            entities.TryGetValue(new TextKey(key, equality), out entity);
            // The result is null both when the key is missing and when the stored value is not a
            // TEntity.
            return entity as TEntity;
        }

        object ITable<string>.Find(string key)
        {
            object entity;
            entities.TryGetValue(new TextKey(key, equality), out entity);
            return entity;
        }

        /// <summary>
        /// Save an entity to this table, replacing any entity with the same key.
        /// Always returns 0.
        /// </summary>
        public int Save(TEntity entity)
        {
            if (entity == null)
            {
                throw new ArgumentNullException("entity");
            }

            var id = entity.PrimaryKey;
            // The indexer replaces an entry with an equal key instead of throwing, as Add would.
            entities[new TextKey(id, equality)] = entity;
            return 0;
        }

        /// <summary>
        /// Save many entities in this list, replacing any entities with the same keys.
        /// </summary>
        public void SaveMany(IList<TEntity> collection)
        {
            string id;
            TEntity entity;
            // The count is read once. A null entry throws when its PrimaryKey is read, and the
            // entries before it stay saved. If two entries share a key, the later one wins.
            for (int i = 0, count = collection.Count; i < count; ++i)
            {
                entity = collection[i];
                id = entity.PrimaryKey;
                entities[new TextKey(id, equality)] = entity;
            }
        }

        /// <summary>
        /// Deletes an entity by its unique key. Returns 0 if the entity was deleted.
        /// Returns -1 if an entity with the specified key was not found.
        /// </summary>
        public int Delete(string key)
        {
            // An empty table returns -1 without building a key.
            if (entities.Count < 1)
            {
                return -1;
            }

            // Delete the entity from the list of entities.
            if (entities.Remove(new TextKey(key, equality)))
            {
                return 0;
            }

            // Otherwise, return -1 indicating we failed to find an entity that 
            // matched the specified key.
            return -1;
        }
    }
}

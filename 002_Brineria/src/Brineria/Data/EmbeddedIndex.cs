using System.Collections.Generic;
using Common.Logging;

namespace Brineria.Data
{

#pragma warning disable 1591

    /// <summary>
    /// This class provides sufficient base functionality in order
    /// to look up a linked entity by key.
    /// </summary>
    /// <typeparam name="TEntity">The type of entity the index provides access to</typeparam>
    /// <typeparam name="TKey">The type of key to search by</typeparam>
    public class EmbeddedIndex<TEntity, TKey> : IIndexer<TEntity>, IRefIndex<TEntity, TKey>, IIndex<TEntity, TKey>
    {

        protected ILog log;

        protected System.Func<TEntity, TKey> indexBy;

        protected readonly IEqualityComparer<TKey> keyComparer;

        protected readonly Dictionary<TKey, TEntity> entities;

        public EmbeddedIndex(System.Func<TEntity, TKey> indexBy, IEqualityComparer<TKey> comparer = null)
        {
            this.indexBy = indexBy;
            entities = new Dictionary<TKey, TEntity>(comparer);
            // With a null comparer the dictionary picks its default one; reading it back keeps
            // KeyComparer non-null and matching the lookups.
            keyComparer = comparer ?? entities.Comparer;
            log = LogManager.GetLogger(GetType());
        }

        public IEqualityComparer<TKey> KeyComparer { get { return keyComparer; } }

        public TKey GetKey(TEntity entity) { return indexBy(entity); }

        public bool Exists(TKey key) { return entities.ContainsKey(key); }

        public TEntity Find(TKey key)
        {
            TEntity entity;
            if (entities.TryGetValue(key, out entity))
            {
                return entity;
            }
            // A missing key and a stored default entity both return default(TEntity).
            return default(TEntity);
        }

        public EntityRef<TEntity, TKey> Ref()
        {
            return Ref(default(TKey));
        }

        public EntityRef<TEntity, TKey> Ref(TEntity entity)
        {
            var entityKey = indexBy(entity);
            var entityIdentity = Find(entityKey);
            // Requires the exact instance stored under its key; otherwise this only logs an error
            // and still builds the reference from the key alone.
            if (entityIdentity == null || !ReferenceEquals(entity, entityIdentity))
            {
                log.ErrorFormat("You're trying to create indirect reference to entity with ID:'{0}' by instance that doesn't belong to repository!", entityKey);                
            }
            return Ref(entityKey);
        }

        public EntityRef<TEntity, TKey> Ref(TKey key)
        {
            return new IndexEntityRef<TEntity, TKey>(this, key);
        }

        public void SaveIndexOf(TEntity entity)
        {
            var entityKey = indexBy(entity);
            // Saving again under an existing key replaces the earlier entity.
            entities[entityKey] = entity;
        }

        public void DeleteIndexOf(TEntity entity)
        {
            var entityKey = indexBy(entity);
            // The key is recomputed now, so an entity whose key changed since saving is not
            // removed; an absent key is ignored.
            entities.Remove(entityKey);
        }

        public void DeleteIndexOfAll()
        {
            entities.Clear();
        }
    }

    /// <summary>
    /// This class provides the most basic implementation of a repository embedded into your application,
    /// keyed by an int.
    /// </summary>
    /// <typeparam name="TEntity">The type of entity the repository provides access to</typeparam>
    public abstract class EmbeddedRepository<TEntity> : EmbeddedRepository<TEntity, int>
    {
        /// <summary>
        /// A null comparer is replaced by BRARIMEX.Int32Comparer.Default before reaching the base.
        /// </summary>
        protected EmbeddedRepository(IEqualityComparer<int> comparer = null) : base(comparer == null ? BRARIMEX.Int32Comparer.Default : comparer) { }
    }
#pragma warning restore 1591
}

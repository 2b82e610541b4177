/*
 * Storage contracts for keyed entity tables: a base table with a count and bulk delete, key
 * lookups and deletes, typed save and find, batch saves, secondary keys and a factory lookup by
 * key.
 */
using System.Collections.Generic;

namespace Brineria.Data
{
    public interface IBatchTable<TEntity>
    {
        void SaveMany(IList<TEntity> collection);
    }

    public interface IFactoryTable<TKey, TEntity>
    {
        TEntity Require(TKey key);
    }

    public interface ISecondaryKey<TEntity, TKey>
    {
        TKey GetKey(TEntity entity);
        IEqualityComparer<TKey> Equality { get; }
    }

    public interface ISecondaryKeys<TEntity>
    {
        void SaveKey(TEntity entity);
        void DeleteKey(TEntity entity);
        void ClearKeys();
    }

    public interface ITable
    {
        int Count { get; }
        void DeleteAll();
    }

    public interface ITableEntity<TKey>
    {
        TKey PrimaryKey { get; }
    }

    public interface ITable<TKey> : ITable
    {
        bool Exists(TKey key);
        object Find(TKey key);
        int Delete(TKey key);
    }

    public interface ITable<TKey, TEntity> : ITable, ITable<TKey>
    {
        int Save(TEntity entity);
        /// <summary>
        /// Redeclared with new so it returns TEntity; the object-returning Find from
        /// ITable&lt;TKey&gt; stays reachable through that interface.
        /// </summary>
        new TEntity Find(TKey key);
    }
}

namespace Brineria.Data
{
    /// <summary>
    /// Provides extension methods for the Moana database tables.
    /// </summary>
    public static class TableExtensions
    {
        /// <summary>
        /// Create a database that tables can use to keep track of entities using secondary keys.
        /// </summary>
        public static MemorySecondaryKeys32<TEntity, TKey> CreateSecondaryKey<TEntity, TKey>(this MemoryTable32<TEntity> table, ISecondaryKey<TEntity, TKey> secondary) where TEntity : class, ITableEntity<int>
        {
            // The secondary keys are registered with the table before they are returned. The
            // caller therefore receives the same instance the table uses.
            var secondaries = new MemorySecondaryKeys32<TEntity, TKey>(table, secondary);
            table.UseSecondaryKey(secondaries);
            return secondaries;
        }
    }
}

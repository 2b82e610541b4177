using System;

namespace BRARIMEX.Data
{
    /// <summary>Contains extension methods for the <see cref="IKeyData{TKey,TEntity}"/> interface.</summary>
    public static class KeyDataExtensions
    {
        /// <summary>
        /// Tries to get the object with specified key from the data object. If there is no object with such a key in the
        /// database, this method will not throw exception.
        /// </summary>
        /// <typeparam name="TKey">Type of key.</typeparam>
        /// <typeparam name="TEntity">Type of object.</typeparam>
        /// <param name="data">A data object to take object from.</param>
        /// <param name="key">Key of an object to take.</param>
        /// <param name="value">Value of the object with specified key (if it exists).</param>
        /// <returns>True if the data object contains an object with specified key. False - otherwise.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="key"/> is null.</exception>
        public static bool TryGetValue<TKey, TEntity>(this IKeyData<TKey, TEntity> data, TKey key, out TEntity value)
        {
            // A null key is the only exception that escapes. For a value-type TKey this check
            // never fires.
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            // Any exception from the indexer, not only a missing key, counts as absent.
            try
            {
                value = data[key];
                return true;
            }
            catch
            {
                // value becomes default(TEntity) whenever the lookup throws.
                value = default(TEntity);
                return false;
            }
        }

        /// <summary>
        /// Tries to get the object with specified key from the data object. If there is no object with such a key in the
        /// database, this method will not throw exception.
        /// </summary>
        /// <typeparam name="TKey">Type of key.</typeparam>
        /// <typeparam name="TEntity">Type of object.</typeparam>
        /// <param name="data">A data object to take object from.</param>
        /// <param name="key">Key of an object to take.</param>
        /// <param name="def">Value to return if data contains no object with specified key.</param>
        /// <returns>Value of the object with specified key (if it exists) or <paramref name="def"/>.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="key"/> is null.</exception>
        public static TEntity GetValue<TKey, TEntity>(this IKeyData<TKey, TEntity> data, TKey key, TEntity def = default(TEntity))
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }
            // As in TryGetValue, any exception from the indexer returns def.
            try
            {
                return data[key];
            }
            catch
            {
                return def;
            }
        }
    }
}

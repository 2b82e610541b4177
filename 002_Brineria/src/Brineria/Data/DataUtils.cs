using System;

namespace Brineria.Data
{
    public static class DataUtils
    {
   
        /// <summary>
        /// Get the key of a key container
        /// </summary>
        /// <typeparam name="TKey">Type of key</typeparam>
        /// <param name="keyRef">The key container to read</param>
        /// <param name="defaultKey">If no keyRef exists, specify a default key to use</param>
        /// <returns>The key in the container or the default key</returns>
        public static TKey Key<TKey>(this IKeyRef<TKey> keyRef, TKey defaultKey = default(TKey))
        {
            // A null container yields defaultKey; a container's own key is returned as is, even
            // when it equals default(TKey).
            return keyRef != null ? keyRef.Key : defaultKey;
        }

        /// <summary>
        /// Get the entity of a reference
        /// </summary>
        /// <typeparam name="TEntity">Type of entity</typeparam>
        /// <param name="entityRef">The reference to read</param>
        /// <param name="defaultEntity">The default entity to use if no reference is provided</param>
        /// <returns>The referenced entity or, if no reference was supplied, the default</returns>
        public static TEntity Entity<TEntity>(this IEntityRef<TEntity> entityRef, TEntity defaultEntity = default(TEntity))
        {
            // Only a missing reference falls back to defaultEntity; a reference whose Entity is
            // null still returns null.
            return entityRef != null ? entityRef.Entity : defaultEntity;
        }

        /// <summary>
        /// Update an entities reference policy
        /// </summary>
        /// <typeparam name="T">The entity provided</typeparam>
        /// <param name="entityRef">The entity with the reference to update</param>
        /// <param name="value">The new policy to apply</param>
        /// <returns>The entity modified</returns>
        public static T WithPolicy<T>(this T entityRef, IRefPolicy value)
            where T : IEntityRef
        {
            // A null entityRef is returned unchanged, so calls can be chained without a null
            // check.
            if (entityRef != null)
            {
                entityRef.Policy = value;
            }
            return entityRef;
        }
    }
}

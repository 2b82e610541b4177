namespace BRARIMEX.Collections
{
    public static class PoolObjectExtensions
    {
        public static bool TryRelease(this IHavePool instance)
        {
            // False when there is no instance or no pool, or when the pool rejects the object.
            return instance != null 
                   && instance.Pool != null 
                   && instance.Pool.ReturnObject( instance ); 
        }

        /// <summary>
        /// Releases the object through its pooled component; false when it has none.
        /// </summary>
        public static bool TryRelease(this UnityEngine.GameObject gameObject)
        {
            return gameObject != null && gameObject.GetComponent<IHavePool>().TryRelease();
        }
    }
}

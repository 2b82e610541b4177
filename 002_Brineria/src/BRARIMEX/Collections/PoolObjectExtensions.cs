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
    }
}

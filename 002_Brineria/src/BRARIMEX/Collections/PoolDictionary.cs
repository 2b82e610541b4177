/*
 * Builds an AnonymousPoolDictionary from a factory delegate taking the dictionary and a key; the
 * second overload supplies one that ignores both and returns a new TPool from its parameterless
 * constructor.
 */
namespace BRARIMEX.Collections
{
    public abstract class PoolDictionary
    {
        protected PoolDictionary()
        {
        }

        public static PoolDictionary<TKey, TPool, TObject> Create<TKey, TPool, TObject>(PoolFactoryDelegate<TKey, TPool, TObject> factory)
            where TPool : Pool<TObject>
        {
            return new AnonymousPoolDictionary<TKey, TPool, TObject>(factory);
        }
        public static PoolDictionary<TKey, TPool, TObject> Create<TKey, TPool, TObject>()
            where TPool : Pool<TObject>, new()
        {
            return new AnonymousPoolDictionary<TKey, TPool, TObject>( (PoolDictionary<TKey, TPool, TObject> creator, TKey key) => new TPool());
        }
    }
}

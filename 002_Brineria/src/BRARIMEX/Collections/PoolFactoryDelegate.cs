/*
 * Factory signature that builds the pool for a key, given the PoolDictionary that creates it.
 */
namespace BRARIMEX.Collections
{
	public delegate TPool PoolFactoryDelegate<TKey, TPool, TObject>(PoolDictionary<TKey, TPool, TObject> creator, TKey key)
		where TPool : Pool<TObject>;
}

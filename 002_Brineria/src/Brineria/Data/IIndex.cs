/*
 * Key lookups: an untyped index returning object, and a typed index that can also derive an
 * entity's key.
 */
using System.Collections.Generic;


namespace Brineria.Data
{
	public interface IIndex<TKey>
	{
		IEqualityComparer<TKey> KeyComparer { get; }
		bool Exists(TKey key);
		object Find(TKey key);
	}

	public interface IIndex<TEntity, TKey>
	{
		IEqualityComparer<TKey> KeyComparer { get; }
		TKey GetKey(TEntity entity);
		bool Exists(TKey key);
		TEntity Find(TKey key);
	}
}

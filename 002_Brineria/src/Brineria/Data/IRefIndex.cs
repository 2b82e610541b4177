/*
 * Typed index that also hands out entity references, created from nothing, from a key or from an
 * entity.
 */
namespace Brineria.Data
{
	public interface IRefIndex<TEntity, TKey> : IIndex<TEntity, TKey>
	{
		EntityRef<TEntity, TKey> Ref();
		EntityRef<TEntity, TKey> Ref(TKey key);
		EntityRef<TEntity, TKey> Ref(TEntity entity);
	}
}

/*
 * Read-only lookup of an entity by key through an indexer.
 */
namespace BRARIMEX.Data
{
	public interface IKeyData<TKey, TEntity>
	{
		TEntity this[TKey key] { get; }
	}
}

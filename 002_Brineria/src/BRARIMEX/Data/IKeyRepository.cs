/*
 * Combines a repository with key lookup and adds no members of its own.
 */
namespace BRARIMEX.Data
{
	public interface IKeyRepository<TKey, TEntity> : IRepository<TEntity>, IKeyData<TKey, TEntity>
	{
	}
}

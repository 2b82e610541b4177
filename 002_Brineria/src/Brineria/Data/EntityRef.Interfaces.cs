/*
 * References that expose a key, a settable resolution policy, or the resolved entity.
 */
namespace Brineria.Data
{
	public interface IKeyRef<TKey>
	{
		TKey Key { get; }
	}

	public interface IEntityRef
	{
		IRefPolicy Policy { get; set; }
	}

	public interface IEntityRef<TEntity> : IEntityRef
	{
		TEntity Entity { get; }
	}
}

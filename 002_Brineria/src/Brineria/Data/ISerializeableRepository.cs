using Brineria.ResourceSystem;
using BRARIMEX.Serialization;


namespace Brineria.Data
{
	/// <summary>
	/// Repository that builds entities from packed data; Fetch also stores the result, Create does
	/// not.
	/// </summary>
	public interface ISerializeableRepository<TEntity> : ITable
	{
		/// <summary>Creates a new instance from packed data and adds it to the repository.</summary>
		/// <param name="attributes">Packed data about the object.</param>
		TEntity Fetch(IPackReadOnly attributes);
		/// <summary>Creates a new instance from packed data.</summary>
		/// <param name="attributes">Packed data about the object.</param>
		TEntity Create(IPackReadOnly attributes);
	}

	public interface ISerializeableRepository<TEntity, TKey> : ISerializeableRepository<TEntity>, IIndex<TEntity, TKey>
	{
		/// <summary>
		/// Restores the entity with the given key; attributes are optional.
		/// </summary>
		TEntity Recover(TKey key, IPackReadOnly attributes = null);
	}
}

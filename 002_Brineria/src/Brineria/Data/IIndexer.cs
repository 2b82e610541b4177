namespace Brineria.Data
{
	/// <summary>Internally used to create indices upon/across the table.</summary>
	public interface IIndexer<TEntity>
	{
		/// <summary>
		/// Keeps the index in sync with the table as entities are saved and deleted.
		/// </summary>
		void SaveIndexOf(TEntity entity);
		void DeleteIndexOf(TEntity entity);
		void DeleteIndexOfAll();
	}
}

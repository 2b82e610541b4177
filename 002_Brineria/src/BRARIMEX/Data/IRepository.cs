/*
 * Enumerable entity store with count, save, delete and clear operations.
 */
using System.Collections.Generic;

namespace BRARIMEX.Data
{
	public interface IRepository<TEntity> : IEnumerable<TEntity>
	{
		int Count { get; }

		void Save(TEntity entity);

		void Delete(TEntity entity);

		void Clear();
	}
}

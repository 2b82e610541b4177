/*
 * Keeps entities in a HashSet, so equal entities share one slot and iteration order is undefined.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Data.Runtime
{
	public class RuntimeRepository<TEntity> : RuntimeRepositoryBase<TEntity>
	{
		public RuntimeRepository()
		{
			_hashSet = new HashSet<TEntity>();
		}

		protected override ICollection<TEntity> Collection { get { return _hashSet; } }
		private readonly HashSet<TEntity> _hashSet;
	}
}

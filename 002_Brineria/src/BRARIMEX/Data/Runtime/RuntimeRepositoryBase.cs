/*
 * Implements the repository operations on whatever collection a subclass supplies through
 * Collection.
 */
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Data.Runtime
{
	public abstract class RuntimeRepositoryBase<TEntity> : Repository<TEntity>
	{
		protected abstract ICollection<TEntity> Collection { get; }

		public override int Count { get { return Collection.Count; } }
		
		public override void Save(TEntity entity)
		{
			// Remove before Add makes the new instance the stored one; a HashSet's Add alone would
			// keep the old equal instance.
			Collection.Remove(entity);
			Collection.Add(entity);
		}

		public override void Delete(TEntity entity)
		{
			Collection.Remove(entity);
		}

		public override void Clear()
		{
			Collection.Clear();
		}

		public override IEnumerator<TEntity> GetEnumerator()
		{
			return Collection.GetEnumerator();
		}
	}
}

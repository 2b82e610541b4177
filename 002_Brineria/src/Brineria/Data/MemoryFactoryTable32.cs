/*
 * Makes int-keyed entities on demand: Create takes the next key from GetNextKey, Require returns
 * the stored entity for a key or makes and stores one, and both add new entities through
 * AddUnsafe.
 */
using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Brineria.Data
{
	public abstract class MemoryFactoryTable32<TEntity>:MemoryTable32<TEntity>,IFactoryTable<int, TEntity> where TEntity:class, ITableEntity<int>
	{
		protected MemoryFactoryTable32()
		{
		}

		public TEntity Create(bool useRuntimeKey)
		{
			int key = GetNextKey(useRuntimeKey);
			TEntity entity = CreateEntity(key);

			AddUnsafe(key, entity);
			return entity;
		}

		public TEntity Require(int key)
		{
			object entity;
			if(entities.TryGetValue(key, out entity) == true)
			{
				return entity as TEntity;
			}

			TEntity value = CreateEntity(key);
			AddUnsafe(key, value);

			return value;
		}

		protected abstract TEntity CreateEntity(int key);
	}
}

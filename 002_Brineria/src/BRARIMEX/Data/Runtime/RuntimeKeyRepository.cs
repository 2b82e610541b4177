/*
 * Stores entities in memory under a primary key that GetKey takes from each entity. An optional
 * second key is kept in a map from second key to primary key. The keyed collection calls back into
 * the repository for keys, so GetKey decides identity for lookups, Save and the indexer. Save
 * replaces any entity that has the same primary key. The two-key form also records the saved
 * entity's second key, and its Delete and Clear keep the map in step. The nested Anonymous classes
 * take the key functions as delegates instead of being subclassed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BRARIMEX.Data.Runtime
{
	public abstract class RuntimeKeyRepository<TKey, TEntity> : RuntimeRepositoryBase<TEntity>, IKeyRepository<TKey, TEntity>
	{
		public abstract TKey GetKey(TEntity entity);
	
		protected KeyedCollection<TKey, TEntity> keyedCollection;

		protected RuntimeKeyRepository()
		{
			keyedCollection = new EntityCollection(this);
		}

		protected sealed override ICollection<TEntity> Collection { get { return keyedCollection; } }

		public class Anonymous : RuntimeKeyRepository<TKey, TEntity>
		{
			private readonly Func<TEntity, TKey> _function;

			public Anonymous(Func<TEntity, TKey> function)
			{
				if (function == null)
					throw new ArgumentNullException("function");
				_function = function;
			}

			public override TKey GetKey(TEntity entity)
			{
				return _function(entity);
			}
		}

		/// <summary>
		/// Throws KeyNotFoundException when no entity has that key, as KeyedCollection's indexer
		/// does.
		/// </summary>
		public TEntity this[TKey key] { get { return keyedCollection[key]; } }

		private class EntityCollection : KeyedCollection<TKey, TEntity>
		{
			private readonly RuntimeKeyRepository<TKey, TEntity> _source;

			public EntityCollection(RuntimeKeyRepository<TKey, TEntity> source)
			{
				_source = source;
			}

			protected override TKey GetKeyForItem(TEntity item)
			{
				return _source.GetKey(item);
			}
		}

		public override void Save(TEntity entity)
		{
			if(entity == null)
			{
				return;
			}

			var key = GetKey(entity);
			// Removing by key first turns a duplicate key into a replacement, since
			// KeyedCollection.Add throws on a key already present. The saved entity moves to the
			// end of the order.
			keyedCollection.Remove(key);
			keyedCollection.Add(entity);
		}
	}

	public abstract class RuntimeKeyRepository<TKey, TKey2, TEntity> : RuntimeKeyRepository<TKey, TEntity>, IKeyData<TKey2, TEntity>
	{
		protected abstract TKey2 GetSecondaryKey(TEntity entity);

		/// <summary>
		/// Maps each second key to the primary key of the entity holding it. Two primary keys
		/// cannot share one second key; the last save wins.
		/// </summary>
		protected Dictionary<TKey2, TKey> keyMap;

		protected RuntimeKeyRepository(IEqualityComparer<TKey2> secondaryKeyEquality = null) : base()
		{
			keyMap = new Dictionary<TKey2, TKey>(secondaryKeyEquality ?? EqualityComparer<TKey2>.Default);
		}

		public class Anonymous : RuntimeKeyRepository<TKey, TKey2, TEntity>
		{
			private readonly Func<TEntity, TKey> _primaryKey;
			private readonly Func<TEntity, TKey2> _secondaryKey;

			public Anonymous(Func<TEntity, TKey> primaryKey, Func<TEntity, TKey2> secondaryKey, IEqualityComparer<TKey2> secondaryKeyEquality = null) : base(secondaryKeyEquality)
			{
				if(primaryKey == null)
					throw new ArgumentNullException("primaryKey");
				if (secondaryKey == null)
					throw new ArgumentNullException("secondaryKey");
				_primaryKey = primaryKey;
				_secondaryKey = secondaryKey;
			}

			public override TKey GetKey(TEntity entity)
			{
				return _primaryKey(entity);
			}

			protected override TKey2 GetSecondaryKey(TEntity entity)
			{
				return _secondaryKey.Invoke(entity);
			}
		}

		public TEntity this[TKey2 key] { get { return GetByKey2(key); } }
		
		public TEntity GetByKey2(TKey2 secondaryKey)
		{
			if(keyMap == null || keyMap.Count<1)
			{
				return default(TEntity);
			}
			if(keyedCollection == null || keyedCollection.Count<1)
			{
				return default(TEntity);
			}

			TKey key;
			// An unknown second key gives default instead of throwing.
			if(!keyMap.TryGetValue(secondaryKey, out key))
			{
				return default(TEntity);
			}
			return keyedCollection[key];
		}

		public override void Save(TEntity entity)
		{
			// An entity replaced under the same primary key gives up its secondary key, unless a
			// later save has given that secondary key to another entity.
			if(entity != null && keyedCollection.Contains(GetKey(entity)))
			{
				TKey mapped;
				var oldKey = GetSecondaryKey(keyedCollection[GetKey(entity)]);
				if(keyMap.TryGetValue(oldKey, out mapped) && keyedCollection.Comparer.Equals(mapped, GetKey(entity)))
					keyMap.Remove(oldKey);
			}
			// The base call returns on a null entity, but GetSecondaryKey below still runs on it.
			base.Save(entity);
			var key = GetSecondaryKey(entity);
			keyMap[key] = GetKey(entity);
		}

		public override void Delete(TEntity entity)
		{
			base.Delete(entity);
			var key = GetSecondaryKey(entity);
			// The map entry goes by the second key of the entity passed in, not of the stored one.
			keyMap.Remove(key);
		}

		public override void Clear()
		{
			base.Clear();
			keyMap.Clear();
		}
	}
}

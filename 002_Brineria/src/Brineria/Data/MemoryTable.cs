/*
 * Stores table rows in a dictionary keyed by primary key, with the values held as object.
 * MemoryTable<TKey> and MemoryTable32 give untyped lookup, counting, deletion and random picks.
 * MemoryTable<TKey, TEntity> adds typed access and keeps every registered secondary-key index in
 * step: it removes an entity's index entries before that entity is replaced or deleted, and adds
 * them after it is stored. The Delete methods report 0 when a row was removed and -1 when the key
 * was absent.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Brineria.Data
{
	public class MemoryTable<TKey>:ITable, ITable<TKey>
	{
		protected readonly Dictionary<TKey, object> entities;

		public MemoryTable():this(new Dictionary<TKey, object>())
		{
		}

		/// <summary>
		/// The dictionary is used as given, not copied, so the caller and the table share it.
		/// </summary>
		public MemoryTable(Dictionary<TKey, object> entities)
		{
			this.entities = entities;
		}

		public int Count
		{
			get
			{
				return entities.Count;
			}
		}

		public bool Exists(TKey key)
		{
			return this.entities.ContainsKey(key);
		}

		public object Find(TKey key)
		{
			object entity;
			entities.TryGetValue(key, out entity);
			return entity;
		}

		public virtual int Delete(TKey key)
		{
			return entities.Remove(key) ? 0 : -1;
		}

		public void DeleteAll()
		{
			entities.Clear();
		}

		/// <summary>
		/// Picks i in 0..Count-1 and advances a fresh enumerator i+1 times, which lands on the i-th
		/// entry in dictionary order; for example, Count 3 and i 2 give three MoveNext calls and
		/// the third key. The walk costs O(Count).
		/// </summary>
		public bool GetRandomKey(out TKey key, System.Random randomizer = null)
		{
			if( entities == null || entities.Count < 1)
			{
				key = default(TKey); return false;
			}

			var enumerator = entities.GetEnumerator();
			for(int i = (randomizer ?? BRARIMEXMath.Random).Next(0, entities.Count); i >= 0; i--)
			{
				enumerator.MoveNext();
			}

			key = enumerator.Current.Key;
			return true;
		}
	}

	public class MemoryTable<TKey, TEntity>:MemoryTable<TKey>, ITable<TKey, TEntity>, IBatchTable<TEntity> where TEntity:class, ITableEntity<TKey>
	{
		/// <summary>
		/// Holds ISecondaryKeys&lt;TEntity&gt; instances as object and stays null until
		/// UseSecondaryKey registers the first one.
		/// </summary>
		protected DynamicArray<object> secondaryKeys;

		public MemoryTable()
		{
		}

		public TEntity this[TKey key]
		{
			get
			{
				object entity; return entities.TryGetValue(key, out entity) ? entity as TEntity : null;
			}
		}

		public void Add(TEntity entity)
		{
			if(entity == null) { throw new ArgumentNullException("entity"); }

			var key = entity.PrimaryKey;
			// Dictionary.Add throws on a duplicate key before any index is touched, so the indexes
			// stay unchanged when it fails.
			this.entities.Add(key, entity);
			SaveSecondaryKey(entity);
		}

		public TEntity Find(TKey key)
		{
			object entity;
			entities.TryGetValue(key, out entity);
			return entity as TEntity;
		}

		public int Save(TEntity entity)
		{
			if(entity == null) { throw new ArgumentNullException("entity"); }

			var key = entity.PrimaryKey;

			{
				object oldEntity;
				// The stored version's index entries are removed first. Its secondary key may
				// differ from the new one's, and those entries would otherwise keep pointing at
				// this row.
				if(entities.TryGetValue(key, out oldEntity) == true)
				{
					DeleteSecondaryKey(oldEntity as TEntity);
				}
			}

			entities[key] = entity;
			SaveSecondaryKey(entity);
			return 0;
		}

		public void SaveMany(IList<TEntity> collection)
		{
			if( collection == null) { return;}

			for(int index = 0, size = collection.Count; index < size; index++)
			{
				Save( collection[ index]);
			}
		}

		public override int Delete(TKey key)
		{
			object entity;

			if( entities.TryGetValue( key, out entity) == false ){ return -1;}

			// Index entries are removed while the entity is still known, and only then the row.
			DeleteSecondaryKey( entity as TEntity);
			entities.Remove( key);
			return 0;
		}

		public TEntity GetRandomEntity(System.Random randomizer = null)
		{
			TKey key;
			if( GetRandomKey(out key, randomizer) == false ){ return null;}

			return entities[ key] as TEntity;
		}

		public void UseSecondaryKey(ISecondaryKeys<TEntity> keys)
		{
			if( keys == null) { return;}

			if( secondaryKeys == null) { secondaryKeys = new DynamicArray<object>();}

			secondaryKeys.Add( keys);
		}

		protected void AddUnsafe(TEntity entity)
		{
			AddUnsafe(entity.PrimaryKey, entity);
		}

		protected void AddUnsafe(TKey key, TEntity entity)
		{
			this.entities.Add(key, entity);
			SaveSecondaryKey(entity);
		}

		protected void SaveSecondaryKey(TEntity entity)
		{
			if(secondaryKeys == null) { return;}

			// Walks only the first size slots of the backing array and skips any slot that does
			// not hold an ISecondaryKeys<TEntity>.
			for(int i = 0; i < secondaryKeys.size; i++)
			{
				ISecondaryKeys<TEntity> keys = secondaryKeys.array[i] as ISecondaryKeys<TEntity>;
				if(keys == null) { continue;}

				keys.SaveKey(entity);
			}
		}

		protected void DeleteSecondaryKey(TEntity entity)
		{
			if(secondaryKeys == null) { return;}

			for(int i = 0; i < secondaryKeys.size; i++)
			{
				ISecondaryKeys<TEntity> keys = secondaryKeys.array[i] as ISecondaryKeys<TEntity>;
				if(keys == null) { continue;}

				keys.DeleteKey(entity);
			}
		}

		public Enumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// A mutable struct: key and value hold the current row after each true MoveNext, and value
		/// is null for a stored object that is not a TEntity. Copies advance independently.
		/// </summary>
		public struct Enumerator
		{
			private bool moveNext;
			private Dictionary<TKey, object>.Enumerator e;

			public TKey key;
			public TEntity value;

			public Enumerator(MemoryTable<TKey, TEntity> table)
			{
				// A null table or dictionary leaves the enumerator empty, so MoveNext returns
				// false at once.
				moveNext = table != null && table.entities != null;
				e = moveNext == true ? table.entities.GetEnumerator() : default( Dictionary<TKey,object>.Enumerator);
				key = default( TKey);
				value = null;
			}

			public bool MoveNext()
			{
				if( moveNext == false ){ return false;}

				moveNext=e.MoveNext();
				if( moveNext == false){ return false;}

				var c = e.Current;
				key = c.Key;
				value = c.Value as TEntity;
				return true;
			}
		}
	}

	public class MemoryTable32:ITable, ITable<int>
	{
		protected readonly Dictionary<int, object> entities;

		public MemoryTable32():this(new Dictionary<int, object>())
		{
		}

		public MemoryTable32(Dictionary<int, object> entities)
		{
			this.entities = entities;
		}

		public int Count
		{
			get
			{
				return entities.Count;
			}
		}

		public bool GetRandomKey(out int key, System.Random randomizer = null)
		{
			if( entities == null || entities.Count < 1)
			{
				key = default(int); return false;
			}

			var enumerator = entities.GetEnumerator();
			for(int i = (randomizer ?? BRARIMEXMath.Random).Next(0, entities.Count); i >= 0; i--)
			{
				enumerator.MoveNext();
			}

			key = enumerator.Current.Key;
			return true;
		}

		public bool Exists(int key)
		{
			return entities.ContainsKey(key);
		}

		public object Find(int key)
		{
			object entity;
			entities.TryGetValue(key, out entity);
			return entity;
		}

		public virtual int Delete(int key)
		{
			return entities.Remove(key) ? 0 : -1;
		}

		public void CopyTo(ICollection<object> collection)
		{
			var enumerator = entities.GetEnumerator();
			while(enumerator.MoveNext())
			{
				collection.Add(enumerator.Current.Value);
			}
		}

		public void DeleteAll()
		{
			this.entities.Clear();
		}
	}
}

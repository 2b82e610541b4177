using System;
using System.Collections;
using System.Collections.Generic;
using Common.Logging;
using BRARIMEX;

namespace Brineria.Data
{
	/// <summary>
	/// Keyed in-memory store for entities of one type. Every add, save and delete is mirrored into
	/// each registered secondary index, so index lists never drift from the dictionary.
	/// </summary>
	public abstract class EmbeddedRepository<TEntity, TKey>
        : ITable, IIndex<TEntity, TKey>, IIndex<TKey>, IRefIndex<TEntity, TKey>
	{
		protected ILog log;
		
		/// <summary>
		/// Holds the EmbeddedIndex instances created by IndexBy. They are stored as object and cast
		/// to IIndexer&lt;TEntity&gt; when notified.
		/// </summary>
		protected BRARIMEX.ArrayRange<object>		indexers;			
		protected readonly IEqualityComparer<TKey>		keyComparer;			
		protected readonly Dictionary<TKey, TEntity>	entities;
		
		protected bool	allowEntityPatch = false;
		
		
		public abstract TKey GetKey(TEntity entity);
		
		
		protected EmbeddedRepository(IEqualityComparer<TKey> comparer = null)
		{
			this.entities = new Dictionary<TKey, TEntity>(comparer);
            // When no comparer is passed, the dictionary's default comparer is exposed, so
            // references compare keys exactly as the dictionary does.
            this.keyComparer = comparer ?? entities.Comparer;
            
            this.log = LogManager.GetLogger(GetType());
		}
		
		/// <summary>
		/// Non-generic lookup. It returns null rather than default(TEntity), so a miss on a
		/// value-type entity still reads as "not found".
		/// </summary>
		object IIndex<TKey>.Find(TKey key)
		{
			TEntity entity;
			
			if (entities.TryGetValue(key, out entity))
				return entity;
			
			return null;
		}
		
		/// <summary>Gets the <see cref="IEqualityComparer"/> that is used to determine equality of keys for the dictionary.</summary>
		/// <returns>The <see cref="IEqualityComparer"/> generic interface implementation that is used to determine equality of keys for the current <see cref="EmbeddedRepository&lt;TKey, TEntity&gt;"/> and to provide hash values for the keys.</returns>
		public IEqualityComparer<TKey> KeyComparer { get { return keyComparer; } }
		
		/// <summary>Gets the number of key/value pairs contained in the <see cref="EmbeddedRepository&lt;TKey, TEntity&gt;"/>.</summary>
		/// <returns>The number of key/value pairs contained in the <see cref="EmbeddedRepository&lt;TKey, TEntity&gt;"/>.</returns>
		public int Count { get { return entities.Count; } }
		
		/// <summary>Gets the value associated with the specified key.</summary>
		/// <param name="key">The key of the value to find.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="key" /> is null.</exception>
		public TEntity this[TKey key]
		{
			get
			{
				TEntity value;
				if(entities.TryGetValue(key, out value))
					return value;
				return default(TEntity);
			}
		}
		
		/// <summary>Determines whether the <see cref="EmbeddedRepository&lt;TKey, TEntity&gt;"/> contains the specified key.</summary>
		/// <returns>true if the <see cref="EmbeddedRepository&lt;TKey, TEntity&gt;"/> contains an element with the specified key; otherwise, false.</returns>
		/// <param name="key">The key of the value to find.</param>
		public bool Exists(TKey key)
		{
			return entities.ContainsKey(key);
		}
		
		public TEntity Find(TKey key)
		{
			TEntity entity;
			if(entities.TryGetValue(key, out entity))
				return entity;
			return default(TEntity);
		}
		
		/// <summary>
		/// Creates a reference holding default(TKey), which can later be pointed at an entity
		/// through its Key or Entity setter.
		/// </summary>
		public EntityRef<TEntity, TKey> Ref()
		{
			return Ref(default(TKey));
		}
		
		/// <summary>
		/// The reference is built from the entity's key, not the instance. If another instance is
		/// stored under that key, the reference resolves to the stored one; that mismatch is only
		/// logged.
		/// </summary>
		public EntityRef<TEntity, TKey> Ref(TEntity entity)
		{
			if((object)entity == null)
			{
				log.Error("Trying to create indirect reference to null");
				return null;
			}
			
			var references	= GetKey(entity);
			var inside		= Find(references);
			
			if((object)inside == null || !ReferenceEquals(entity, inside))
				LogUtils.Log(log, LogLevel.Error, "You're trying to create indirect reference to entity with ID:'{0}' by instance that doesn't belong to repository!", references);

			return Ref(references);
		}
		
		public virtual EntityRef<TEntity, TKey> Ref(TKey key)
		{
			return new IndexEntityRef<TEntity, TKey>(this, key);
		}

		/// <summary>
		/// Linear scan in dictionary order; returns the first match, or default when nothing
		/// matches or the store is empty.
		/// </summary>
		public TEntity Find(Predicate<TEntity> predicate)
		{
			if(entities.Count > 0)
			{
				var e = entities.GetEnumerator();
				
				while(e.MoveNext())
					if(predicate(e.Current.Value))
						return e.Current.Value;
			}
			
			return default(TEntity);
		}
		/// <summary>
		/// Returns the live value collection, not a snapshot; adding or removing entities while
		/// enumerating it throws.
		/// </summary>
		public IEnumerable<TEntity>	FindAll()
		{
			return entities.Values;
		}
		/// <summary>
		/// The Count &lt; 0 test never fires; an empty store simply yields nothing. The filter runs
		/// lazily, only as the result is enumerated.
		/// </summary>
		public IEnumerable<TEntity>	FindAll(Predicate<TEntity> predicate)
		{
			if(entities.Count < 0)
				yield break;
			
			var e = entities.GetEnumerator();
			while(e.MoveNext())
				if(predicate(e.Current.Value))
					yield return e.Current.Value;
		}
		
		/// <summary>Adds the specified key and value to the <see cref="EmbeddedRepository&lt;TKey, TEntity&gt;"/>.</summary>
		/// <param name="entity">The entity to add.</param>
		public void Add(TEntity entity)
		{
			if((object)entity == null)
				throw new ArgumentNullException("entity");

			// Add throws on a duplicate key because Dictionary.Add does. Use Save to replace or
			// merge.
			var key = GetKey(entity);
			
			entities.Add(key, entity);
			
			OnSave(entity);
		}
		
		/// <summary>Adds the specified key and value to the <see cref="EmbeddedRepository&lt;TKey, TEntity&gt;"/>.</summary>
		/// <param name="key">The key of the entry to add.</param>
		/// <param name="entity">The entity to add.</param>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="key" /> is null.</exception>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="entity" /> is null.</exception>
		public void Add(TKey key, TEntity entity)
		{
			if((object)entity == null)
				throw new ArgumentNullException("entity");

			entities.Add(key, entity);
			
			OnSave(entity);
		}
		
		
		/// <summary>
		/// Upsert by the entity's own key. A null item throws here, while Save(key, null) deletes.
		/// </summary>
		public void Save(TEntity item)
		{
			if((object)item == null)
				throw new ArgumentNullException("entity");

			var key = GetKey(item);
			
			Save(key, item);
		}
		
		/// <summary>
		/// Arrays are handled first. An IList&lt;TEntity&gt; that is also a non-generic IList (as
		/// List&lt;T&gt; is) falls through and is saved a second time by the IList branch.
		/// </summary>
		public void Save(IEnumerable items)
		{
			if(items == null)
				return;
			
			if(items is TEntity[])
			{
				var array = items as TEntity[];
				for(int i = 0, count = array.Length; i < count; i++)
					Save(array[i]);
				
				return;
			}
			if(items is IList<TEntity>)
			{
				var list = items as IList<TEntity>;
				for(int i = 0, count = list.Count; i < count; i++)
					Save(list[i]);
			}
			
			if(items is IList)
			{
				Save(items as IList);
				return;
			}
			
			// Fallback path; each element is cast, so an element of another type throws
			// InvalidCastException.
			LogUtils.Log(log, LogLevel.Trace, "Saving items of unknown type as enumerable!");
			
			foreach(var item in (items as IEnumerable))
				Save((TEntity)item);
		}
		
		/// <summary>
		/// Typed overload for subtypes of TEntity. Same dispatch order, with the same double pass
		/// for lists that are also IList.
		/// </summary>
		public void Save<T>(IEnumerable<T> items) where T : TEntity
		{
			if(items == null)
				return;
			
			if(items is T[])
			{
				var array = items as T[];
				for(int i = 0, count = array.Length; i < count; i++)
					Save(array[i]);
				return;
			}
			if(items is IList<T>)
			{
				var list = items as IList<T>;
				for(int i = 0, count = list.Count; i < count; i++)
					Save(list[i]);
			}
			
			if(items is IList)
			{
				Save(items as IList);
				return;
			}
			
			LogUtils.Log(log, LogLevel.Trace, "Saving items of {0} type as enumerable!", typeof(T));
			
			foreach(var item in (items as IEnumerable<T>))
				Save(item);
		}
		
		protected void Save(IList items)
		{
			if(items == null)
				return;
			
			for(int i = 0, count = items.Count; i < count; i++)
				Save((TEntity)items[i]);
		}
        
		/// <summary>
		/// Indexes are told before the entry leaves the dictionary. Deleting an unknown key does
		/// nothing.
		/// </summary>
		public void Delete(TKey key)
		{
            TEntity found;
            
            if(!entities.TryGetValue(key, out found))
                return;
            
            OnDelete(found);
            entities.Remove(key);
		}
		
		/// <summary>
		/// The key comes from the entity, so any instance carrying the same key deletes the stored
		/// one.
		/// </summary>
		public void Delete(TEntity item)
		{
			var key = GetKey(item);
			Delete(key);
		}

		/// <summary>Removes all keys and values from the <see cref="EmbeddedRepository&lt;TKey, TEntity&gt;"/>.</summary>
		public void DeleteAll()
		{
            OnDeleteAll();
			entities.Clear();
		}
		
		// IIndex
		public IIndex<TEntity, TSecondaryKey> IndexBy<TSecondaryKey>(Func<TEntity, TSecondaryKey> indexBy, IEqualityComparer<TSecondaryKey> comparer = null)
		{
			var embeddedIndex = new EmbeddedIndex<TEntity, TSecondaryKey>(indexBy, comparer);
			
			Arrays.Add(ref indexers.array, ref indexers.size, (object)embeddedIndex);
			
			var indexer = (IIndexer<TEntity>)(object)embeddedIndex;
			foreach(var existing in entities.Values)
				indexer.SaveIndexOf(existing);
			
			return embeddedIndex;
		}

		/// <summary>
		/// 	Returns a random entity in the repository.
		/// </summary>
		public TEntity GetRandomEntity(System.Random randomizer = null)
		{
			TKey key;
			if(GetRandomKey(out key, randomizer))
				return entities[key];
			
			return default(TEntity);
		}

		/// <summary>
		/// Picks by walking the dictionary enumerator, so it costs O(n). Example: Count 5 and Next
		/// gives 2; the loop runs MoveNext 3 times (index 2, 1, 0), landing on the third entry.
		/// Uses the shared BRARIMEXMath.Random when no randomizer is given.
		/// </summary>
		public bool GetRandomKey(out TKey key, System.Random randomizer = null)
		{
			if(entities == null || entities.Count < 1)
			{
				key = default(TKey);
				return false;
			}

			var enumerator	= entities.GetEnumerator();
			var index		= (randomizer ?? BRARIMEXMath.Random).Next(0, entities.Count);
			
			while(index >= 0)
			{
				enumerator.MoveNext();
				index--;
			};

			key = enumerator.Current.Key;
			return true;
		}
		
		/// <summary>
		/// 	Adds all entities currently in the repository to a container implementing the IList interface
		/// </summary>
		public void CopyTo(IList results)
		{
			if (entities.Count > 0)
			{
				var e = entities.GetEnumerator();
				while(e.MoveNext())
					results.Add(e.Current.Value);
			}
		}
		
		/// <summary>
		/// 	Enumerate over all key value entries in the table.
		/// </summary>
		/// <returns>An enumerator to enumerate key value pairs.</returns>
		public Enumerator GetEnumerator()
		{
			return new Enumerator(this);
		}

		/// <summary>
		/// Saving null under a key deletes that entry. For an existing key, CopyTo may merge into
		/// the stored instance. The old state is always removed from indexes and the new state
		/// added, so index keys that changed during a merge are refreshed.
		/// </summary>
		protected void Save(TKey key, TEntity entity)
		{
			TEntity found;
			
            if((object)entity == null)
            {
                // trying to save null entity, kind of delete entity
                if(!entities.TryGetValue(key, out found))
                    return;

                OnDelete(found);
                entities.Remove(key);
            }
            else
            {
				var	passed = true;
				
				if(entities.TryGetValue(key, out found))
				{
					OnDelete(found);
					entity = CopyTo(entity, found);
					// passed is false when the stored instance was patched in place; then the
					// dictionary slot already holds the right object.
					passed = !ReferenceEquals(entity, found);
					if(passed) LogUtils.Log(log, LogLevel.Warn, "Replacing reference of entity with type '{0}' by primary key '{1}'. Better copy values to existing entity!", typeof(TEntity), key);
					
				}
				
				OnSave(entity);
				
				if(passed)
					entities[key] = entity;
            }
		}
		
		/// <summary>
		/// Merges source into other only when allowEntityPatch is set. A source implementing
		/// ICopyable wins over a target implementing ICopyableFrom. Returning other means "patched
		/// in place"; returning source means "replace". Exceptions are logged and fall back to
		/// replacing.
		/// </summary>
		protected virtual TEntity CopyTo(TEntity source, TEntity other)
		{
			if(!allowEntityPatch)
				return source;
			
			try {
				var copyableSource	= source as ICopyable<TEntity>;
				if(copyableSource != null)
					return copyableSource.CopyTo(other);

				var copyableTarget	= other as ICopyableFrom<TEntity>;
				if(copyableTarget != null)
				{
					copyableTarget.CopyFrom(source);
					return other;
				}
			} catch (Exception e) {
				LogUtils.Log(log, LogLevel.Error, e, "Exception while copying from source entity!");
			}
			
			return source;
		}
		
		protected void OnSave(TEntity entity)
		{
			for (int i = 0; i < indexers.size; i++)
			{
				var indexer = (IIndexer<TEntity>)indexers.array[i];
				indexer.SaveIndexOf(entity);
			}
		}
		
		protected void OnDelete(TEntity entity)
		{
			for (int i = 0; i < indexers.size; i++)
			{
				var indexer = (IIndexer<TEntity>)indexers.array[i];
				indexer.DeleteIndexOf(entity);
			}
		}
		
		protected void OnDeleteAll()
		{
			for (int i = 0; i < indexers.size; i++)
			{
				var indexer = (IIndexer<TEntity>)indexers.array[i];
				indexer.DeleteIndexOfAll();
			}
		}

		/// <summary>
		/// The key and value fields are public and hold the last entry reached; both are default
		/// before the first MoveNext.
		/// </summary>
		public struct Enumerator
		{
            bool                                        moveNext;
            Dictionary<TKey, TEntity>.Enumerator		e;
			
			public TKey		key;
			public TEntity	value;

            public Enumerator(EmbeddedRepository<TEntity, TKey> table)
            {
				// A null table gives an enumerator that is empty right away, without throwing.
				this.moveNext	= table != null && table.entities != null;
				this.e			= moveNext ? table.entities.GetEnumerator() : default(Dictionary<TKey, TEntity>.Enumerator);
				
				key		= default(TKey);
				value	= default(TEntity);
			}

            /// <summary>
			/// 	The current value in the enumeration, as a keyvalue pair.
			/// </summary>
			public TEntity Current { get { return value; } }

			/// <summary>
			/// 	Move to the next value in the enumeration. Sets Current.
			/// </summary>
			/// <returns>Returns true if there is another value. Returns false if the enumeration has completed.</returns>
			public bool MoveNext()
			{
				if(!moveNext)
					return false;
				
				moveNext = e.MoveNext();
				
				if(!moveNext)
					return false;
				
				var current	= e.Current;
				
				key		= current.Key;
				value	= current.Value;
				
				return true;
			}
		}

	}
}

/*
 * Gives repositories bulk and search operations built from the Save, Delete and enumeration that
 * subclasses supply. FindMany filters the enumeration lazily, and Find takes its first hit. The
 * predicate form of DeleteMany deletes whatever FindMany yields.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BRARIMEX.Data
{
	public abstract class Repository<TEntity> : IRepository<TEntity>
	{
		public abstract int Count { get; }

		public virtual void SaveMany(IEnumerable<TEntity> entities) 
		{
			if (entities == null) return;
			foreach (var entity in entities) 
			{
				Save(entity);
			}
		}

		public virtual void DeleteMany(IEnumerable<TEntity> entities) 
		{
			if (entities == null) return;
			foreach (var entity in entities) 
			{
				Delete(entity);
			}
		}

		public abstract void Save(TEntity entity);

		public abstract void Delete(TEntity entity);

		public abstract void Clear();

		public virtual void DeleteMany(Predicate<TEntity> predicate)
		{
			// Copying the matches into a list first finishes the lazy scan before any Delete
			// changes the collection being enumerated.
			DeleteMany(new List<TEntity>((FindMany(predicate))));
		}

		public virtual TEntity Find(Predicate<TEntity> predicate, TEntity defaultValue = default(TEntity))
		{
			var set = FindMany(predicate);
			if (set == null) return defaultValue;
			var enumerator = set.GetEnumerator();
			// Only the first match is read; with no match the caller's default comes back.
			return enumerator.MoveNext() ? enumerator.Current : defaultValue;
		}

		public virtual IEnumerable<TEntity> FindMany(Predicate<TEntity> predicate)
		{
			foreach (var entity in this)
			{
				if (predicate(entity))
					yield return entity;
			}
		}
		
		public abstract IEnumerator<TEntity> GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}

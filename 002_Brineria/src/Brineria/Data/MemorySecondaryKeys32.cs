/*
 * Keeps a map from a secondary key, read from each entity by the given ISecondaryKey, to the
 * entity's int primary key. Find resolves that key through the owning table, so it returns the
 * table's current entity for that primary key.
 */
using System;
using System.Collections.Generic;

using BRARIMEX.Collections;
using BRARIMEX.Utility;

namespace Brineria.Data
{
	/// <summary>
	/// 用來記錄小表格上的次要索引.
	/// </summary>
	public class MemorySecondaryKeys32<TEntity, TKey>:ISecondaryKeys<TEntity> where TEntity:class, ITableEntity<int>
	{
		public readonly ITable<int, TEntity> table;
		public readonly Dictionary<TKey, int> keys;
		public readonly ISecondaryKey<TEntity, TKey> secondary;

		public MemorySecondaryKeys32(ITable<int, TEntity> table, ISecondaryKey<TEntity, TKey> secondary)
		{
			if(table == null) { throw new ArgumentNullException("table"); }
			if(secondary == null) { throw new ArgumentNullException("secondary"); }

			this.table = table;
			this.secondary = secondary;
			// Falls back to the default comparer when the secondary key supplies none.
			this.keys = new Dictionary<TKey, int>
				(secondary.Equality ?? EqualityComparer<TKey>.Default);
		}

		/// <summary>
		/// 記錄次要索引.
		/// </summary>
		public void SaveKey(TEntity entity)
		{
			TKey key = secondary.GetKey(entity);
			// A second entity with the same secondary key overwrites the earlier mapping instead
			// of throwing.
			keys[key] = entity.PrimaryKey;
		}

		/// <summary>
		/// 刪除次要索引.
		/// </summary>
		public void DeleteKey(TEntity entity)
		{
			TKey key = secondary.GetKey(entity);

			keys.Remove(key);
		}

		/// <summary>
		/// 清除剩餘的次要索引.
		/// </summary>
		public void ClearKeys()
		{
			keys.Clear();
		}

		/// <summary>
		/// 用次要索引尋找小表格中的項目.
		/// </summary>
		public TEntity Find(TKey key)
		{
			int pk;
			return keys.TryGetValue(key, out pk) == true ? table.Find(pk) : null;
		}
	}
}

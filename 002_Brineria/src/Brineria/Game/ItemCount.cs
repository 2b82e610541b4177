/*
 * Holds a serialized item ID and count, with the item entity resolved lazily from GameData.Items
 * and cached until ItemID changes. It converts implicitly to GameEntity and GameEntityCount.
 */
using System;
using Brineria.Game;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game
{
	[Serializable]
	public class ItemCount : ICloneable, ICanCopy<ItemCount>, ICloneable<ItemCount>
	{
		/// <summary>
		/// Идентификатор предмета.
		/// </summary>
		[SerializeField] protected int itemID;

		/// <summary>
		/// Количество.
		/// </summary>
		[SerializeField] protected int count;

		protected ItemEntity item;

		public ItemCount() { }

		public ItemCount(int itemID) { this.itemID = itemID; }

		public int ItemID
		{
			get { return itemID; }
			set
			{
				// Drops the cached entity only when Property.Set reports a change, so GetItem
				// resolves the new ID.
				if(BRARIMEX.Property.Set(ref itemID, value))
				{
					item = null;
				}
			}
		}

		public int Count
		{
			get { return count; }
			set { count = value; }
		}

		/// <summary>
		/// Предмет.
		/// </summary>
		public ItemEntity Item
		{
			get { return item; }
			set { value.LinkByID(ref item, itemID); }
		}

		public ItemEntity GetItem()
		{
			return item ?? (item = GameData.Items.GetByID(itemID));
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		public void Copy(ItemCount other)
		{
			// ItemID is set first so its cache reset happens before Item links the other entity
			// against the new ID.
			this.ItemID = other.itemID;
			this.Item = other.item;
			this.count = other.Count;
		}

		/// <summary>
		/// Создаёт новый экземпляр класса <see cref="ItemCount"/> 
		/// как полное копирование данного экземпляра.
		/// </summary>
		public ItemCount Clone()
		{
			return this.CreateCopy();
		}

		public override string ToString()
		{
			return string.Format("{{\"itemID\": \"{0}\", \"count\": \"{1}\"}}", itemID, count);
		}

		public static implicit operator GameEntity(ItemCount x) { return GameEntity.Item(x != null ? x.itemID : 0); }
		/// <summary>
		/// A null ItemCount becomes a count of 0 with item ID 0.
		/// </summary>
		public static implicit operator GameEntityCount(ItemCount x) { return new GameEntityCount(x, x != null ? x.count : 0); }
	}
}

/*
 * Serializable drop entry holding an item id, a chance and the event that triggers it, with copy
 * and clone support.
 */
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Serialization;
using UnityEngine;

namespace Brineria.Game
{
	[System.Serializable]
	public class DropEntity : System.ICloneable, ICanCopy<DropEntity>, System.ICloneable<DropEntity>
	{
		[SerializeField]
		protected int itemID;

		[SerializeField]
		protected int chance;
		
		[SerializeField]
		protected DropEvent @event;
		
		object System.ICloneable.Clone()
		{
			return Clone();
		}

		public int ItemID
		{
			get => itemID;
			set => itemID = value;
		}

		public int Chance
		{
			get => chance;
			set => chance = value;
		}

		public DropEvent Event
		{
			get => @event;
			set => @event = value;
		}

		/// <summary>
		/// Copies all three serialized fields; Clone builds its copy through the CreateCopy
		/// extension.
		/// </summary>
		public void Copy(DropEntity other)
		{
			itemID = other.ItemID;
			chance = other.chance;
			@event = other.@event;
		}

		public DropEntity Clone()
		{
			return this.CreateCopy();
		}
	}
}

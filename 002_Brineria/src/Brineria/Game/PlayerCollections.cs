/*
 * Counts how many times the player has exchanged each item collection. One PlayerCollection is
 * created per collection on its first exchange and found by a linear ID search.
 * CollectionExchanged increments its count and emits the exchange event, and CanExchangeMore
 * compares the count with the cap.
 */
using UnityEngine;
using Brineria;
using BRARIMEX.Collections;
using Brineria.MVCS;

namespace Brineria.Game
{
	public class PlayerCollections : Player.Component
	{
		public DynamicArray<PlayerCollection> collections;

		public PlayerCollections( Player player )
			: base( player )
		{
			collections = new DynamicArray<PlayerCollection>();
		}

		public PlayerCollection GetCollection( ItemCollectionEntity item )
		{
			for ( var i = 0; i < collections.size; i++ )
			{
				PlayerCollection collection = collections.array[ i ];
				if( collection.Entity.ID == item.ID )
				{
					return collection;
				}

			}
			return null;
		}

		public int CanExcange( ItemCollectionEntity entity )
		{
			return CanExchangeMore( entity );
		}

		/// <summary>
		/// Returns -1 for a negative cap or a count that has reached it. Returns 0 for a zero cap,
		/// a collection never exchanged, or a count below the cap; with a cap of 3, counts 0 to 2
		/// give 0.
		/// </summary>
		public int CanExchangeMore( ItemCollectionEntity entity )
		{

			if( entity.MaxExchangeCount < 0 )
				return -1;

			if( entity.MaxExchangeCount == 0 )
				return 0;

			var curCollection = GetCollection( entity );
			if( curCollection == null )
				return 0;

			return ( curCollection.count < curCollection.MaxCount ? 0 : -1 );
		}

		public PlayerCollection CollectionExchanged( ItemCollectionEntity entity )
		{
			var curCollection = GetCollection( entity );
			if( curCollection == null )
			{
				curCollection = new PlayerCollection()
				{
					Entity = entity
				};
				collections.Add( curCollection );
			}

			curCollection.count += 1;

			CollectionEvent.EXCHANGE.Emit( curCollection );

			return curCollection;
		}
	}

	public class PlayerCollection
	{
		protected ItemCollectionEntity entity;
		protected int entityID;

		public int count;

		public PlayerCollection()
		{

		}

		/// <summary>
		/// Resolved lazily from EntityID through GameData and cached; an ID of 0 or less leaves it
		/// null.
		/// </summary>
		public ItemCollectionEntity Entity {
			get {
				if( entity != null )
					return entity;

				if( EntityID > 0 )
				{
					entity = GameData.Collections.GetByID( EntityID );
				}

				return entity;
			}
			set {
				entity = value;
				entityID = ( value != null ) ? value.ID : 0;
			}
		}

		public int EntityID {
			get => entityID;
			// Changing the ID drops a cached entity with a different ID, so the next read reloads
			// it.
			set {
				entityID = value;

				if( entity != null && entity.ID != entityID )
				{
					entity = null;
				}
			}
		}

		public int MaxCount { 
			get => Entity.MaxExchangeCount;
		}
	}
}

/*
 * Runs an item collection exchange. The collection serves as its own deal, and once the exchange
 * succeeds the player service exchanges the collection. A positive result from that call counts as
 * failure and is raised as an ArgumentException carrying the collection ID and the code; zero and
 * negative results pass.
 */
using Brineria;
using Brineria.Collections;
using Brineria.Game;
using Brineria.MVCS;
using System;
using BRARIMEX;
using UnityEngine;

namespace Project.Game.Commands {
	public class ExchangeCollectionCommand : EventCommand<ItemCollectionEntity> {
		#region Initialization

		static ExchangeCollectionCommand() {
			Factory.Initialize(typeof(ExchangeCollectionCommand), () => { return new ExchangeCollectionCommand(); });
		}

		public ExchangeCollectionCommand()
			: base() { }

		#endregion

		#region Execution

		public override void Execute(IEvent e, ItemCollectionEntity collection) {
			new Brineria.Game.Commands.Exchange<ItemCollectionEntity>()
				.ContextAsDeal(collection)
				.Success((t) => CheckExchangeCompleteHandler(t))
				.ResolveNew()
			;
		}

		void CheckExchangeCompleteHandler(ItemCollectionEntity collection)
		{
			var result = GameService.ActivePlayerService.ExchangeCollection(collection);

			if(result > 0) {
				throw new ArgumentException(String.Format("Can't exchange collection: {0}, error: {1}", collection.ID, result));
			}
		}
		#endregion
	}

	public struct CollectionEvents {
		static readonly IEventScope events = EventScopeFactory.OfType(typeof(CollectionEvents), null);
		
		/// <summary>
		/// Registered as EXCHANGE_COLLECTION, carrying the collection.
		/// </summary>
		public static readonly EventTemplate<ItemCollectionEntity> EXCHANGE = events.Require<ItemCollectionEntity>("EXCHANGE_COLLECTION");
	}
}

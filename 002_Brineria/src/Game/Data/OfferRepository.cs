/*
 * Embedded repository of offer entities keyed by their ID, passing null to the base constructor.
 */
using System;
using Brineria.Data;
using Brineria.Game;

namespace Game.Data {
	public class OfferRepository
		: EmbeddedRepository<OfferEntity>{

		#region Constructors

		public OfferRepository()
			: base(null) {}

		#endregion

		#region Index<OfferEntity, int>

		public override int GetKey (OfferEntity entity) {
			return entity.ID;
		}

		#endregion

	}
}

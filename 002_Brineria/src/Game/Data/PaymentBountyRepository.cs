/*
 * Embedded repository of payment bounty entities keyed by their id field, passing null to the base
 * constructor.
 */
using Brineria.Data;
using Brineria.Game;

namespace Game.Data {
    public class PaymentBountyRepository
	    : EmbeddedRepository<PaymentBountyEntity>
	{
		public PaymentBountyRepository()
			: base(null) {}

		public override int GetKey (PaymentBountyEntity entity) {
			return entity.id;
		}
	}
}

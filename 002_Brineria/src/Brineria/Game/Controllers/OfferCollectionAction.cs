/*
 * Applies the collection logic of CollectionActionBase to GameData.Offers on behalf of an
 * OfferAction, toggling OfferEntity.Enabled.
 */
using System.Collections;
using Brineria.Game.Trades;

namespace Brineria.Game.Controllers
{
    /// <summary>
    /// Represents a <see cref="CollectionActionBase"/> that applies to offers.
    /// </summary>
    public sealed class OfferCollectionAction : CollectionActionBase
    {
        public OfferCollectionAction( OfferAction action )
        {
            // Shares the action's values array reference instead of copying its entries.
            this.values = action.values;
            this.actionType = action.actionType;
        }

        public override void Execute(GameService gameService)
        {
            base.Execute( gameService );
        }

        protected override void SetActive(object value, bool enabled)
        {
            var offer = value as OfferEntity;
            if (offer != null)
                offer.Enabled = enabled;
        }

        /// <summary>
        /// Returned directly, so the default no-op ReturnCollection is enough.
        /// </summary>
        protected override IEnumerable GetCollection()
        {
            return GameData.Offers;
        }
    }
}

/*
 * Declares the player-collection event templates, each looked up once, during static
 * initialization, by a route suffix under the "game/player/collection" scope.
 */
using System.Linq;
using Brineria.MVCS;

namespace Brineria.Game
{
    public struct CollectionEvent
    {
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(CollectionEvent), "game/player/collection");

        /// <summary>
        /// The explicit cast throws if Require returns a template of another type, which makes
        /// static initialization of this struct fail.
        /// </summary>
        public static readonly EventTemplate<ItemCollectionEntity> READY = (EventTemplate<ItemCollectionEntity>)routes.Require("/ready");
        public static readonly EventTemplate<ItemCollectionEntity> PARTIAL = (EventTemplate<ItemCollectionEntity>)routes.Require("/advance");

        public static readonly EventTemplate<PlayerCollection> EXCHANGE = (EventTemplate<PlayerCollection>)routes.Require("/exchange");
        public static readonly EventTemplate<PlayerCollection, GameEntityCount> EXCHANGE_PRICE_ITEM = (EventTemplate<PlayerCollection, GameEntityCount>)routes.Require("/exchange/price/item");

    }
}

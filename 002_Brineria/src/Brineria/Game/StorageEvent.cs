/*
 * Declares the player-storage templates under "game/player/storage": UPGRADE pairs the storage
 * with an IPackObject, UPGRADE_PRICE_ITEM pairs it with a GameEntityCount, and OVERFLOW carries
 * the storage alone.
 */
using System.Linq;
using Brineria.MVCS;
using BRARIMEX.Serialization;

namespace Brineria.Game
{
    public struct StorageEvent
    {
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(StorageEvent), "game/player/storage");

        public static readonly EventTemplate<PlayerStorage, IPackObject> UPGRADE = (EventTemplate<PlayerStorage, IPackObject>)routes.Require("/upgrade");
        public static readonly EventTemplate<PlayerStorage, GameEntityCount> UPGRADE_PRICE_ITEM = (EventTemplate<PlayerStorage, GameEntityCount>)routes.Require("/upgrade/price/item");

        public static readonly EventTemplate<PlayerStorage> OVERFLOW = (EventTemplate<PlayerStorage>)routes.Require("/overflow");
    }
}

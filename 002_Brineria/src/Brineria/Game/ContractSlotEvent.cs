/*
 * Carries a contract-slot purchase as an event payload: the contract queue, the slot number and
 * the price list. BUY dispatches it alone, and the two-argument BUY_PRICE_ITEM pairs it with a
 * GameEntityCount.
 */
using System.Collections.Generic;
using System.Linq;
using Brineria.MVCS;
using Brineria.Game;

namespace Brineria.Game
{
    public struct ContractSlotEvent
    {
        /// <summary>
        /// The scope is built from typeof(PlayerContractQueue), not from this struct, under the
        /// "game/buildings/contracts/slot" route.
        /// </summary>
        private static readonly IEventScope route = EventScopeFactory.OfType(typeof(PlayerContractQueue), "game/buildings/contracts/slot");

        public static readonly EventTemplate<ContractSlotEvent> BUY = (EventTemplate<ContractSlotEvent>)route.Require("/buy");
        public static readonly EventTemplate<ContractSlotEvent, Game.GameEntityCount> BUY_PRICE_ITEM = (EventTemplate<ContractSlotEvent, Game.GameEntityCount>)route.Require("/buy/price/item");

        public readonly PlayerContractQueue queue;
        public readonly IList<GameEntityCount> price;
        public readonly int slot;

        public ContractSlotEvent(PlayerContractQueue queue, int slot, IList<GameEntityCount> price)
        {
            this.queue = queue;
            this.slot = slot;
            this.price = price;
        }
    }
}

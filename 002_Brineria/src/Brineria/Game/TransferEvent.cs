/*
 * A payload struct for the single SUCCESS template under "game/player/transfer", carrying the
 * ICommerceAgent involved and an optional context object.
 */
using System.Linq;
using Brineria.MVCS;

namespace Brineria.Game
{
    public struct TransferEvent
    {
        private static readonly IEventScope scope = EventScopeFactory.OfType(typeof(TransferEvent), "game/player/transfer");

        public static readonly EventTemplate<TransferEvent> SUCCESS = (EventTemplate<TransferEvent>)scope.Require("/success");

        public ICommerceAgent transfer;
        public object context;

        /// <summary>
        /// Leaves context null; the two-argument overload attaches one.
        /// </summary>
        public TransferEvent(ICommerceAgent transfer)
        {
            this.transfer = transfer;
            this.context = null;
        }

        public TransferEvent(ICommerceAgent transfer, object context)
        {
            this.transfer = transfer;
            this.context = context;
        }
    }
}

/*
 * Declares the event templates raised when pickup items are given or collected, resolved from the
 * "pickupitems" scope.
 */
namespace Brineria.Game.Jobs {
    using Brineria.MVCS;

    public struct PickupItemEvent {
        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(TaskData), "pickupitems");

        public static readonly EventTemplate<JobEntity> GIVEN = (EventTemplate<JobEntity>)routes.Require("/given");
        public static readonly EventTemplate<JobEntity> COLLECTED = (EventTemplate<JobEntity>)routes.Require("/collected");
    }
}

/*
 * Declares one view animation event, routed under view/animation with an event-type placeholder.
 */
using Brineria.Game.Routing;
using Brineria.MVCS;

namespace Brineria.Game {
    public struct ViewAnimationEvent {
        public string eventType;
        public object view;
        public string animationType;

        public static readonly EventTemplate<ViewAnimationEvent>
            EVENT;

        /// <summary>
        /// Built in a static constructor because the route path places GameTokens.EVENT_TYPE inside
        /// braces.
        /// </summary>
        static ViewAnimationEvent()
        {
            IEventScope routes = EventScopeFactory.OfType(typeof(ViewAnimationEvent), "view/animation");
            EVENT = (EventTemplate<ViewAnimationEvent>)routes.Require("/event/{" + GameTokens.EVENT_TYPE + "}");
        }
    }
}

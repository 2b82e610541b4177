/*
 * Declares a click event routed under view/surface; its payload names the clicked surface type.
 */
using Brineria.MVCS;

namespace Brineria.Game {
    public struct SurfaceEvent {
        static readonly IEventScope routes = EventScopeFactory.OfType(typeof(SurfaceEvent), "view/surface");
        public static readonly EventTemplate<SurfaceEvent> CLICK = (EventTemplate<SurfaceEvent>)routes.Require("/click");
        public string surfaceType;
    }
}

/*
 * Declares session events: start, end and scene views as routed templates under the session scope,
 * plus SCENE_VIEW_INVOKE from an unrouted scope.
 */
using BRARIMEX;
using BRARIMEX.Serialization;
using Brineria.MVCS;

namespace Brineria.Game {
    public struct SessionEvent {
        static readonly IEventScope events = EventScopeFactory.OfType(typeof(SessionEvent));
        static readonly IEventScope routes = EventScopeFactory.OfType(typeof(SessionEvent), "session");
		public static readonly EventTemplate<IPackObject> START = (EventTemplate<IPackObject>)routes.Require("/start");
		public static readonly EventTemplate<IPackObject> END = (EventTemplate<IPackObject>)routes.Require("/end");
		public static readonly EventTemplate<SceneViewEvent> SCENE_VIEW = (EventTemplate<SceneViewEvent>)routes.Require("/scene/view");
		public static readonly EventTemplate<SceneViewEvent> SCENE_FIRST_VIEW = (EventTemplate<SceneViewEvent>)routes.Require("/scene/view/first");

        /// <summary>
        /// An untyped template, so it declares no payload type.
        /// </summary>
        public static readonly EventTemplate SCENE_VIEW_INVOKE = (EventTemplate)events.Require("SCENE_VIEW_INVOKE");
    }
}

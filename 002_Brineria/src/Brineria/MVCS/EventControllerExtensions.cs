/*
 * Overloads of Route that take an EventTemplate and route by its key name. Handlers with no
 * arguments, or taking only IEvent, are passed through as they are. Handlers that take the typed
 * payload are first wrapped by EventVariant.Get, which turns them into a callback the controller
 * can route.
 */
using System;
using UnityEngine;

namespace Brineria.MVCS {

    public static class EventControllerExtensions {
        public static void Route(this IEventController controller, EventTemplate          template, Action           action) { controller.Route(template.key.name, action); }
        public static void Route(this IEventController controller, EventTemplate          template, Action<IEvent>   action) { controller.Route(template.key.name, action); }
        public static void Route<TEvent>(this IEventController controller, EventTemplate<TEvent> template, Action        action) { controller.Route(        template .key .name, action); }
        /// <summary>
        /// Both typed overloads go through EventVariant.Get, unlike the Action overload above,
        /// which ignores TEvent.
        /// </summary>
        public static void Route<TEvent>(this IEventController controller, EventTemplate<TEvent> template, Action<TEvent>   action) { controller.Route(template.key.name, EventVariant.Get<TEvent>(action));}
        public static void Route<TEvent>(this IEventController controller, EventTemplate<TEvent> template, Action<TEvent, IEvent> action) { controller.Route(template.key.name, EventVariant.Get<TEvent>(action));}
    }
}

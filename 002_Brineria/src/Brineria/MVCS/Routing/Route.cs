/*
 * Static helpers that build routers and their subscribers. Each Url, Partly and Pattern overload
 * creates its router, attaches the given subscriber and returns it as an IRouter. The Action
 * overloads wrap a delegate, with or without the route context, in a RouteSubscriber.
 */
using Brineria.MVCS.Routing.Template;
using System;

namespace Brineria.MVCS.Routing
{
    public class Route
    {
        public static IRouter Url(
            string url, RouteSubscriber subscriber)
        {
            var result = new RouteUrlMatch(url);
            result.subscriber = subscriber;

            return result;
        }

        public static IRouter Url(
            EventID eventID, RouteSubscriber subscriber)
        {
            var result = new RouteUrlMatch(eventID.name);
            result.subscriber = subscriber;

            return result;
        }

        /// <summary>
        /// The URL to match is the name of the template's key, compared the same way as a plain URL
        /// string.
        /// </summary>
        public static IRouter Url(
            EventTemplate url, RouteSubscriber subscriber)
        {
            var nameID = url.key;
            var result = new RouteUrlMatch(nameID.name);
            result.subscriber = subscriber;

            return result;
        }

        /// <summary>
        /// Fires on any URL that contains value anywhere, not only on one that equals it.
        /// </summary>
        public static IRouter Partly(
            string value, RouteSubscriber subscriber)
        {
            var result = new RouteUrlPartlyMatch(value);
            result.subscriber = subscriber;

            return result;
        }

        /// <summary>
        /// The pattern is not parsed here; parsing waits until the first Route call on the returned
        /// router.
        /// </summary>
        public static IRouter Pattern(
            string pattern, RouteSubscriber subscriber)
        {
            var result = new RoutePattern(pattern);
            result.subscriber = subscriber;

            return result;
        }

        public static RouteSubscriber Action(
            Action action)
        {
            return new RouteSubscriber(action);
        }

        public static RouteSubscriber Action(
            Action<IRouteContext> action)
        {
            return new RouteSubscriber(action);
        }
    }
}

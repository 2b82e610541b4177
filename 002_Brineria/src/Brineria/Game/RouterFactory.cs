/*
 * Builds a router from a route list by creating one transform per distinct pattern, compared
 * ignoring case. Every route's transform and parameters are added to the transform for its
 * pattern, so routes sharing a pattern share one registered subscriber.
 */
using Brineria.MVCS.Routing;
using System;
using System.Collections.Generic;

namespace Brineria.Game
{
    public abstract class RouterFactory<T> where T : RouteTransform
    {
        protected readonly TreeRouterBuilder builder;
        protected readonly Dictionary<string, T> cache;

        protected abstract T CreateTransform();

        protected RouterFactory()
        {
            cache = new Dictionary<string, T>(StringComparer.OrdinalIgnoreCase);
            builder = new TreeRouterBuilder();
        }

        public virtual IRouter CreateRouter(IList<RouteInfo> routes)
        {
            // Cache and builder are cleared before and after the build, so each call starts empty
            // and the factory keeps nothing from a previous list.
            cache.Clear();
            builder.Clear();

            for (int i = 0, n = routes.Count; i < n; i++)
            {
                RouteInfo route = routes[i];
                T transform;

                if (!cache.TryGetValue(route.pattern, out transform))
                {
                    cache[route.pattern] = transform = CreateTransform();
                    builder.Route(new RouteSubscriber(transform), route.pattern);
                }

                var parameters = RouteUtils.CreateRouteParameters(route);
                transform.Add(route.transform, parameters);
            }

            var treeRouter = builder.Build();

            cache.Clear();
            builder.Clear();

            return treeRouter;
        }
    }
}

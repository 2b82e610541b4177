/*
 * Two simple routers that run their subscriber based on the URL text. The first fires when the
 * whole URL equals the stored string, and the second when the URL contains the stored fragment.
 * Both compare ordinally and ignore case.
 */
using Brineria.MVCS.Routing.Template;
using System;
using BRARIMEX;

namespace Brineria.MVCS.Routing
{
    public class RouteUrlMatch : IRouter
    {
        public readonly string url;
        public RouteSubscriber subscriber;

        public RouteUrlMatch(string url)
        {
            this.url = url;
        }

        public void Route(IRouteContext context)
        {
            // string.Equals treats two nulls as equal, so a null URL matches a router built with a
            // null url.
            if (string.Equals(context.Url, url, StringComparison.OrdinalIgnoreCase))
            {
                subscriber.Execute(context);
            }
        }
    }

    public class RouteUrlPartlyMatch : IRouter
    {
        public string urlPart;
        public RouteSubscriber subscriber;

        public RouteUrlPartlyMatch(string urlPart)
        {
            this.urlPart = urlPart;
        }

        public void Route(IRouteContext context)
        {
            // An empty urlPart matches every URL, because IndexOf returns 0 for an empty string.
            if (context.Url.IndexOf(urlPart, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                subscriber.Execute(context);
            }
        }
    }
}

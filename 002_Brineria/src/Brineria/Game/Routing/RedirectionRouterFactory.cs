/*
 * Builds a tree router in which routes that share a pattern are merged into one RouteRedirect and
 * subscribed once. For routes A to x, A to y and B to z, the router gets two subscribers: A with
 * both transforms and B with one. The reused templates map is emptied before and after each build.
 */
using System.Collections.Generic;
using Brineria.MVCS.Routing;

namespace Brineria.Game.Routing
{
	public class RedirectionRouterFactory
	{
		protected Dictionary<string, RouteRedirect> templates;

		public IRouter CreateRouter(IList<RouteInfo> routes)
		{
			if (templates != null)
			{
				templates.Clear();
			}
			else
			{
				templates = new System.Collections.Generic.Dictionary<string, RouteRedirect>();
			}

			var builder = new TreeRouterBuilder();
			var rl = routes.Count;
			for (var ri = 0; ri < rl; ri++)
			{
				var route = routes[ri];
				RouteRedirect tempTransform;
				if (!templates.TryGetValue(route.pattern, out tempTransform))
				{
					templates[route.pattern] = tempTransform = new RouteRedirect();
				}

				tempTransform.Add(route.transform);
			}

			foreach (var r in templates)
			{
				builder.Route(new RouteSubscriber(r.Value), r.Key);
			}

			templates.Clear();

			return builder.Build();
		}
	}
}

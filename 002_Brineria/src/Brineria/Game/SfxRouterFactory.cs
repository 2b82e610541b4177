/*
 * Builds a tree router for sound effects. Every route with the same pattern is merged into one
 * SfxRouteTransform, which is subscribed once under that pattern. Patterns are matched with the
 * default case-sensitive string comparison.
 */
using System.Collections.Generic;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game
{
	public class SfxRouterFactory : IService
	{
		public IRouter CreateRouter(IList<RouteInfo> routes)
		{
			var templates = new Dictionary<string, SfxRouteTransform>();
			
			var builder = new TreeRouterBuilder();

			var rl = routes.Count;
			for (var ri = 0; ri < rl; ri++)
			{
				var route = routes[ri];
				SfxRouteTransform tempTransform;
				if (!templates.TryGetValue(route.pattern, out tempTransform))
				{
					templates[route.pattern] = tempTransform = new SfxRouteTransform();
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

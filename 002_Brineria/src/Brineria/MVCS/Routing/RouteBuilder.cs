/*
 * Collects routers in an editable list and builds a RouteCollection from them. Build copies them
 * in order, so later edits to Routes do not change a collection already built.
 */
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.MVCS.Routing
{
	public class RouteBuilder : IRouteBuilder
	{
		protected readonly DynamicArray<IRouter> routes;

		public RouteBuilder()
		{
			routes = new DynamicArray<IRouter>();
		}

		public IList<IRouter> Routes
		{
			get { return routes; }
		}

		public IRouter Build()
		{
			RouteCollection routes = new RouteCollection();
			for (int i = 0; i < this.routes.size; i++)
			{
				routes.Add(this.routes.array[i]);
			}
			return routes;
		}
	}
}

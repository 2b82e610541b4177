/*
 * Anything that handles a route context.
 */
using Brineria.MVCS;

namespace Brineria.MVCS.Routing {
	public interface IRouter{
		void Route(IRouteContext context);
	}
}

/*
 * Checks one route key against read-only route values for a given router.
 */
namespace Brineria.MVCS.Routing
{
	 public interface IRouteConstraint
     {
         bool Match(
            IRouter route,
            RouteKey key,
            IRouteValuesReadOnly values);
     }
}

/*
 * Decides whether a set of read-only route values matches a router.
 */
namespace Brineria.MVCS.Routing
{
    public interface IRouteConstraintMatcher
    {
        bool Match(
            IRouter route,
            IRouteValuesReadOnly values);
    }
}

/*
 * Reads a route parameter from route data, searching its Values first and its DataTokens as the
 * fallback. Null data or a miss gives false and a default PackValue.
 */
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
    public static class RouteDataExtensions
    {
        public static bool GetParam(this IRouteData data, RouteKey key, out PackValue value)
        {
            if (data != null)
                return data.Values.Get(key, out value, data.DataTokens);
            value = default(PackValue);
            return false;
        }

        public static PackValue GetParam(this IRouteData data, RouteKey key)
        {
            PackValue result;
            GetParam(data, key, out result);
            return result;
        }
    }
}

/*
 * Looks up a route key in three optional value sets in a fixed order (values, then tokens, then
 * defaults) and returns the first hit. Null sets are skipped, and a miss gives false with a
 * default PackValue.
 */
using BRARIMEX.Runtime.Serialization;

namespace Brineria.Game
{
    public struct RouteValuesUnion
    {
        public Brineria.MVCS.Routing.IRouteValues values;
        public Brineria.MVCS.Routing.IRouteValues tokens;
        public Brineria.MVCS.Routing.IRouteValues defaults;

        public bool Get(Brineria.MVCS.RouteKey key, out PackValue value)
        {
            if (values != null && values.Get(key, out value))
                return true;
            if (tokens != null && tokens.Get(key, out value))
                return true;
            if (defaults != null && defaults.Get(key, out value))
                return true;
            value = default(PackValue);
            return false;
        }
    }
}

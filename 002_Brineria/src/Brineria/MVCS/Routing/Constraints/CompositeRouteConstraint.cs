/*
 * Combines route constraints with logical AND, stopping at the first one that fails; an empty
 * array matches everything.
 */
using System;

namespace Brineria.MVCS.Routing.Constraints
{
    public class CompositeRouteConstraint : IRouteConstraint
    {
        public readonly IRouteConstraint[] constraints;

        public CompositeRouteConstraint(IRouteConstraint[] constraints)
        {
            if (constraints == null) throw new ArgumentNullException(nameof(constraints));
            // The array is stored by reference, so later changes the caller makes to it affect
            // matching.
            this.constraints = constraints;
        }

        public bool Match(IRouter route, RouteKey key, IRouteValuesReadOnly values)
        {
            // A null key, route or values throws here, before any inner constraint runs.
            if (key.IsEmpty) throw new ArgumentNullException(nameof(key.value));
            if (route == null) throw new ArgumentNullException(nameof(route));
            if (values == null) throw new ArgumentNullException(nameof(values));

            for (int i = 0, n = this.constraints.Length; i < n; i++)
            {
                if (!this.constraints[i].Match(route, key, values)) return false;
            }
            return true;
        }
    }
}

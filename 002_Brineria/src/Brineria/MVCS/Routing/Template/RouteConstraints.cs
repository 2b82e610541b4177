/*
 * Keeps route keys paired with constraint objects in parallel arrays and matches a set of route
 * values against them. Has and Get scan the keys linearly with RouteKey's default equality. Match
 * passes only when every stored constraint accepts the values.
 */
using BRARIMEX;

namespace Brineria.MVCS.Routing.Template
{
    public class RouteConstraints
        : IRouteConstraintMatcher
    {
        /// <summary>
        /// The keys and values arrays share one size, and only the first size entries are searched
        /// or matched.
        /// </summary>
        protected PairArray<RouteKey, IRouteConstraint> constraints;

        public int Count { get { return this.constraints.size; } }

        public bool Has(RouteKey name)
        {
            var index = Arrays.IndexOf(
                this.constraints.keys,
                name, 0, this.constraints.size,
                RouteKey.Equality.Default);
            return index >= 0;
        }

        public bool Get(RouteKey name, out IRouteConstraint value)
        {
            var index = Arrays.IndexOf(
                this.constraints.keys,
                name, 0, this.constraints.size,
                RouteKey.Equality.Default);
            if (index < 0)
            {
                value = null;
                return false;
            }

            value = this.constraints.values[index];
            return true;
        }

        /// <summary>
        /// Add does not check Has first, so adding a key twice keeps both entries, and Match runs
        /// both.
        /// </summary>
        public void Add(RouteKey name, IRouteConstraint value)
        {
            Arrays.Add(ref this.constraints.keys, ref this.constraints.values,
                ref this.constraints.size, name, value);
        }

        /// <summary>
        /// An empty set matches anything; otherwise the first constraint that rejects the values
        /// ends the check with false.
        /// </summary>
        public bool Match(IRouter route, IRouteValuesReadOnly values)
        {
            for (var i = 0; i < this.constraints.size; i++)
            {
                var key = this.constraints.keys[i];
                var value = this.constraints.values[i];

                if (value.Match(route, key, values)) continue;

                return false;
            }

            return true;
        }
    }
}

/*
 * Options used when parsing routes; they hold only the path separator, Default uses '/', and
 * equality compares the separator.
 */
using System;

namespace Brineria.MVCS.Routing.Template
{
    public struct RouteOptions : IEquatable<RouteOptions>
    {
        /// <summary>
        /// A default-constructed RouteOptions has separator '\0', not '/'.
        /// </summary>
        public static readonly RouteOptions Default = new RouteOptions
        {
            separator = '/',
        };

        public char separator;

        public RouteOptions(RouteOptions source)
        {
            this.separator = source.separator;
        }

        public bool Equals(RouteOptions other)
        {
            return this.separator == other.separator;
        }
    }
}

/*
 * Builds routing parameters from route descriptions, and provides a router factory whose
 * transforms come from a delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.MVCS.Routing;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public static class RouteUtils
    {
        static Dictionary<string, int> fmc;

        /// <summary>
        /// Returns null when the route has no attributes. Otherwise it converts each attribute into
        /// a RouteAttribute using a pooled temporary list and builds the array before the using
        /// block disposes that list.
        /// </summary>
        public static RouteParameters CreateRouteParameters(RouteInfo routeInfo)
        {
            var attrs = routeInfo.attributes;
            if (attrs == null || attrs.Length < 1)  return null;
            using (var ra = DynamicArray<RouteAttribute>.Get())
            {
                for (int i = 0, iMax = attrs.Length; i < iMax; i++)
                {
                    ra.Add(new RouteAttribute(attrs[i].name, attrs[i].expression,ResovleType(attrs[i].type)));
                }

                return new RouteParameters(ra.ToArray());
            }
        }

        /// <summary>
        /// Only "int" and "string" map to types; any other string, including null, gives a null
        /// type.
        /// </summary>
        private static Type ResovleType(string type)
        {
            switch (type)
            {
                case "int":
                    return typeof(int);
                case "string":
                    return typeof(string);
                default:
                    return null;
            }
        }

    }

    public class AnonymousRouterFactory<T> : RouterFactory<T> where T : RouteTransform
    {
        protected readonly Func<T> factory;

        public AnonymousRouterFactory(Func<T> factory)
        {
            this.factory = factory;
        }

        /// <summary>
        /// Invokes the delegate on every call, so each transform is whatever the delegate returns.
        /// </summary>
        protected override T CreateTransform()
        {

            return factory();
        }
    }
}

/*
 * A router that is also a mutable collection of routers or route-context actions.
 */
using System;

namespace Brineria.MVCS.Routing
{
    public interface IRouteCollection :
        IRouter
    {
        int Count{get;}
        void Add(IRouter route);
        void Add(Action<IRouteContext> action);

        bool Remove(object route);
    }
}

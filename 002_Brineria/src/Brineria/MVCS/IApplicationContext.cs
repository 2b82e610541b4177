/*
 * An application context is a full IContext that also exposes a route collection.
 */
using System;

using BRARIMEX.ServiceLocation;

using Brineria.MVCS.Routing;

namespace Brineria.MVCS 
{
    public interface IApplicationContext : 
        System.IServiceProvider,
        IContext
    {
        IRouteCollection Router {get;}
    }
}

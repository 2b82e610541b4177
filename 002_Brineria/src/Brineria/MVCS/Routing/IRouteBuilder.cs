/*
 * Exposes a list of routers and a Build method that returns one IRouter.
 */
using System.Collections;
using System.Collections.Generic;


namespace Brineria.MVCS.Routing{
    public interface IRouteBuilder{
        IList<IRouter> Routes { get; }
        IRouter Build();
    }
}

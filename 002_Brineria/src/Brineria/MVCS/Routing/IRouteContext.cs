/*
 * What a router receives: the URL and its route data.
 */
namespace Brineria.MVCS.Routing
{
    public interface IRouteContext
    {
        string Url{get;}
        IRouteData Data{get;}

    }
}

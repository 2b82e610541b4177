/*
 * Routes a URL by filling a pooled route context and route data and parsing the URL's query. Both
 * are released once the router returns.
 */
namespace Brineria.MVCS.Routing
{
    public static class RouterExtensions
    {
        public static void Route(this IRouter router, string url)
        {
            using (var context = RouteContext.Get())
            using (var data = RouteData.Get())
            {
                context.Url = url;
                context.Data = data;
                data.ParseUrlQuery(url);
                router.Route(context);
            }
        }
    }
}

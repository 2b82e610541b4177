/*
 * Holds one registered route: its template, defaults taken from template parameters, an optional
 * constraint matcher and the subscriber run on a match. Order picks its tree, and lower orders are
 * tried first.
 */
using Brineria.MVCS.Routing.Template;
using BRARIMEX;
using TreeArray = BRARIMEX.PairArray<Brineria.MVCS.RouteKey, Brineria.MVCS.Routing.UrlMatchNode>;

namespace Brineria.MVCS.Routing
{
    public class TreeRouteEntry
    {
        public int order;
        public RouteTemplate template;
        public IRouteValues defaults;
        public IRouteConstraintMatcher constraints;
        public RouteSubscriber subscriber;


        public void Route(IRouteContext context)
        {
            this.subscriber.Execute(context);
        }
    }
}

/*
 * Redirects by taking the event stored in the data tokens and dispatching it again under a URL
 * built from each template's virtual path. The dispatch uses hierarchy policy.
 */
using Brineria.MVCS.Routing.Template;
using Brineria.Game;
using System.Diagnostics;

namespace Brineria.MVCS.Routing
{
    public class RouteRedirect
        : RouteTransform
    {
        protected override void Process(
            IRouteContext context,
            RouteTemplate template,
            RouteValuesUnion mix)
        {
            var eve = Tokens.GetEvent(mix.tokens);
            // Without an event in the tokens there is nothing to dispatch, so this template is
            // skipped.
            if (eve == null) return;

            using (var path = template.GetVirtualPath(context))
            {
                var url = new EventID(path.Url);
                eve.Dispatcher.Dispatch(url, eve.Data, DispatchPolicy.Hierarchy);
            }
        }
    }
}

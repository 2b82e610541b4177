/*
 * Creates AnalyticsRouteTransform instances that all share the factory's options object, so later
 * changes made inside that object reach every transform already created.
 */
using Brineria.Analytics;
using Brineria.MVCS.Routing.Template;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game.Analytics
{
    public class AnalyticsRouterFactory : RouterFactory<AnalyticsRouteTransform>, IService
    {
        protected override AnalyticsRouteTransform CreateTransform()
        {
            var result = new AnalyticsRouteTransform();
            result.options = options;
            return result;
        }

        public AnalyticsRouteOptions options;
    }
}

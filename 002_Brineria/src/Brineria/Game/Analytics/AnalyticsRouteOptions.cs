/*
 * Settings that AnalyticsRouteTransform reads while turning a route into an analytic event. Its
 * null checks on defaults, tokenization, validation and transform skip those steps.
 */
using Brineria.Analytics;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using Brineria.MVCS.Routing.Template;
using System;
using System.Collections.Generic;

namespace Brineria.Game.Analytics
{
    public class AnalyticsRouteOptions
    {
        public RouteOptions route;
        public RouteParameters defaults;
        public RouteKey writeNameToAttribute;
        public ICollection<String> systems;
        public IEventTokenizationContext tokenization;
        public IAnalyticEventValidation validation;
        public bool onlyExplicitParameters;
        public Func<AnalyticEvent, AnalyticEvent> transform;
    }
}

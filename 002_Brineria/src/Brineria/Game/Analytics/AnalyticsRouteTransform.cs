/*
 * Turns a matched route into an AnalyticEvent and emits it through FluentEvent. Process names the
 * event after the route's virtual path URL. It fills mix.tokens from the extra and default
 * constants and from the optional tokenization context. It then copies into the event's attributes
 * either every token or only the defaults and extra attributes. Validation may drop the event, and
 * the transform may replace it before emission. Settings come from options, which
 * AnalyticsRouterFactory hands to each instance it creates.
 */
using Brineria.Analytics;
using Brineria.MVCS;
using Brineria.MVCS.Routing;
using Brineria.MVCS.Routing.Template;
using System;
using System.Collections.Generic;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.Analytics
{
    public class AnalyticsRouteTransform : RouteTransform
    {
        public AnalyticsRouteOptions options;

        public override RouteOptions RouteOptions
        {
            get
            {
                return options != null ? options.route : RouteOptions.Default;
            }
        }

        protected override void Process(IRouteContext context, RouteTemplate template, RouteValuesUnion mix)
        {
            using (IVirtualPath virtualPath = template.GetVirtualPath(context, RouteOptions))
            {
                // Without a virtual path there is no event name, so nothing is emitted.
                if (virtualPath == null)
                {
                    return;
                }
                RouteParameters extra = template.extra;
                AnalyticEvent analyticEvent = new AnalyticEvent();
                analyticEvent.name = virtualPath.Url;
                // ro keeps the attribute set taken from RouteValuesFactory, so the finally block
                // disposes it on every exit path. That covers validation rejection, exceptions,
                // and the normal case after Emit returns.
                IRouteValues ro = analyticEvent.attributes = RouteValuesFactory.Get();
                try
                {
                    bool writeDefaults = false;
                    bool writeExplicits = false;
                    bool writeLiterals = extra != null && extra.HasAnyAttribute();
                    if (writeLiterals)
                    {
                        extra.WriteConstants(mix.tokens, true);
                    }
                    if (options != null)
                    {
                        writeExplicits = options.onlyExplicitParameters;
                        writeDefaults = options.defaults != null && options.defaults.HasAnyAttribute();
                        analyticEvent.systems = options.systems;
                        if (writeDefaults)
                        {
                            options.defaults.WriteConstants(mix.tokens, true);
                        }
                        // Extra constants are written a second time, after the defaults, so when
                        // options exist they are applied last.
                        if (writeLiterals)
                        {
                            extra.WriteConstants(mix.tokens, true);
                        }

                        if (options.tokenization != null)
                        {
                            IRouteValues rv = context.Data.DataTokens;
                            var eventData = Tokens.GetEventData(rv);
                            {
                                // The variance tokenization is tried first, and the general
                                // Tokenize pass runs only when it reports false. The event itself
                                // is tokenized in either case.
                                if (!TokenizationContext.TokenizeVariance(options.tokenization, eventData, mix.tokens))
                                {
                                    options.tokenization.Tokenize(eventData, mix.tokens);
                                }
                            }
                            IEvent @event = Tokens.GetEvent(rv);
                            options.tokenization.TokenizeEvent(@event, mix.tokens);
                        }
                    }
                    // transform name to attribute
                    if (options != null && options.writeNameToAttribute.value != null)
                    {
                        analyticEvent.attributes[options.writeNameToAttribute] = analyticEvent.name;
                    }
                    if (writeDefaults)
                    {
                        options.defaults.WriteAttributes(analyticEvent.attributes, mix.tokens, true);
                    }
                    // With onlyExplicitParameters, the attributes hold just the name attribute,
                    // the defaults and the extra attributes. Otherwise every token is copied with
                    // overwrite, the extra attributes are written on top, and PreventSystemTokens
                    // runs on the result.
                    if (writeExplicits)
                    {
                        if (writeLiterals)
                        {
                            extra.WriteAttributes(analyticEvent.attributes, mix.tokens, true);
                        }
                    }
                    else
                    {
                        mix.tokens.CopyTo(analyticEvent.attributes, RouteValuesCopyPolicy.Overwrite);
                        if (writeLiterals)
                        {
                            extra.WriteAttributes(analyticEvent.attributes, mix.tokens, true);
                        }
                        Tokens.PreventSystemTokens(analyticEvent.attributes);
                    }

                    if (options != null)
                    {
                        // A rejected event returns before the transform and Emit run, so it is
                        // dropped without any log.
                        if (options.validation != null && !options.validation.IsValid(analyticEvent))
                        {
                            return;
                        }
                        if (options.transform != null)
                        {
                            // The transform may return a different event. ro still refers to the
                            // original attribute set, and that set is what gets disposed.
                            analyticEvent = options.transform(analyticEvent);
                        }
                    }
                    FluentEvent.Emit(analyticEvent);
                }
                finally
                {
                    ro?.Dispose();
                }
            }
        }
    }
}

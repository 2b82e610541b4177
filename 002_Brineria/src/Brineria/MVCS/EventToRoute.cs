/*
 * Turns route events into router calls. An event whose ID is a route has its name used as the URL.
 * When the event carries data, that data is turned into route tokens and the name is resolved
 * through a cached route template; without data, the raw name is the URL.
 */
using Brineria.MVCS.Routing;
using Brineria.MVCS.Routing.Template;
using System.Collections.Generic;
using System.Diagnostics;
using BRARIMEX.IO;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS
{
	/// <summary>
	/// Router to handle events by route.
	/// </summary>
	public class EventToRoute : RouteCollection, IEventCommand
	{
		/// <summary>
		/// Parsed templates shared by every router and keyed by event name; a null parse result is
		/// cached as well.
		/// </summary>
		private static readonly Dictionary<RouteKey, RouteTemplate> templates = new Dictionary<RouteKey, RouteTemplate>(RouteKey.Equality.Default);

		public void Execute(IEvent e)
		{
			var id = e.ID;

			if (!id.IsRoute)
				return;

			using (var context = RouteContext.Get())
			using (var data = RouteData.Get())
			{
				context.Data = data;
				context.Url = id.name;
				var tokens = data.DataTokens;
				var eventData = e.Data;

				/// event data.
				if (eventData != null)
				{
					// Tokenizing needs an ITokenizationContext from the dispatching context;
					// without one the tokens stay empty, but the URL is still resolved.
					var tokenCtx = (e.Dispatcher as IContext).GetObject<ITokenizationContext>();
					if (tokenCtx != null)
					{
						data.DynamicTokens = tokenCtx.DynamicTokens;
						if (!TokenizationContext.TokenizeVariance(tokenCtx, eventData, tokens))
							tokenCtx.Tokenize(eventData, tokens);
					}

					// A null URL means the template could not produce a path, and the event is
					// dropped without routing.
					context.Url = ParseEventRoute(context, new RouteKey(id.name, id.nameKey));
					if (context.Url == null)
						return;
				}

				Tokens.SetEvent(tokens, e);
				if (eventData != null)
					Tokens.SetEventData(tokens, eventData);

				Route(context);
			}
		}

		private static string ParseEventRoute(IRouteContext context, RouteKey url)
		{
			RouteTemplate template;
			if (!templates.TryGetValue(url, out template))
			{
				// Names without a brace are returned unchanged and not cached, e.g. "shop/open";
				// "shop/{item}" is parsed once and reused.
				if (url.value.IndexOf('{') < 0)
					return (string)url;
				TemplateParser.Parse(url.value, out template);
				templates[url] = template;
			}
			if (template == null)
				return url.value;

			using (var vpath = template.GetVirtualPath(context))
				return vpath != null ? vpath.Url : null;
		}

		/// <summary>
		/// Calls are compiled in only when ROUTE_EVENT_TRACE is defined.
		/// </summary>
		[Conditional("ROUTE_EVENT_TRACE")]
		private static void TraceRouteEvent(IRouteContext context)
		{
			// tokenize.
			var tokens = context.Data.DataTokens;

			// trace.
			using (var jsonWriter = IndentedWriter.Get())
			{
				jsonWriter.Write("Route >> ");
				jsonWriter.Write(context.Url);
				jsonWriter.Write(" tokens: ");
				tokens.ToJson(true, jsonWriter);
			}
		}
	}
}

/*
 * Sends a context to its subscriber when the context URL matches a template parsed from the
 * pattern string. If that template carries a token constraint matcher, the context's data tokens
 * must also pass it. The template is parsed on first use and then cached for later calls.
 */
using Brineria.MVCS.Routing.Template;
using BRARIMEX;

namespace Brineria.MVCS.Routing
{
    public class RoutePattern : IRouter
    {
        protected readonly string pattern;
        protected TemplateMatcher matcher;

        public RouteSubscriber subscriber;

        public RoutePattern(string pattern)
        {
            this.pattern = pattern;
        }

        public void Route(IRouteContext context)
        {
            this.EnsureMatcher();

            // When parsing produced no template, nothing can match, so the subscriber never runs.
            if (this.matcher.template == null) return;

            var url = context.Url;
            var values = context.Data.Values;

            if (!this.matcher.TryMatch(url, values)) return;

            var tokenizer = this.matcher.template.tokens;
            // Token constraints are checked only after the URL has matched, and only when the
            // template defines a matcher.
            if (tokenizer.matcher != null)
            {
                var tokens = context.Data.DataTokens;
                if (!tokenizer.matcher.Match(this, tokens))
                {
                    return;
                }
            }

            this.subscriber.Execute(context);
        }

        private void EnsureMatcher()
        {
            // Parsed once; every later call reuses the cached matcher and template.
            if (this.matcher != null) return;

            RouteTemplate template;
            TemplateParser.Parse(pattern, out template);
            this.matcher = new TemplateMatcher(template, null);
        }
    }
}

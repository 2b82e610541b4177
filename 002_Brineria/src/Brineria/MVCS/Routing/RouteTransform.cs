/*
 * Base router that runs a list of parsed templates against each context. Add parses a pattern with
 * the subclass's RouteOptions and stores the optional defaults as the template's extra parameters.
 * Route then calls Process once per template, in the order the templates were added. Each call
 * receives the context's values and data tokens together with that template's default tokens.
 */
using Brineria.MVCS.Routing.Template;
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.Game;

namespace Brineria.MVCS.Routing
{
    public abstract class RouteTransform
        : IRouter
    {
        protected ArrayLikeUnion templates;

        /// <summary>
        /// Overriding this changes how every later Add parses its pattern, for example which
        /// separator it uses.
        /// </summary>
        public virtual RouteOptions RouteOptions { get { return RouteOptions.Default; } }

        public void Add(string pattern, RouteParameters defaults = null)
        {
            try
            {
                RouteTemplate template;
                TemplateParser.Parse(pattern, RouteOptions, out template);
                if (template == null) return;

                template.extra = defaults;
                this.templates.Add(template);
            }
            catch (Exception e)
            {
                // Parse errors are logged and swallowed, so a bad pattern simply adds no template.
                Log.Exception(e, null);
            }
        }

        public void Route(IRouteContext context)
        {
            if (this.templates.size < 1) return;

            var data = context.Data;

            // One mix is reused for all templates; only its defaults is replaced on each pass.
            var mix = default(RouteValuesUnion);
            mix.values = data.Values;
            mix.tokens = data.DataTokens;

            for (var i = 0; i < this.templates.size; i++)
            {
                var template = this.templates[i] as RouteTemplate;

                mix.defaults = template.tokens.defaults;

                this.Process(context, template, mix);
            }
        }

        protected abstract void Process(
            IRouteContext context,
            RouteTemplate template,
            RouteValuesUnion mix);
    }
}

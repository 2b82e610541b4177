using Brineria.Game;
using Brineria.MVCS.Routing.Template;
using BRARIMEX;

namespace Brineria.MVCS.Routing
{
    /// <summary>
    /// Similar to RouteTransform, but takes any mix
    /// of default values, values, tokens, and where
    /// default values are overwritted by explicit values.
    /// </summary>
    public abstract class DefaultRouteTransform
        : RouteTransform
    {
        /// <summary>
        /// Sources merge in a fixed order, each overwriting the last, so later ones win: defaults,
        /// then values, then tokens, then extra attributes. A default "page"=1 and a value "page"=2
        /// give "page"=2.
        /// </summary>
        protected sealed override void Process(
            IRouteContext context,
            RouteTemplate template,
            RouteValuesUnion mix)
        {
            // Disposed once ProcessValues returns, so subclasses must not keep a reference to the
            // merged values.
            using (var merged = RouteValuesFactory.Get())
            {
                // merge defaults
                if (mix.defaults != null &&
                    mix.defaults.Count > 0)
                {
                    mix.defaults.CopyTo(
                        merged,
                        RouteValuesCopyPolicy.Overwrite);
                }

                // merge values
                if (mix.values != null &&
                    mix.values.Count > 0)
                {
                    mix.values.CopyTo(
                        merged,
                        RouteValuesCopyPolicy.Overwrite);
                }

                // merge tokens
                if (mix.tokens != null &&
                    mix.tokens.Count > 0)
                {
                    mix.tokens.CopyTo(
                        merged,
                        RouteValuesCopyPolicy.Overwrite);
                }

                // merge extra attributes
                if (template.extra != null &&
                    template.extra.HasAnyAttribute())
                {
                    // Runs after the other three merges, so the attributes see and overwrite the
                    // fully merged data.
                    template.extra.WriteAttributes(
                        merged, merged, false);
                }

                // transform should not have access
                // to system values.
                Tokens.PreventSystemTokens(merged);

                // let the subclasses transform the mix
                // into something that makes sense in their
                // logic.
                this.ProcessValues(context, template, merged);
            }
        }

        /// <summary>
        /// Process the merged values.
        /// </summary>
        protected abstract void ProcessValues(
            IRouteContext context,
            RouteTemplate template,
            IRouteValues values);
    }
}

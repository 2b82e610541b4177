/*
 * A parsed route template. At construction it gathers the parameter parts of all its segments, in
 * segment order, into a flat array. It can look up a parameter by key, write a virtual path from
 * context data by joining its segments with a separator, and rebuild text from its segments. Token
 * defaults and constraints travel with it in a small struct.
 */
using System.Collections;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;

namespace Brineria.MVCS.Routing.Template
{
    public class RouteTemplate
    {
        public readonly string template;
        public readonly TemplatePart[] parameters;
        public readonly TemplateSegment[] segments;
        public readonly RouteTokenTemplate tokens;

        public RouteParameters extra;

        public RouteTemplate(
            string template,
            TemplateSegment[] segments, RouteTokenTemplate tokens)
        {
            this.template = template;
            // A null segment array becomes an empty one, so the loops over segments run zero times
            // instead of failing.
            this.segments = segments ?? Arrays<TemplateSegment>.Empty;
            this.tokens = tokens;

            // The pooled buffer is borrowed here and returned once the parameters have been copied
            // out of it.
            var buffer = DynamicArray<TemplatePart>.Lazy.Get();
            for (int i = 0, max = this.segments.Length; i < max; i++)
            {
                this.segments[i].GetParameters(buffer);
            }

            // Templates without parameters share the single empty array instead of allocating one.
            if (buffer.size < 1)
            {
                this.parameters = Arrays<TemplatePart>.Empty;
            }
            else
            {
                this.parameters = buffer.ToArray();
            }

            DynamicArray<TemplatePart>.Lazy.Return(ref buffer);
        }

        public TemplateSegment GetSegment(int index)
        {
            if (this.segments == null)
                return null;

            // There is no bounds check, so an index outside the segments throws
            // IndexOutOfRangeException.
            return this.segments[index];
        }

        public void GetSegments(IList buffer)
        {
            if (this.segments == null)
                return;

            for (int i = 0, max = this.segments.Length; i < max; ++i)
            {
                buffer.Add(this.segments[i]);
            }
        }

        public bool GetParameter(RouteKey name, out TemplatePart part)
        {
            for (int i = 0, max = this.parameters.Length; i < max; ++i)
            {
                part = this.parameters[i];
                // Both the key and the value of the RouteKey must match; the first matching
                // parameter in segment order wins.
                if (part.nameOrText.key != name.key) continue;
                if (part.nameOrText.value != name.value) continue;
                return true;
            }

            part = null;
            return false;
        }

        public IVirtualPath GetVirtualPath(IRouteContext context)
        {
            return this.GetVirtualPath(context, RouteOptions.Default);
        }

        public IVirtualPath GetVirtualPath(
            IRouteContext context, RouteOptions options)
        {
            // The caller owns the pooled buffer that is returned and must dispose it. If any
            // segment fails to write, the buffer is disposed here and null is returned.
            var result = VirtualPathBuffer.Get();
            result.Data = context.Data;
            for (int i = 0, max = this.segments.Length; i < max; ++i)
            {
                // A separator goes before every segment but the first, so segments "a", "b" and
                // "c" give "a/b/c" with no leading slash.
                if (i > 0) result.Write(options.separator);
                var segment = this.segments[i];
                if (!segment.WriteVirtualPath(result))
                {
                    result.Dispose();
                    return null;
                }
            }
            return result;
        }

        public override string ToString()
        {
            // Without segments, the original template text is returned unchanged.
            if (this.segments.Length < 1)
                return template;

            using (var writer = MemoryWriter.Get())
            {
                for (int i = 0, max = this.segments.Length; i < max; ++i)
                {
                    // Unlike GetVirtualPath, no separator is written between segments here.
                    this.segments[i].StringifyTo(writer);
                }

                return writer.AsText();
            }
        }
    }

    /// <summary>
    /// Pairs a template's default token values with an optional constraint matcher: RouteTransform
    /// reads the defaults, and RoutePattern runs the matcher against the data tokens.
    /// </summary>
    public struct RouteTokenTemplate
    {
        public readonly IRouteValues defaults;
        public readonly IRouteConstraintMatcher matcher;

        public RouteTokenTemplate(IRouteValues defaults, IRouteConstraintMatcher matcher)
        {
            this.defaults = defaults;
            this.matcher = matcher;
        }
    }
}

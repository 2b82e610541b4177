/*
 * Copies analytics attribute values into a route value buffer. WriteConstants writes only the
 * fixed constants, while WriteAttributes resolves every expression kind against a source of route
 * values. Both skip empty results and replace an existing buffer entry only when overwrite is
 * true.
 */
namespace Brineria.Game.Analytics
{
    using System;
    using BRARIMEX.Runtime.Serialization;

    using Brineria.MVCS;
    using Brineria.MVCS.Routing;

    public class AnalyticsRouteParameters
    {
        public readonly AnalyticsAttribute[] attributes;

        // Methods

        public AnalyticsRouteParameters(AnalyticsAttribute[] attributes)
        {
            this.attributes = attributes;
        }
        public bool HasAnyAttribute()
        {
            return attributes != null && attributes.Length > 0;
        }

        /// <summary>
        /// Writes each Constant attribute under its name; other expression kinds are skipped. With
        /// overwrite false, a name already in buffer keeps its value.
        /// </summary>
        public void WriteConstants(IRouteValues buffer, bool overwrite)
        {
            if (attributes == null) return;

            int i;
            int len = attributes.Length;
            for (i = 0; i < len; i++)
            {
                AnalyticsAttribute attribute = attributes[i];
                RouteKey name = attribute.name;

                switch (attribute.expressionType)
                {
                    case AnalyticsAttribute.ExpressionType.Constant:
                        PackValue value = attribute.Constant();

                        // An empty constant never reaches the buffer.
                        if (value.IsEmpty)
                        {
                            continue;
                        }

                        if (overwrite || !buffer.Has(name))
                        {
                            buffer[name] = value;
                        }
                        break;
                    default:
                        continue;
                }
            }
        }
        /// <summary>
        /// Resolves each attribute against source and writes the result under the attribute's own
        /// name.
        /// </summary>
        public void WriteAttributes(IRouteValues buffer, IRouteValues source, bool overwrite)
        {
            if (attributes == null) return;

            int i;
            int len = attributes.Length;
            for (i = 0; i < len; i++)
            {
                AnalyticsAttribute attribute = attributes[i];

                PackValue value;
                RouteKey name = attribute.name;

                switch (attribute.expressionType)
                {
                    // With no expression the value is copied from source under the same name; for
                    // example, an attribute named level takes source's level value, and is skipped
                    // if source has none.
                    case AnalyticsAttribute.ExpressionType.Empty:
                        if (!source.Get(name, out value)) continue;
                        break;
                    case AnalyticsAttribute.ExpressionType.Constant:
                        value = attribute.Constant();
                        break;
                    case AnalyticsAttribute.ExpressionType.Ref:
                        // A reference looks up the key built from the expression, and the
                        // attribute is skipped when source lacks that key.
                        if (!attribute.Ref(source, out value)) continue;
                        break;
                    case AnalyticsAttribute.ExpressionType.Format:
                        // Format always produces a value, as lowercased text.
                        value = attribute.Format(source);
                        break;
                    default:
                        continue;
                }

                // Empty results of any kind are dropped rather than written.
                if (value.IsEmpty)
                {
                    continue;
                }

                if (overwrite || !buffer.Has(name))
                {
                    buffer[name] = value;
                }
            }
        }

        // Private:
        private static Type ResovleType(string type)
        {
            switch (type)
            {
                case "int": return typeof(int);
                case "string": return typeof(string);
                default: return null;
            }
        }
    }


}

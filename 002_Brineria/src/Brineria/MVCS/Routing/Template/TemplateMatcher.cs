/*
 * TryMatch walks the template segments and the url segments by the same index. It collects
 * captures in a temporary list and copies them into values only after the whole url has passed,
 * and then WriteDefaults fills what is still missing. A segment with one part is handled inline as
 * a literal, a parameter or a catch-all. A segment with several parts goes to MatchComplexSegment,
 * which scans right to left. Template segments beyond the url's end must pass CanBeLeftOut. A
 * catch-all stops the walk, and Rest copies the url text from its segment up to any query string.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing.Template
{
    /// <summary>
    /// Matches a url against a parsed route template. Literals compare without case, parameters
    /// take their segment, a catch-all takes the rest of the url, and parameters left out of the
    /// url take their defaults. Values are written only when the whole url matches.
    /// </summary>
    public class TemplateMatcher
    {
        public readonly RouteTemplate template;
        public readonly IRouteValues defaults;

        public TemplateMatcher(RouteTemplate template, IRouteValues defaults)
        {
            this.template = template;
            this.defaults = defaults;
        }

        /// <summary>
        /// On failure, values is left untouched. On success, captured keys overwrite any keys
        /// values already held.
        /// </summary>
        public bool TryMatch(string url, IRouteValues values)
        {
            if (template == null)
            {
                return false;
            }

            var path = new PathTokenizer(url);
            var count = path.Count;
            // A null segment list acts as an empty template, which only a url with no segments can
            // match.
            var segments = template.segments ?? new TemplateSegment[0];
            var captured = new List<KeyValuePair<RouteKey, string>>();
            var catchAll = false;

            for (int i = 0; i < segments.Length; i++)
            {
                var segment = segments[i];
                // An empty template segment is skipped, and so is the url segment at the same
                // index, which is never checked.
                if (segment.size == 0)
                {
                    continue;
                }

                // The url is shorter than the template here. For example, template "a/{id}" with
                // url "a" reaches i = 1 with count 1, so {id} must be optional or have a default.
                if (i >= count)
                {
                    if (!CanBeLeftOut(segment))
                    {
                        return false;
                    }

                    continue;
                }

                var text = path[i].ToString() ?? string.Empty;

                if (!segment.IsSimple)
                {
                    if (!MatchComplexSegment(segment, text, captured))
                    {
                        return false;
                    }

                    continue;
                }

                // A simple segment has a single part, so only segment[0] is examined.
                var part = segment[0];
                if (part.IsCatchAll)
                {
                    if (part.IsParameter)
                    {
                        // For example, template "files/{*path}" with url "files/a/b/" captures
                        // "a/b".
                        captured.Add(new KeyValuePair<RouteKey, string>(part.Name, Rest(url, path, i)));
                    }

                    // The flag lets the url have more segments than the template in the length
                    // check below.
                    catchAll = true;
                    break;
                }

                if (part.IsLiteral)
                {
                    if (!string.Equals(text, part.Text.value, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }

                    continue;
                }

                if (part.IsParameter)
                {
                    // An empty url segment captures nothing. An optional or defaulted parameter
                    // still passes, and WriteDefaults may fill it later.
                    if (text.Length == 0)
                    {
                        if (!part.IsOptional && !part.HasDefaultValue)
                        {
                            return false;
                        }

                        continue;
                    }

                    captured.Add(new KeyValuePair<RouteKey, string>(part.Name, text));
                }
            }

            // For example, template "a/{id}" with url "a/1/2" fails because count 3 is greater
            // than 2.
            if (!catchAll && count > segments.Length)
            {
                return false;
            }

            // Values are written only at this point, so a mismatch found earlier never leaves
            // partial captures behind.
            for (int i = 0; i < captured.Count; i++)
            {
                values[captured[i].Key] = captured[i].Value;
            }

            WriteDefaults(values);
            return true;
        }

        /// <summary>
        /// A segment missing from the url is allowed when each of its parameters is optional, has
        /// a default or catches all.
        /// </summary>
        private static bool CanBeLeftOut(TemplateSegment segment)
        {
            for (int i = 0; i < segment.size; i++)
            {
                var part = segment[i];
                if (part.IsCatchAll || part.IsOptionalSeperator)
                {
                    continue;
                }

                // Any literal makes the segment required; optional separators are skipped just
                // above.
                if (part.IsLiteral || !(part.IsOptional || part.HasDefaultValue))
                {
                    return false;
                }
            }

            return true;
        }

        private static string Rest(string url, PathTokenizer path, int index)
        {
            var first = path[index];
            // A query string is cut off and is never part of the catch-all value.
            var end = url.IndexOf('?');
            if (end < 0)
            {
                end = url.Length;
            }

            var rest = url.Substring(first.offset, end - first.offset);
            // Trailing slashes are dropped, so "a/b/" and "a/b" give the same value.
            return rest.TrimEnd('/');
        }

        /// <summary>
        /// Several parts in one segment, such as "{name}.{ext}": read from the right, each literal
        /// ends the parameter on its right.
        /// </summary>
        private static bool MatchComplexSegment(TemplateSegment segment, string text, List<KeyValuePair<RouteKey, string>> captured)
        {
            // end marks where the unread text on the right stops, and it moves left as parts
            // match.
            var end = text.Length;
            // pending holds a parameter whose left edge waits for the literal to its left.
            TemplatePart pending = null;

            // For example, "{name}.{ext}" against "file.tar.gz": {ext} is pending, the last "." is
            // found at 8, so ext is "gz" and end becomes 8. Then name takes "file.tar".
            for (int p = segment.size - 1; p >= 0; p--)
            {
                var part = segment[p];
                if (part.IsParameter)
                {
                    // Two parameters with no literal between them cannot be split, so the segment
                    // fails.
                    if (pending != null)
                    {
                        return false;
                    }

                    pending = part;
                    continue;
                }

                if (!part.IsLiteral)
                {
                    continue;
                }

                var literal = part.Text.value ?? string.Empty;
                int index;
                // With no pending parameter, the literal must sit exactly at the current end.
                if (pending == null)
                {
                    index = end - literal.Length;
                    if (index < 0 || string.Compare(text, index, literal, 0, literal.Length, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        return false;
                    }
                }
                else
                {
                    // The literal has to end before the last character, so the parameter on its
                    // right is not empty.
                    index = end >= 2 ? text.LastIndexOf(literal, end - 2, StringComparison.OrdinalIgnoreCase) : -1;

                    if (index < 0)
                    {
                        // A missing optional separator drops an optional parameter on its right
                        // and keeps end unchanged, so the text is left for the parts further left.
                        if (part.IsOptionalSeperator && pending.IsOptional)
                        {
                            pending = null;
                            continue;
                        }

                        return false;
                    }

                    captured.Add(new KeyValuePair<RouteKey, string>(pending.Name, text.Substring(index + literal.Length, end - index - literal.Length)));
                    pending = null;
                }

                // Parts further left must match before this literal's start.
                end = index;
            }

            if (pending != null)
            {
                // Nothing is left for the leftmost parameter, so it passes only if it is optional
                // or has a default.
                if (end == 0)
                {
                    return pending.IsOptional || pending.HasDefaultValue;
                }

                captured.Add(new KeyValuePair<RouteKey, string>(pending.Name, text.Substring(0, end)));
                return true;
            }

            // Without a leftover parameter, literals must cover the text down to index 0; any
            // unmatched leading characters fail the match.
            return end == 0;
        }

        /// <summary>
        /// Template defaults fill the parameters the url left out; route defaults fill any other
        /// key still missing.
        /// </summary>
        private void WriteDefaults(IRouteValues values)
        {
            var parameters = template.parameters;
            if (parameters != null)
            {
                for (int i = 0; i < parameters.Length; i++)
                {
                    var parameter = parameters[i];
                    // The Has check keeps url captures ahead of template defaults.
                    if (parameter != null && parameter.HasDefaultValue && !values.Has(parameter.Name))
                    {
                        values[parameter.Name] = parameter.DefaultValue;
                    }
                }
            }

            if (defaults == null)
            {
                return;
            }

            // Route defaults come last, so they never override a captured value or a template
            // default.
            foreach (var key in defaults.Keys)
            {
                if (!values.Has(key))
                {
                    values[key] = defaults[key];
                }
            }
        }
    }
}

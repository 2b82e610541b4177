/*
 * Turns a route template string such as "users/{id}?{page}" into a TemplateSegment array for the
 * path and a RouteTokenTemplate for the query. When a rule fails it throws ArgumentException with
 * the collected error text. Parse loads the template into one static ParseContext, a cursor that
 * reads characters through a remappable table. Each '?' hands control to ParseQuery; any other
 * character goes to ParseSegment, which splits a segment into parts through ParseLiteral and
 * ParseParameter. Helpers report failure by setting context.error and returning false, and
 * IsSegmentValid and IsAllValid check rules across parts and segments. The cursor and the part
 * buffers are static and reused, so one parse must finish before another begins.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using ASCII = BRARIMEX.ASCII;
using IO = BRARIMEX.IO;
using BRARIMEX;
using BRARIMEX.Collections;

using Debug = UnityEngine.Debug;

namespace Brineria.MVCS.Routing.Template
{
    public static class TemplateParser
    {
        private const string INVALID_LITERAL                                   = "Invalid literal: {0}!";
        private const string UNESCAPED_BRACE                                   = "Unescaped brace!";
        private const string REPEATED_PARAMETER                                = "Duplicate parameter name: {0}!";
        private const string MISMATCHED_PARAMETER                              = "Mismatched parameter!";
        private const string CATCH_ALL_MUST_BE_LAST                            = "Catch all must be last!";
        private const string INVALID_PARAMETER_NAME                            = "Invalid parameter name: {0}!";
        private const string CATCH_ALL_CANT_BE_OPTIONAL                        = "Catch all can't be optional!";
        private const string OPTIONAL_CANT_HAVE_DEFAULT_VALUE                  = "Optional parameter can't have default value!";
        private const string CANNOT_HAVE_CONSECUTIVE_PARAMETERS                = "Cannot have consecutive parameters!";
        private const string OPTIONAL_PARAMETER_HAS_TOBE_THE_LAST              = "Optional parameter has to be last! {0} {1} {2}";
        private const string CANNOT_HAVE_CATCH_ALL_IN_MULTI_SEGMENT            = "Parameter can't have catch all with multiple segments!";
        private const string OPTIONAL_PARAMETER_CANB_BE_PRECEDED_BY_PERIOD     = "Optional parameter can't be preceded by period! {0} {1} {2}";

        /// <summary>
        /// Every switch in the parser compares against this character. A different separator given
        /// in RouteOptions is mapped to it while reading.
        /// </summary>
        public const char SEPERATOR = '/';

        /// <summary>
        /// Forward and backward cursor over a copy of the template. now is the current character
        /// after table mapping, index is its position, and start is a position fixed by Mark.
        /// Capture and Escape return the raw text from start up to, but not including, index.
        /// </summary>
        public class ParseContext
        {
            /// <summary>
            /// Stays -1 until Mark is called; Capture and Escape return null while it is negative.
            /// </summary>
            protected int start;
            /// <summary>
            /// SetTemplate sets this to -1, so the first Next lands on position 0. Running off the
            /// end leaves it equal to buffer.size, which lets a span taken at that point include
            /// the final character.
            /// </summary>
            protected int index;

            /// <summary>
            /// A private copy of ASCII.Table, so remapping the separator here leaves the shared
            /// table untouched.
            /// </summary>
            protected readonly char[]                       ascii;
            protected BRARIMEX.Collections.DynamicArray<char>    buffer;
            /// <summary>
            /// Scratch space that Escape reuses to build the unescaped text.
            /// </summary>
            protected BRARIMEX.Collections.DynamicArray<char>    escape;

            public char   now;
            /// <summary>
            /// Message of the last failed rule; Parse puts it into the exception it throws.
            /// </summary>
            public string error;

            /// <summary>
            /// Path parameter names seen so far in the current template, used by IsValidName to
            /// reject repeats. Query parameters are never added to it.
            /// </summary>
            public readonly HashSet<RouteKey>        names;
            public readonly HashSet<RouteKey>        query;

            public ParseContext()
            {
                buffer       = new BRARIMEX.Collections.DynamicArray<char>();
                escape       = new BRARIMEX.Collections.DynamicArray<char>();
                names        = new HashSet<RouteKey>(RouteKey.Equality.Default);
                query        = new HashSet<RouteKey>(RouteKey.Equality.Default);

                ascii        = ASCII.Table.Clone() as char[];
                // Starts with the default separator, so the first SetOptions has a previous entry
                // to restore.
                options      = new RouteOptions() { separator = SEPERATOR };
            }

            protected RouteOptions options;

            public void SetOptions(RouteOptions value)
            {
                // The mapping for the previous separator is undone before the new one is
                // installed; otherwise a separator from an earlier parse would still read as '/'.
                // Example: with separator ':', the template "a:b" is read as two segments, a and
                // b.
                ascii[options.separator] = ASCII.Table[options.separator];
                options                  = value;
                ascii[value.separator]   = SEPERATOR;
            }

            public void SetTemplate(string value)
            {
                // Resets the cursor and the per-template name sets. A null or empty value leaves
                // an empty buffer, so the first Next returns false.
                buffer.size = 0;
                index = start = -1;
                names.Clear();
                query.Clear();

                int length = (value == null) ? 0 : value.Length;
                if (length < 1) { return; }

                buffer.EnsureCapacity(length);

                value.CopyTo(0, buffer.array, 0, length);
                buffer.size = length;
            }

            public char Now
            {
                get { return now; }
            }

            /// <summary>
            /// Steps one character back and re-reads now. It refuses at position 0 and before any
            /// Next, so the cursor never returns to -1.
            /// </summary>
            public bool Back()
            {
                if (index <= 0) { return false; }

                now = buffer.array[--index];
                now = ascii[now];

                return true;
            }

            /// <summary>
            /// True only when a character follows the current one, so it is already false on the
            /// last character.
            /// </summary>
            public bool HasNext
            {
                get { return index < buffer.size - 1; }
            }

            public bool Next()
            {
                // now is cleared first, so after the end it reads '\0', which no parser case
                // matches.
                now = '\0';

                if (index >= buffer.size) { return false; }
                // The increment also happens when it reaches the end, which parks index at
                // buffer.size; the check above it stops any further growth.
                if (++index >= buffer.size) { return false; }

                now = buffer.array[index];
                now = ascii[now];

                return true;
            }

            public void Mark()
            {
                start = index;
            }

            public string Capture()
            {
                if (start < 0) { return null; }

                int length = index - start;
                if (length < 1) { return null; }

                return new string(buffer.array, start, index - start);
            }

            /// <summary>
            /// Covers the same span as Capture, but each doubled brace collapses to one: "a{{b}}"
            /// gives "a{b}" and "{{{" gives "{{". A mixed pair such as "{}" is kept, because the
            /// second brace is dropped only when it equals the one just kept. A one-character span
            /// is returned directly, since there is nothing to collapse.
            /// </summary>
            public string Escape()
            {
                if (start < 0) { return null; }

                int length = index - start;
                if (length < 1) { return null; }

                if (length == 1) { return new string(buffer.array[start], 1); }

                escape.size = 0;
                escape.EnsureCapacity(length);

                int check = 0;

                for (int i = start; i < index; i++)
                {
                    char value = buffer.array[i];

                    switch (value)
                    {
                        case '{':
                        case '}':
                        {
                            switch (check)
                            {
                                case 0 : { ++check; break; }
                                case 1 :
                                {
                                    check = 0;
                                    if (value == escape.array[escape.size - 1]) { continue; }
                                    break;
                                }
                            }
                            break;
                        }
                        default  : { check = 0; break; }
                    }

                    escape.array[escape.size++] = value;
                }

                return new string(escape.array, 0, escape.size);
            }

            public override string ToString()
            {
                return new string(buffer.array, 0, buffer.size);
            }
        }

        private static readonly ParseContext         parser = new ParseContext();

        /// <summary>
        /// Query parameter parts of the current parse, kept in template order and later turned into
        /// the token template.
        /// </summary>
        private static readonly BRARIMEX.Collections.DynamicArray<TemplatePart>   query = new BRARIMEX.Collections.DynamicArray<TemplatePart>();

        private static readonly BRARIMEX.Collections.DynamicArray<TemplateSegment>   segments = new BRARIMEX.Collections.DynamicArray<TemplateSegment>();

        private static readonly BRARIMEX.Collections.DynamicArray<TemplatePart>   parts = new BRARIMEX.Collections.DynamicArray<TemplatePart>();

        /// <summary>
        /// Logs any exception through Unity's Debug.LogException and reports failure instead of
        /// throwing. A false result also covers a null or empty route.
        /// </summary>
        public static bool Parse(string route, RouteOptions options, out RouteTemplate template)
        {
            try
            {
                template = Parse(route, options);
                return template != null;
            }
            catch (Exception fail)
            {
                Debug.LogException(fail);
                template = null;
                return false;
            }
        }

        public static bool Parse(string route, out RouteTemplate template)
        {
            try { template = Parse(route, RouteOptions.Default); return template != null; }
            catch (Exception fail) { Debug.LogException(fail); template = null; return false; }
        }

        public static RouteTemplate Parse(string route)
        {
            return Parse(route, RouteOptions.Default);
        }

        /// <summary>
        /// Returns null for a null or empty route and throws for a malformed one.
        /// </summary>
        public static RouteTemplate Parse(string route, RouteOptions options)
        {
            RouteTokenTemplate tokens;
            TemplateSegment[]  templateSegments;

            if (Parse(route, options, out templateSegments, out tokens))
            {
                return new RouteTemplate(route, templateSegments, tokens);   
            }

            return null;
        }

        /// <summary>
        /// Returns false only for a null or empty route; every other failure throws. A true result
        /// comes with a token template and with segments, which are null when the template has only
        /// a query.
        /// </summary>
        public static bool Parse(
            string route, RouteOptions options,
            out TemplateSegment[] templateSegments,
            out RouteTokenTemplate tokens)
        {
            tokens           = default(RouteTokenTemplate);
            templateSegments = null;

            if (string.IsNullOrEmpty(route)) { return false; }

            // A template may not start with '~' or '/'. This is checked on the raw text, before
            // any separator remapping.
            if (IsInvalidRouteTemplate(route))
            {
                throw new ArgumentOutOfRangeException("route", route, "Template is invalid!");
            }

            segments.Clear();
            query.Clear();
            // SetTemplate also clears the name set, so duplicate detection applies per template.
            parser.SetTemplate(route);
            parser.SetOptions(options);

            // Each helper leaves the cursor on the last character it consumed, so this Next moves
            // to the start of the next segment or to the query. A separator seen here follows one
            // that ParseSegment already consumed. In "a//b", the second '/' lands here and throws.
            while (parser.Next())
            {
                switch (parser.now)
                {
                    case SEPERATOR: { throw new ArgumentOutOfRangeException("route", route, "Template can't have consecutive separators!"); }
                    // Everything from here to the end belongs to the query, so a '/' after the
                    // query fails inside ParseQuery.
                    case '?': 
                    {
                        if (!ParseQuery(parser, query)) { throw new ArgumentException("Route: " + route + " Error: " + parser.error, "route"); }
                        break;
                    }
                    default:
                    {
                        if (!ParseSegment(parser, segments)) { throw new ArgumentException("Route: " + route + " Error: " + parser.error, "route"); }
                        break;
                    }
                }
            }

            // This rule spans segments and runs once all of them exist: a catch-all parameter is
            // accepted only as the last part of the last segment.
            if (!IsAllValid(parser, segments)) { throw new ArgumentException(parser.error, "route"); }

            templateSegments =  (segments.size > 0) ? segments.ToArray() : null;
            // Only query parts feed the token template. Defaults on path parameters stay on their
            // TemplatePart, where TemplateSegment.WriteVirtualPath reads them.
            tokens           =  CreateTokenTemplate(query);
           
            // The buffers are drained here on success. When parsing throws, the next call still
            // starts clean, because segments and query are cleared at the top.
            segments.Clear();
            query.Clear();
            parser.SetTemplate(null);

            return true;
        }

        /// <summary>
        /// Only parameter parts count. A part with a default value records that value, and its
        /// constraints are resolved as well.
        /// </summary>
        private static RouteTokenTemplate CreateTokenTemplate(BRARIMEX.Collections.DynamicArray<TemplatePart> buffer)
        {
            RouteValuesList values      = null;
            RouteConstraints constraints = null;

            DefaultInlineConstraintResolver       constraintResolver = DefaultInlineConstraintResolver.Default;

            for (int i = 0; i < buffer.size; i++)
            {
                TemplatePart part = buffer.array[i];

                if (!part.IsParameter) { continue; }

                if (part.HasDefaultValue)
                {
                    if (values == null) { values = new RouteValuesList(); }
                    values.Set(part.nameOrText, part.defaultValue, false);
                }

                if (part.HasConstraint)
                {
                    if (constraints == null) { constraints = new RouteConstraints(); }

                    for (int j = 0, m = part.constraints.Length; j < m; j++)
                    {
                        // Each constraint string is resolved on its own and added under the
                        // parameter name, once per string.
                        IRouteConstraint constraint = constraintResolver.ResolveConstraint(part.constraints[j]);
                        constraints.Add(part.nameOrText, constraint);
                    }
                }
            }

            // Either argument is null when no query part had a default or a constraint, which
            // includes a template with no query.
            return new RouteTokenTemplate(values, constraints);
        }

        /// <summary>
        /// Consumes one segment, up to and including its separator. On '?' it steps back so the
        /// main loop sees the query start. Each literal and parameter part is collected in order,
        /// so "{name}.{ext?}" keeps all three parts.
        /// </summary>
        private static bool ParseSegment(ParseContext context, BRARIMEX.Collections.DynamicArray<TemplateSegment> buffer)
        {
            TemplateSegment segment = null;
            // The static parts buffer is reused for every segment and cleared here.
            parts.Clear();

            do
            {
                switch (context.now)
                {
                    // A '*' acts as a catch-all only where a part begins, and only as the
                    // template's very last character. The shared CATCH_ALL part has no parameter
                    // bit, so IsSegmentValid and IsAllValid skip it; this check is its only
                    // placement rule.
                    case '*': 
                    {
                        if (context.HasNext)
                        {
                            context.error = CATCH_ALL_MUST_BE_LAST;
                            return false;
                        }
                        parts.Add(TemplatePart.CATCH_ALL);
                        goto exit;
                    }
                    case '{':
                    {
                        if (!context.Next())
                        {
                            context.error = MISMATCHED_PARAMETER;
                            return false;
                        }
                        // A second '{' means an escaped brace, not a parameter. Back returns the
                        // cursor to the first brace so that ParseLiteral reads the pair as text.
                        // In every other case the cursor is on the parameter's first character
                        // when ParseParameter starts.
                        switch (context.now)
                        {
                            case '{' : { context.Back(); if (!ParseLiteral(context, out segment))   { return false; } break; }
                            default  : { if (!ParseParameter(context, out segment)) { return false; } break; }
                        }
                        break;
                    }
                    case SEPERATOR : { goto exit; }
                    case '?' : { context.Back(); goto exit; }
                    default:
                    {
                        if (!ParseLiteral(context, out segment)) { return false; }
                        break;
                    }
                }

                // Each helper wraps its single part in a TemplateSegment; only that part is kept
                // here.
                parts.Add(segment[0]);
            }
            while (context.Next());

        exit:

            segment = (parts.size == 1) ? new TemplateSegment(parts[0]) : new TemplateSegment(parts.ToArray());

            // A single part is stored without an array. Rules about neighbouring parts are checked
            // before the segment is kept, so the first bad segment is the one reported.
            if (!IsSegmentValid(context, segment)) { return false; }

            buffer.Add(segment);
            return true;
        }

        /// <summary>
        /// Entered with the cursor on the first character after the opening brace, which Mark
        /// records. It scans for the closing brace and treats "{{" and "}}" as escapes. On return
        /// the cursor sits on that closing brace, ready for ParseSegment's Next. Example: for
        /// "{id}/x" the span is "id", and the cursor stops on the '}' before '/'.
        /// </summary>
        private static bool ParseParameter(ParseContext context, out TemplateSegment segment)
        {
            segment = null;
            context.Mark();

            while (true)
            {
                switch (context.now)
                {
                    case '{':
                    {
                        if (!context.Next())
                        {
                            context.error = MISMATCHED_PARAMETER;
                            return false;
                        }

                        // A single '{' inside a parameter is rejected; only a doubled one is
                        // allowed.
                        if (context.now != '{')
                        {
                            context.error = UNESCAPED_BRACE;
                            return false;
                        }
                        break;   
                    }
                    case '}' :
                    {
                        // A '}' that is last, or that is followed by anything but '}', closes the
                        // parameter. Back undoes the lookahead, so the span ends just before that
                        // brace.
                        if (!context.Next())
                        {
                            context.Back();
                            goto exit;
                        }

                        if (context.now != '}')
                        {
                            context.Back();
                            goto exit;
                        }
                        break;
                    }
                }

                // Reaching the end before a closing brace means the parameter was never closed.
                if (!context.Next())
                {
                    context.error = MISMATCHED_PARAMETER;
                    return false;
                }
            }

        exit:

            string text      = context.Escape();
            // InlineParameterParser supplies the name, flags, default value and constraints; the
            // checks below test combinations of its results.
            var    parameter = InlineParameterParser.ParseParameter(text);

            if (parameter.IsCatchAll && parameter.IsOptional)
            {
                context.error = CATCH_ALL_CANT_BE_OPTIONAL;
                return false;
            }

            if (parameter.IsOptional && parameter.HasDefaultValue)
            {
                context.error = OPTIONAL_CANT_HAVE_DEFAULT_VALUE;
                return false;
            }

            RouteKey name = parameter.Name;

            // Adds the name to the per-template set, so a second parameter with the same name
            // anywhere in the path fails as a duplicate.
            if (!IsValidName(context, name, context.names)) { return false; }

            segment = new TemplateSegment(parameter);

            return true;
        }

        /// <summary>
        /// Reads a literal starting at the current character. It stops before a separator, a '?' or
        /// a '{' that opens a parameter. It then steps back so the cursor rests on the literal's
        /// last character, and ParseSegment's Next lands on the stopping character. Doubled braces
        /// stay in the literal and Escape collapses them; a single '}' fails.
        /// </summary>
        private static bool ParseLiteral(ParseContext context, out TemplateSegment segment)
        {
            segment = null;
            context.Mark();

            string text;

            while (true)
            {
                switch (context.now)
                {
                    case SEPERATOR:
                    case '?':
                    {
                        // The span ends just before the separator or '?', and Back leaves that
                        // character for ParseSegment to handle.
                        text = context.Escape();
                        context.Back();
                        goto exit;
                    }
                    case '{' :
                    {
                        if (!context.Next())
                        {
                            context.error = MISMATCHED_PARAMETER;
                            return false;
                        }

                        // Here the cursor is one past a parameter's '{'. The first Back makes that
                        // brace the end of the span, and the second leaves the cursor on the last
                        // literal character. Example: in "v{id}" the literal is "v", and
                        // ParseSegment's next step reaches the '{' again.
                        if (context.now != '{')
                        {
                            context.Back();
                            text = context.Escape();
                            context.Back();
                            goto exit;
                        }
                        break;
                    }
                    case '}' :
                    {
                        if (!context.Next())
                        {
                            context.error = MISMATCHED_PARAMETER;
                            return false;
                        }

                        if (context.now != '}')
                        {
                            context.error = MISMATCHED_PARAMETER;
                            return false;
                        }
                        break;
                    }
                }

                if (!context.Next())
                {
                    // At the end of input, index equals buffer.size, so the span includes the last
                    // character. The cursor stays past the end, and ParseSegment's Next returns
                    // false.
                    text = context.Escape();
                    break;
                }
            }

        exit:

            if (!IsValidLiteral(context, text)) { return false; }

            segment = new TemplateSegment(TemplatePart.Literal(text));

            return true;
        }

        /// <summary>
        /// Entered on the '?' that starts the query. At each step the current character must be
        /// that leading '?' or a '&amp;', followed by a braced parameter, as in
        /// "?{page}&amp;{size}". A '/', a backslash, a second '?' or any other character sets an
        /// error. Parts are appended to buffer in order.
        /// </summary>
        private static bool ParseQuery(ParseContext context, BRARIMEX.Collections.DynamicArray<TemplatePart> buffer)
        {
            TemplatePart parameter;
            bool leader = true;

            while (true)
            {
                switch (context.now)
                {
                    case SEPERATOR:
                    case '\\' :
                    {
                        context.error = "Invalid character in query! " + context.now;
                        return false;   
                    }
                    case '?' :
                    {
                        if (!leader) { goto default; }
                        leader = false;
                        goto case '&';
                    }
                    case '&' :
                    {
                        // A '?' or '&' with nothing after it ends the query without adding a
                        // parameter, so a bare trailing '?' gives an empty query.
                        if (!context.Next()) { return true; }
                        if (context.now != '{') { context.error = MISMATCHED_PARAMETER; return false; }
                        if (!context.Next()) { context.error = MISMATCHED_PARAMETER; return false; }
                        if (!ParseQueryParameter(context, out parameter)) { return false; }

                        buffer.Add(parameter);

                        // The cursor already sits on the character after the parameter's closing
                        // brace. The loop goes on only if something follows that character.
                        if (!context.HasNext) { return true; }
                        continue;
                    }
                    default: { context.error = "Invalid character in query! " + context.now; return false; }
                }
            }
        }

        /// <summary>
        /// Scans like ParseParameter but then steps past the closing brace, so that ParseQuery sees
        /// the following '&amp;'. No name set is passed, so query names are checked only for their
        /// characters and never for repeats, either among themselves or against path names.
        /// </summary>
        private static bool ParseQueryParameter(ParseContext context, out TemplatePart parameter)
        {
            parameter = null;
            context.Mark();

            while (true)
            {
                switch (context.now)
                {
                    case '{':
                    {
                        if (!context.Next())
                        {
                            context.error = MISMATCHED_PARAMETER;
                            return false;
                        }

                        if (context.now != '{')
                        {
                            context.error = UNESCAPED_BRACE;
                            return false;
                        }
                        break;   
                    }
                    case '}' :
                    {
                        if (!context.Next())
                        {
                            context.Back();
                            goto exit;
                        }

                        if (context.now != '}')
                        {
                            context.Back();
                            goto exit;
                        }
                        break;
                    }
                }

                if (!context.Next())
                {
                    context.error = MISMATCHED_PARAMETER;
                    return false;
                }
            }

        exit:

            string text = context.Escape();
            context.Next();

            parameter = InlineParameterParser.ParseParameter(text);

            if (parameter.IsCatchAll && parameter.IsOptional)
            {
                context.error = CATCH_ALL_CANT_BE_OPTIONAL;
                return false;
            }

            if (parameter.IsOptional && parameter.HasDefaultValue)
            {
                context.error = OPTIONAL_CANT_HAVE_DEFAULT_VALUE;
                return false;
            }

            return IsValidName(context, parameter.Name, null);
        }

        /// <summary>
        /// Checks every part of every segment; a catch-all parameter placed anywhere other than the
        /// final part of the final segment fails.
        /// </summary>
        private static bool IsAllValid(ParseContext context, BRARIMEX.Collections.DynamicArray<TemplateSegment> buffer)
        {
            for (int i = 0; i < buffer.Count;  i++)
            {
                var     segment   = buffer[i];
                int     count     = segment.size;

                for (int j = 0;  j < count;  j++)
                {
                    TemplatePart part = segment[j];

                    if (!part.IsParameter || !part.IsCatchAll) { continue; }
                    if (i == buffer.Count - 1 && j == count - 1) { continue; }

                    context.error = CATCH_ALL_MUST_BE_LAST;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Makes three passes over one segment's parts. A catch-all parameter must be alone. In a
        /// multi-part segment, an optional parameter must be last and must come directly after a
        /// literal ".". No two parameters may be adjacent. For "{name}.{ext?}" the "." part is
        /// flagged as an optional separator, while "{a}-{b?}" fails.
        /// </summary>
        private static bool IsSegmentValid(ParseContext context, TemplateSegment segment)
        {
            int size = segment.size;

            for (int i = 0; i < size; i++)
            {
                TemplatePart part = segment[i];

                if (!part.IsParameter || !part.IsCatchAll) { continue; }
                if (size <= 1) { continue; }

                context.error = CANNOT_HAVE_CATCH_ALL_IN_MULTI_SEGMENT;
                return false;
            }

            for (int i = 0; i < size; i++)
            {
                TemplatePart part = segment[i];

                if (!part.IsParameter || !part.IsOptional) { continue; }
                if (size <= 1) { continue; }

                if (i == size - 1)
                {
                    TemplatePart previous = segment[i - 1];

                    if ((string) previous.Text == ".")
                    {
                        // The flag is set on the collected part itself, which changes a part that
                        // was already added to this segment.
                        previous.IsOptionalSeperator = true;
                        continue;
                    }

                    context.error = string.Format(OPTIONAL_PARAMETER_CANB_BE_PRECEDED_BY_PERIOD, segment, part.Name, previous.Text);
                    return false;
                }

                {
                    // Reached for an optional parameter that is not last. The message names the
                    // part that follows it.
                    TemplatePart next = segment[i + 1];

                    RouteKey name = (next.IsParameter) ? next.Name : next.Text;

                    context.error = string.Format(OPTIONAL_PARAMETER_HAS_TOBE_THE_LAST, segment, segment[i].Name, name);
                    return false;
                }
            }

            // Catches pairs such as "{a}{b}", where no literal separates two parameters.
            bool prevParam = false;

            for (int i = 0;  i < size;  i++)
            {
                TemplatePart part      = segment[i];
                bool         isParam   = part.IsParameter;

                if (isParam && prevParam)
                {
                    context.error = CANNOT_HAVE_CONSECUTIVE_PARAMETERS;
                    return false;
                }

                prevParam = isParam;
            }

            return true;
        }

        /// <summary>
        /// Rejects an empty name, and any name holding a brace, '*', '/' or '?'. When names is
        /// given, it also records the name and fails on a repeat.
        /// </summary>
        private static bool IsValidName(ParseContext context, RouteKey param, HashSet<RouteKey> names)
        {
            if (param.IsEmpty)
            {
                context.error = string.Format(INVALID_PARAMETER_NAME, param.value);
                return false;
            }

            string value = param.value;
            for (int i = 0, length = value.Length; i < length; i++)
            {
                switch (value[i])
                {
                    case '{':
                    case '}':
                    case '*':
                    case SEPERATOR:
                    case '?':
                    {
                        context.error = string.Format(INVALID_PARAMETER_NAME, value);
                        return false;
                    }
                }
            }

            if ((names != null) && !names.Add(value))
            {
                context.error = string.Format(REPEATED_PARAMETER, value);
                return false;   
            }

            return true;
        }

        /// <summary>
        /// A null literal, which Escape returns for an empty span, fails, as does any text
        /// containing '?'.
        /// </summary>
        private static bool IsValidLiteral(ParseContext context, string literal)
        {
            if (literal != null && (literal.IndexOf('?') < 0)) { return true; }

            context.error = string.Format(INVALID_LITERAL, literal);
            return false;
        }

        /// <summary>
        /// Reads value[0], so it relies on the caller having already returned for an empty string.
        /// </summary>
        private static bool IsInvalidRouteTemplate(string value)
        {
            switch (value[0])
            {
                case '~':
                case SEPERATOR : { return true; }
            }
            
            return false;
        }
    }
}

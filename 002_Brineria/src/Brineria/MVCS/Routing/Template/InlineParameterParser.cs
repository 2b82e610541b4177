/*
 * Parses the text of one inline route parameter, such as "*path", "id?", "id:int=5" or
 * "x:range(1,5)", into a TemplatePart. ParseParameter strips a leading '*' (catch-all) and a
 * trailing '?' (optional), then cuts the name at the first ':' or '=' that is not the first char.
 * It hands the rest to ParseConstraints, a small state machine that splits ':'-separated
 * constraint texts and keeps parenthesised arguments intact. The index that ParseConstraints
 * returns tells ParseParameter whether an '=' default follows; that default is taken verbatim up
 * to endIndex.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing.Template
{
    public static class InlineParameterParser
    {
        /// <summary>
        /// index is where constraint parsing stopped: on the '=' when a default follows, otherwise
        /// past endIndex. constraints holds the constraint texts in the order they appear.
        /// </summary>
        private struct ConstraintParseResults
        {
            public int index;
            public string[] constraints;
        }

        private enum ParseState
        {
            Start,
            ParsingName,
            InsideParenthesis,
            End,
        }

        /// <summary>
        /// One static buffer is shared by all calls; ParseConstraints clears it on entry and again
        /// after copying it out, so no results carry over between calls.
        /// </summary>
        private static readonly DynamicArray<string> buffer =
            new DynamicArray<string>();

        public static TemplatePart ParseParameter(string parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException("routeParameter");

            // An empty string returns before any char is read, so parameter[0] below always
            // exists.
            if (parameter.Length < 1)
                return TemplatePart.EmptyParameter;

            var startIndex = 0;
            var endIndex = parameter.Length - 1;

            // check param start char as '*'
            var catchAll = false;
            // '*' counts only as the first char.
            if (parameter[0] == '*')
            {
                catchAll = true;
                ++startIndex;
            }

            // check param end char as '?'
            var optional = false;
            // For "*" alone, startIndex (1) passes endIndex (0), so the name loop is skipped and
            // the name stays empty.
            if (parameter[endIndex] == '?')
            {
                optional = true;
                --endIndex;
            }

            var indexOfEqual = startIndex;
            var name = string.Empty;
            var total = endIndex;
            // A ':' or '=' at startIndex is kept as part of the name, e.g. "=a" yields the name
            // "=a" with no default.
            for (; indexOfEqual <= total; ++indexOfEqual)
            {
                var c = parameter[indexOfEqual];

                if (c == ':' || c == '=')
                {
                    // Stepping back leaves the index on the last name char, which the Start state
                    // passes over before it meets the separator on the next step; "id:int" gives
                    // the name "id" and index 1.
                    if (startIndex != indexOfEqual)
                    {
                        // cut key like 'key:'
                        name = parameter.Substring(startIndex, indexOfEqual - startIndex);

                        // backward one char
                        indexOfEqual--;

                        break;
                    }
                }

                // Reached only when no separator was found, so the whole rest is the name, and the
                // loop leaves indexOfEqual at endIndex + 1, past the end.
                if (indexOfEqual == total)
                {
                    name = parameter.Substring(startIndex, indexOfEqual - startIndex + 1);
                }
            }

            // parse the constraints
            var results = ParseConstraints(parameter, indexOfEqual, endIndex);
            // For "id:int=5?", this returns index 6 (the '=') and the constraints ["int"].
            indexOfEqual = results.index;

            // any assignment?
            // format: name=string
            var content = default(string);
            // The default runs from just after '=' to endIndex, so any colons in it are kept:
            // "a=x:y" gives "x:y". Without '=', content stays null rather than empty.
            if (indexOfEqual <= endIndex && parameter[indexOfEqual] == '=')
            {
                content = parameter.Substring(indexOfEqual + 1, endIndex - indexOfEqual);
            }

            return TemplatePart.Parameter(
                name, catchAll, optional, content, results.constraints);
        }

        private static ConstraintParseResults ParseConstraints(
            string parameter, int index, int max)
        {
            buffer.Clear();

            var state = ParseState.Start;
            var start = index;

            do
            {
                // Reading past max gives null, and every state turns null into End, so the loop
                // always ends.
                var c = (index > max) ? null : (char?)parameter[index];
                switch (state)
                {
                    case ParseState.Start: // matches --> name: | (constraint)
                        if (c == null)
                        {
                            state = ParseState.End;
                            break;
                        }

                        switch (c.Value)
                        {
                            // start moves past the ':', so the next cut begins at the constraint
                            // name.
                            case ':': // next
                                state = ParseState.ParsingName;
                                start = index + 1;
                                break;
                            case '(': // start '(' of constraint values
                                state = ParseState.InsideParenthesis;
                                break;
                            // The --index cancels the ++ at the loop's end, so results.index lands
                            // on the '=' that ParseParameter checks.
                            case '=':
                                state = ParseState.End;
                                --index;
                                break;
                        }
                        break;

                    case ParseState.ParsingName: // matches: angle:int
                        // At end of input the name runs to max, so "id:" yields a single empty
                        // constraint.
                        if (c == null)
                        {
                            state = ParseState.End;

                            // cut the name only
                            var name = parameter.Substring(start, index - start);

                            buffer.Add(name);
                            break;
                        }

                        switch (c.Value)
                        {
                            // Each further ':' closes one constraint, e.g. "a:int:long" gives
                            // ["int","long"].
                            case ':': // next
                                var name = parameter.Substring(start, index - start);
                                buffer.Add(name);

                                start = index + 1;
                                break;
                            // start is left unchanged, so the text cut later includes the
                            // constraint name and its parentheses.
                            case '(':
                                state = ParseState.InsideParenthesis;
                                break;
                            case '=':
                                state = ParseState.End;

                                // cut the name only
                                name = parameter.Substring(start, index - start);

                                // constraint complete
                                buffer.Add(name);
                                --index;
                                break;
                        }

                        break;

                    // Commas need no handling; "x:range(1,5)" passes through here and stores
                    // "range(1,5)" when the ')' at the end is reached.
                    case ParseState.InsideParenthesis: // matches: (regex), (alpha:bool), or values --> optional(param1,param2,param3)
                        if (c == null)
                        {
                            state = ParseState.End;

                            // cut the values
                            var value = parameter.Substring(start, index - start);

                            buffer.Add(value);
                            break;
                        }

                        switch (c.Value)
                        {
                            // A ':' or '=' inside parentheses stays as text: index jumps to just
                            // before the next ')', and the loop's ++ then lands on it. Only when
                            // no ')' remains does it close the constraint, as in ParsingName.
                            case ':': // next
                            case '=':
                                {
                                    // skip to the closing parenthesis if there is one
                                    var close = parameter.IndexOf(')', index + 1);
                                    if (close == -1)
                                    {
                                        var value = parameter.Substring(start, index - start);
                                        buffer.Add(value);

                                        if (c.Value == ':')
                                        {
                                            state = ParseState.ParsingName;
                                            start = index + 1;
                                        }
                                        else
                                        {
                                            state = ParseState.End;
                                            --index;
                                        }
                                    }
                                    else
                                    {
                                        index = close - 1;
                                    }
                                }
                                break;
                            case ')': // ends
                                {
                                    // Looks one char ahead. End of input, ':' or '=' closes the
                                    // constraint including its ')'; any other char leaves the
                                    // state unchanged.
                                    var next = index + 1 > max ?
                                        (char?)null : parameter[index + 1];
                                    if (next == null)
                                    {
                                        state = ParseState.End;

                                        var value = parameter.Substring(start, index - start + 1);
                                        buffer.Add(value);
                                        break;
                                    }

                                    switch (next.Value)
                                    {
                                        // Start sees this ':' on the next step and begins the
                                        // following name there.
                                        case ':': // next match
                                            // switch to next constraint match
                                            state = ParseState.Start;

                                            var value = parameter.Substring(start, index - start + 1);
                                            buffer.Add(value);

                                            start = index + 1;
                                            break;
                                        // No --index here: index is on ')', so the ++ moves it
                                        // onto the '='.
                                        case '=':
                                            // ends
                                            state = ParseState.End;

                                            value = parameter.Substring(start, index - start + 1);
                                            buffer.Add(value);
                                            break;
                                    }
                                }
                                break;
                        }

                        break;
                }

                // move to next
                ++index;
            }
            while (state != ParseState.End);

            // index is one past the last char examined; ToArray copies the texts out before the
            // shared buffer is cleared.
            var results = new ConstraintParseResults
            {
                index = index,
                constraints = buffer.ToArray(),
            };

            buffer.Clear();

            return results;
        }
    }
}

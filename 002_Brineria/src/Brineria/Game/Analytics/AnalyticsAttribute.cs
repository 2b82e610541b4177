/*
 * Describes one analytics attribute: a route key name plus an optional expression that says where
 * its value comes from. SetExpression parses the expression text with PackFormat and stores it as
 * a constant, a reference to another route value, or a list of format entries, recording which in
 * expressionType. Constant, Ref and Format each read one of those stored forms, so callers must
 * pick the reader by expressionType first.
 */
using System;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.IO;

using Brineria.MVCS;
using Brineria.MVCS.Routing;
using FormatEntry = BRARIMEX.FormatEntry;

namespace Brineria.Game.Analytics
{
    public struct AnalyticsAttribute
    {
        public enum ExpressionType : byte
        {
            Empty = 0,
            Constant,
            Ref,
            Format
        }

        public RouteKey name;
        /// <summary>
        /// Holds a string for Constant and Ref, a FormatEntry array for Format, and null for Empty.
        /// </summary>
        public object expression;
        /// <summary>
        /// Set only for Ref; together with the string in expression it forms the RouteKey that Ref
        /// looks up.
        /// </summary>
        public int expressionKey;
        public ExpressionType expressionType;

        public Type type;

        public AnalyticsAttribute(string name, Type type = null)
        {
            this.name = name;
            // A null type falls back to string.
            this.type = type ?? typeof(string);
            expression = null;
            expressionKey = 0;
            expressionType = ExpressionType.Empty;
        }
        public AnalyticsAttribute(string name, string expression)
        {
            this.name = name;

            type = typeof(string);

            this.expression = null;
            expressionKey = 0;
            expressionType = ExpressionType.Empty;

            SetExpression(expression);
        }
        public AnalyticsAttribute(string name, string expression, Type type)
        {
            this.name = name;
            this.type = type;

            this.expression = null;
            expressionKey = 0;
            expressionType = ExpressionType.Empty;

            SetExpression(expression);
        }

        /// <summary>
        /// Clears all three expression fields first, so a null or empty value leaves the attribute
        /// Empty.
        /// </summary>
        public void SetExpression(string value)
        {
            expression = null;
            expressionKey = 0;
            expressionType = ExpressionType.Empty;
            int count = (value != null) ? value.Length : 0;

            if (count <= 0) return;

            using (DynamicArray<FormatEntry> entries = DynamicArray<FormatEntry>.Get())
            {
                BRARIMEX.PackFormat.Parse(value, entries);
                if (entries.size > 0)
                {
                    // Several parsed entries are kept as an array and rendered later by Format.
                    if (entries.size > 1)
                    {
                        expression = entries.ToArray();
                        expressionType = ExpressionType.Format;
                    }
                    else
                    {
                        FormatEntry entry = entries.array[0];
                        expression = entry.value;
                        // A single parameter entry becomes a reference; any other single entry
                        // becomes a constant holding that entry's value.
                        if (entry.type == FormatEntryType.Parameter)
                        {
                            expressionKey = entry.key;
                            expressionType = ExpressionType.Ref;
                        }
                        else
                        {
                            expressionType = ExpressionType.Constant;
                        }
                    }
                }
                else
                {
                    // When parsing yields no entries, the raw text itself is kept as the constant.
                    expression = value;
                    expressionType = ExpressionType.Constant;
                }
            }
        }
        public string Constant()
        {
            // Returns null when expression is not a string, such as the array stored for Format.
            return expression as string;
        }
        public bool Ref(IRouteValues tokens, out PackValue value)
        {
            return tokens.Get(new RouteKey(expression as string, expressionKey), out value);
        }
        public string Format(IRouteValues tokens)
        {
            using (MemoryWriter writer = MemoryWriter.Get())
            {
                // Renders the stored entries against tokens into a pooled writer, then lowercases
                // the whole result before returning it as text.
                RouteUtility.Format(expression as FormatEntry[], tokens, writer);
                writer.ToLowerCase();
                return writer.AsText();
            }
        }
    }
}

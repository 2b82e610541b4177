/*
 * Adds lookup, snapshot and text-conversion helpers to route value sets. Lookups tolerate null
 * sets and return the first hit across a set and its fallback, or across an array of sets. Text
 * conversion flattens values into a string dictionary. A RouteValuesList's arrays are read
 * directly, while any other set is first copied into a pooled list.
 */
using System;
using System.Collections.Generic;

using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing
{
    public static class RouteValuesExtensions
    {
        /// <summary>
        /// Returns a snapshot whose Restore later puts the current keys and values back into this
        /// set.
        /// </summary>
        public static RouteValuesSave SaveState(this IRouteValues values)
        {
            return new RouteValuesSave(values);
        }

        public static bool TryGet(this IRouteValues values, RouteKey key, out PackValue value)
        {
            if (values != null && values.Get(key, out value))
                return true;
            value = default(PackValue);
            return false;
        }

        public static bool Get(
            this IRouteValues values,
            RouteKey key,
            out PackValue value,
            IRouteValues fallback)
        {
            if (values != null && values.Get(key, out value))
                return true;
            if (fallback != null && fallback.Get(key, out value))
                return true;
            value = default(PackValue);
            return false;
        }

        /// <summary>
        /// Entries are tried in array order with null ones skipped, and the array itself must not
        /// be null.
        /// </summary>
        public static bool Get(this IRouteValues[] array, RouteKey key, out PackValue value)
        {
            for (int i = 0, count = array.Length; i < count; ++i)
            {
                var item = array[i];
                if (item == null)
                    continue;
                if (item.Get(key, out value))
                    return true;
            }
            value = default(PackValue);
            return false;
        }

        /// <summary>
        /// Shared scratch dictionary, cleared before and after each ToJson call so no entries carry
        /// over from one call to the next.
        /// </summary>
        private static readonly Dictionary<string, string> jsonTextBuffer = new Dictionary<string, string>(TextKey.TextCaseSensitiveEquality.Default);
        public static string ToJson(this IRouteValues values, bool pretty = false)
        {
            if (values == null)
                return string.Empty;
            jsonTextBuffer.Clear();
            values.ToTextDictionary(pretty, jsonTextBuffer);
            string result = TinyJson.ToJson(jsonTextBuffer);
            jsonTextBuffer.Clear();
            return result;
        }
        
        public static Dictionary<string, string> ToTextDictionary(this IRouteValues values, bool useTextOnlyValues = true)
        {
            if (values == null)
                return null;
            // Presized to the entry count, although fewer entries may be added when non-text
            // values are filtered out.
            Dictionary<string, string> result = new Dictionary<string, string>(values.Count);
            values.ToTextDictionary(useTextOnlyValues, result);
            return result;
        }

        public static void ToTextDictionary(this IRouteValues values, IDictionary<string, string> dictionary)
        {
            values.ToTextDictionary(true, dictionary);
        }

        public static void ToTextDictionary(this IRouteValues values, bool useTextOnlyValues, IDictionary<string, string> dictionary)
        {
            if (values == null)
                return;
            // A RouteValuesList exposes its key and value arrays, so it is read in place without
            // copying.
            RouteValuesList fast = values as RouteValuesList;
            if (fast != null)
            {
                ToTextDictionary(dictionary, fast.keys, fast.values, fast.Count, useTextOnlyValues);
                return;
            }
            
            // Any other set is copied with Overwrite into a list from RouteValuesList.Get, which
            // is disposed at the end of the using block.
            using (fast = RouteValuesList.Get())
            {
                values.CopyTo(fast, RouteValuesCopyPolicy.Overwrite);
                ToTextDictionary(dictionary, fast.keys, fast.values, fast.Count, useTextOnlyValues);
            }
        }

        private static void ToTextDictionary(
            IDictionary<string, string> dictionary,
            RouteKey[] keys,
            PackValue[] values,
            int size,
            bool useTextOnlyValues)
        {
            for (int i = 0; i < size; ++i)
            {
                var value = values[i];
                // With the text-only switch on, value types and text are kept and every other
                // value is skipped. A later entry whose key has the same string overwrites an
                // earlier one in the dictionary.
                if (useTextOnlyValues && !value.IsValueType && !value.IsText)
                    continue;
                dictionary[keys[i].value] = value.AsText();
            }
        }

        public static void ToJson(this IRouteValues values, bool useTextOnlyValues, IIndentedWriter writer)
        {
            writer.Write('{');
            if (values != null && values.Count > 0)
            {
                int index = 0;
                writer.Indent++;
                foreach (RouteKey key in values.Keys)
                {
                    var value = values[key];
                    // A comma goes before every entry except the first, and each entry starts on a
                    // new indented line.
                    if ((index++) > 0)
                        writer.Write(',');
                    writer.WriteLine();
                    writer.Write('\"');
                    writer.Write(key.value);
                    writer.Write("\": ");
                    // Numbers and booleans are written bare, and Object values are written inside
                    // quotes.
                    switch (value.GetPrimitiveType())
                    {
                        case PackValueType.Bool:
                        case PackValueType.UInt8:
                        case PackValueType.Int32:
                        case PackValueType.UInt32:
                        case PackValueType.Int64:
                        case PackValueType.UInt64:
                        case PackValueType.Single:
                        case PackValueType.Double:
                            value.WriteTo(writer);
                            break;
                        case PackValueType.Object:
                            writer.Write('"');
                            value.WriteTo(writer);
                            writer.Write('"');
                            break;
                    }
                }
                // The closing brace goes on its own line only when entries were written, so an
                // empty or null set gives {}.
                writer.Indent--;
                writer.WriteLine();
            }
            writer.Write('}');
        }
    }
}

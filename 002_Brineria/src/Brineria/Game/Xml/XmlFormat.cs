/*
 * Converts Unity vectors and quaternions to and from separator-delimited text, always parsing and
 * formatting their floats with the invariant culture. It splits delimited strings into lists,
 * caller buffers or callbacks, optionally filtering each item through a TryConvert. It also joins
 * strings or struct values into one string and reads and writes game entity attributes on
 * XElements. Joiner is a struct that collects pieces in a pooled StringBuilder and must be
 * finished with Flush to return the builder to the pool.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.Xml
{
    public static class XmlFormat
    {
        /// <summary>
        /// Joiner takes its builder from StringBuilderPool.Lazy in the constructor and gives it
        /// back in Flush, which also sets it to null, so Write needs a Joiner built with the
        /// constructor and not yet flushed. Being a struct, its copies share one builder, and
        /// flushing one copy returns the builder that the others still hold.
        /// </summary>
        public struct Joiner
        {
            private StringBuilder buffer;

            public readonly string separator;

            /// <summary>
            /// Reads 0 once flushed, or for a default Joiner, where buffer is null.
            /// </summary>
            public int Length
            {
                get
                {
                    return buffer == null ? 0 : buffer.Length;
                }
            }

            public Joiner(string separator)
            {
                this.separator = separator;
                this.buffer = StringBuilderPool.Lazy.Get();
            }

            public void Write(string text)
            {
                // The separator goes in only when something is already buffered: writing "a" then
                // "b" with "," gives "a,b", while writing "" then "b" gives "b" with no leading
                // separator.
                if (buffer.Length > 0)
                    buffer.Append(separator);

                buffer.Append(text);
            }

            public string Flush()
            {
                string result = buffer.ToString();
                StringBuilderPool.Lazy.Return(buffer);
                buffer = null;
                return result;
            }
        }

        public delegate bool TryConvert<TInput, TOutput>(TInput input, out TOutput output);

        public static Vector3? ToVector3(string value, string separator = ",")
        {
            if(string.IsNullOrEmpty(value))
                return null;
            // Empty entries are dropped, so "1,,2,3" still yields three parts; parts after the
            // third are ignored, so "1,2,3,4" reads as (1, 2, 3).
            string[] parts = value.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            // Fewer than three parts, or any part that fails to parse, gives null rather than a
            // partly filled vector.
            if(parts.Length < 3)
                return null;
            Vector3 result = new Vector3();
            // Numbers are read with the invariant culture, so the decimal mark is always a point
            // and cannot clash with the default "," separator.
            if(!float.TryParse(parts[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result.x))
                return null;
            if(!float.TryParse(parts[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result.y))
                return null;
            if(!float.TryParse(parts[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result.z))
                return null;
            return result;
        }

        public static Vector2? ToVector2(string value, string separator = ",")
        {
            if(string.IsNullOrEmpty(value))
                return null;
            string[] parts = value.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            if(parts.Length < 2)
                return null;
            // Same rules as ToVector3 but with two parts: "4,5" gives (4, 5) and "4" gives null.
            Vector2 result = new Vector2();
            if(!float.TryParse(parts[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result.x))
                return null;
            if(!float.TryParse(parts[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result.y))
                return null;

            return result;
        }

        
        /// <summary>
        /// Appends floats with the invariant culture's formatting, so the output round-trips through
        /// ToVector3 whatever the current culture.
        /// </summary>
        public static string ToString3(Vector3 value, string separator = ",")
        {
            StringBuilder builder = new StringBuilder(24);
            builder.Append(value.x.ToString(CultureInfo.InvariantCulture));
            builder.Append(separator);
            builder.Append(value.y.ToString(CultureInfo.InvariantCulture));
            builder.Append(separator);
            builder.Append(value.z.ToString(CultureInfo.InvariantCulture));
            return builder.ToString();
        }

        /// <summary>
        /// Writes x, y, z and w in that order, which is the order ToQuaternion reads them back.
        /// </summary>
        public static string QuaternionToString(Quaternion value, string separator = ",")
        {
            StringBuilder builder = new StringBuilder(24);
            builder.Append(value.x.ToString(CultureInfo.InvariantCulture));
            builder.Append(separator);
            builder.Append(value.y.ToString(CultureInfo.InvariantCulture));
            builder.Append(separator);
            builder.Append(value.z.ToString(CultureInfo.InvariantCulture));
            builder.Append(separator);
            builder.Append(value.w.ToString(CultureInfo.InvariantCulture));
            return builder.ToString();
        }

        /// <summary>
        /// The format string applies to every component, so (1.5, 2, 3) with "," and "F2" gives
        /// "1.50,2.00,3.00".
        /// </summary>
        public static string ToString3(Vector3 value, string separator, string format)
        {
            StringBuilder builder = new StringBuilder(24);
            builder.Append(value.x.ToString(format, CultureInfo.InvariantCulture));
            builder.Append(separator);
            builder.Append(value.y.ToString(format, CultureInfo.InvariantCulture));
            builder.Append(separator);
            builder.Append(value.z.ToString(format, CultureInfo.InvariantCulture));
            return builder.ToString();
        }

        public static string ToString2(Vector2 value, string separator = ",")
        {
            StringBuilder builder = new StringBuilder(16);
            builder.Append(value.x.ToString(CultureInfo.InvariantCulture));
            builder.Append(separator);
            builder.Append(value.y.ToString(CultureInfo.InvariantCulture));
            return builder.ToString();
        }

        public static string ToString(IList<string> value, string separator = ",")
        {
            // The first pass sizes the builder exactly: each non-empty item adds its own length
            // plus one separator.
            int storageSize = 0;
            int count = value.Count;

            for (int i = 0; i < count; i++)
            {
                string item = value[i];
                if (!string.IsNullOrEmpty(item))
                    storageSize += item.Length + separator.Length;
            }

            StringBuilder builder = new StringBuilder(storageSize);

            // Null and empty items are skipped, and a separator follows every written item
            // including the last, so ["a", "", "b"] gives "a,b,".
            for (int i = 0; i < count; i++)
            {
                string item = value[i];
                if (string.IsNullOrEmpty(item))
                    continue;

                builder.Append(item);
                builder.Append(separator);
            }

            return builder.ToString();
        }

        public static Quaternion? ToQuaternion(string value, string separator = ",")
        {
            if(string.IsNullOrEmpty(value))
                return null;
            string[] parts = value.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries);
            // Needs four parts in x, y, z, w order; extra parts are ignored and any parse failure
            // gives null.
            if(parts.Length < 4)
                return null;
            Quaternion result = new Quaternion();
            if(!float.TryParse(parts[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result.x))
                return null;
            if(!float.TryParse(parts[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result.y))
                return null;
            if(!float.TryParse(parts[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result.z))
                return null;
            if(!float.TryParse(parts[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result.w))
                return null;
            return result;
        }

        public static List<string> Split(string value, char separator)
        {
            if (string.IsNullOrEmpty(value))
                return new List<string>(0);

            int j, i;
            int length = value.Length;

            // Counting separators first sets the list capacity; the final segment may push the
            // list one past that capacity.
            for (j = 0, i = 0; i < length; i++)
            {
                if (value[i] == separator)
                    ++j;
            }

            List<string> result = new List<string>(j);
            for (j = 0, i = 0; i < length; i++)
            {
                if (value[i] != separator)
                    continue;

                // j is set just past the separator, so it becomes the start of the next segment.
                result.Add(value.Substring(j, i - j));
                j = i + 1;
            }

            // After the loop i equals length, and the last segment is added only when text follows
            // the final separator: "a,b" gives ["a", "b"], ",a" gives ["", "a"], "a,,b" keeps the
            // empty middle entry, and "a," gives just ["a"].
            if (i > j && j < length)
                result.Add(value.Substring(j, i - j));

            return result;
        }

        /// <summary>
        /// Splits like Split(string, char), but each segment goes through tryConvert and only
        /// successful conversions are kept, so "1,x,3" with int.TryParse gives [1, 3].
        /// </summary>
        public static List<T> Split<T>(this string value, char separator, TryConvert<string, T> tryConvert)
        {
            if (string.IsNullOrEmpty(value))
                return new List<T>(0);

            T item;
            int j, i;
            int length = value.Length;

            for (j = 0, i = 0; i < length; i++)
                if (value[i] == separator) ++j;

            List<T> result = new List<T>(j);
            for (j = 0, i = 0; i < length; i++)
                if (value[i] == separator)
                {
                    if (tryConvert(value.Substring(j, i - j), out item))
                        result.Add(item);
                    j = i + 1;
                }

            if (i > j && j < length && tryConvert(value.Substring(j, i - j), out item))
                result.Add(item);
            return result;
        }

        /// <summary>
        /// Appends to the caller's buffer without clearing it; a null buffer or value does nothing,
        /// and an empty string adds no items because the trailing check needs i &gt; j.
        /// </summary>
        public static void Split<T>(string value, char separator, TryConvert<string, T> tryConvert, IList<T> buffer)
        {
            if (buffer == null)
                return;
            if (value == null)
                return;

            T item;
            int j, i;
            int length = value.Length;

            for (j = 0, i = 0; i < length; i++)
                if (value[i] == separator)
                {
                    if (tryConvert(value.Substring(j, i - j), out item))
                        buffer.Add(item);
                    j = i + 1;
                }

            if (i > j && j < length && tryConvert(value.Substring(j, i - j), out item))
                buffer.Add(item);
        }

        /// <summary>
        /// Same splitting as Split(string, char) but appended to buffer, so ",a" adds an empty
        /// string first and "a," adds only "a".
        /// </summary>
        public static void Split(string value, char separator, IList<string> buffer)
        {
            if (buffer == null)
                return;
            if (value == null)
                return;

            int j, i;
            int length = value.Length;
            for (j = 0, i = 0; i < length; i++)
                if (value[i] == separator)
                {
                    buffer.Add(value.Substring(j, i - j));
                    j = i + 1;
                }

            if (i > j && j < length)
                buffer.Add(value.Substring(j, i - j));
        }

        /// <summary>
        /// Streams each converted segment to onNext in order instead of building a list; nothing is
        /// called when onNext is null or value is empty.
        /// </summary>
        public static void Split<T>(string value, char separator, TryConvert<string, T> tryConvert, Action<T> onNext)
        {
            if (onNext == null)
                return;

            if (string.IsNullOrEmpty(value))
                return;

            T item;
            int j, i;
            int length = value.Length;
            for (j = 0, i = 0; i < length; i++)
                if (value[i] == separator)
                {
                    if (tryConvert(value.Substring(j, i - j), out item))
                        onNext(item);
                    j = i + 1;
                }

            if (i > j && j < length && tryConvert(value.Substring(j, i - j), out item))
                onNext(item);
        }

        public static string ToCSV<T>(DynamicArray<T> values, char separator = ';')
            where T : struct
        {
            BRARIMEX.IO.TextArrayWriter writer = BRARIMEX.IO.TextArrayWriter.Create();
            // Reads the backing array only up to values.size, not to the array's length.
            for (int i = 0; i < values.size; i++)
            {
                if (i > 0)
                    writer.Write(separator);
                // Items use their parameterless ToString, so for float or double the current
                // culture decides the decimal mark, unlike the vector methods above.
                writer.Write(values.array[i].ToString());
            }
            return writer.AsText(true);
        }

        public static string ToCSV<T>(IList<T> values, char separator = ';')
            where T : struct
        {
            BRARIMEX.IO.TextArrayWriter writer = BRARIMEX.IO.TextArrayWriter.Create();
            for (int i = 0, count = values.Count; i < count; i++)
            {
                if (i > 0)
                    writer.Write(separator);
                writer.Write(values[i].ToString());
            }
            return writer.AsText(true);
        }

        public static string ToCSV<T>(ICollection<T> values, char separator = ';')
            where T : struct
        {
            // Copies the collection into a pooled DynamicArray to reuse the array overload, then
            // returns that array to the pool once the text is built.
            DynamicArray<T> items = DynamicArray<T>.Lazy.Get();
            items.AddRange(values);
            string result = ToCSV(items, separator);
            DynamicArray<T>.Lazy.Return(ref items);
            return result;
        }


        [Obsolete("Use GameEntityXML")]
        public static GameEntity ToGameEntity(XElement xml, XName xEntityType, XName xEntityId)
        {
            // When AsInt yields null for an attribute, 0 is used for that field.
            return new GameEntity(Brineria.Xml.XmlExtensions.AsInt(xml.Attribute(xEntityType)) ?? 0, Brineria.Xml.XmlExtensions.AsInt(xml.Attribute(xEntityId)) ?? 0);
        }

        [Obsolete("Use GameEntityXML")]
        public static void GameEntityToString(GameEntity gameEntity, XElement xml, XName xEntityType, XName xEntityId)
        {
            xml.Add(new XAttribute(xEntityType, gameEntity.type));
            xml.Add(new XAttribute(xEntityId, gameEntity.ID));
        }

        [Obsolete("Use GameEntityXML")]
        public static void GameEntityToString(int gameEntityType, int gameEntityId, XElement xml, XName xEntityType, XName xEntityId)
        {
            xml.Add(new XAttribute(xEntityType, gameEntityType));
            xml.Add(new XAttribute(xEntityId, gameEntityId));
        }

        public static EntityStatus ToEntityStatus(this XElement xml, string attributeName = "s")
        {
            // Reads attribute "s" by default; when it is missing, the string cast yields null,
            // which is passed to EntityStatus.Parse as is.
            return EntityStatus.Parse((string)xml.Attribute(attributeName));
        }
    }
}

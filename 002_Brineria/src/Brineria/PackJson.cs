/*
 * Converts between JSON and pack objects (IPackObject maps from PackKey to PackValue) using
 * Json.NET's streaming reader and writer. The static helpers wrap a string or stream in a
 * JsonTextReader and step onto the first token. ReadJson then fills a pooled pack, which goes to
 * PackUtils to build or populate a typed object before the pack is disposed. ToJson runs the other
 * way: it packs an ISerializeable and writes the pack. Reading recurses through ReadObject and
 * ReadArray, and writing recurses through WriteObject and WriteValue; as a JsonConverter it also
 * serves IPackObject types inside a JsonSerializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using Console = System.Console;
using Object = System.Object;

namespace Brineria
{
    /// <summary>
    /// Default creates each read pack with PackFactory.Create. Transient differs only in
    /// CreatePack, which takes packs from PackFactory.Get, and every static helper here reads and
    /// writes through Transient.
    /// </summary>
    public class PackJson : JsonConverter
    {
        /// <summary>
        /// Default instance for serializing/deserializing objects to/from JSON form.
        /// </summary>
        public static readonly PackJson Default;

        /// <summary>
        /// Instance used by the static helpers; creates pooled packs.
        /// </summary>
        public static readonly PackJson Transient;

        /// <summary>
        /// Runs once before the first use of any static member, so Default and Transient are set
        /// before any helper can reach them.
        /// </summary>
        static PackJson()
        {
            Default = new PackJson();
            Transient = new TransientPackJson();
            DefineType(typeof (List<LazyPack>));
        }

        public static string ToJson(ISerializeable serializeable)
        {
            return ToJson(serializeable, false);
        }

        public static string ToJson(ISerializeable serializeable, bool pretty)
        {
            // A null input yields an empty JSON object without creating a pack.
            if (serializeable == null) return "{}";

            // The pack comes from PackFactory.Create and is disposed on exit; the text is taken
            // with sw.ToString inside the block, before the writers are disposed.
            using (var pack = PackFactory.Create())
            using (var sw = new StringWriter())
            using (var jsw = new JsonTextWriter(sw))
            {
                // Indented puts each property and array element on its own line; otherwise
                // Json.NET's compact single-line form is kept.
                if (pretty) jsw.Formatting = Formatting.Indented;
                PackUtils.Pack(serializeable, pack);
                // The serializer argument may be null because the write methods here only pass it
                // along and never use it.
                Transient.WriteJson(jsw, pack, null);
                return sw.ToString();
            }
        }

        /// <summary>
        /// The reader is advanced to the first token because ReadJson branches on the current
        /// token. Only an object is accepted at the top level; an array or any other token throws.
        /// </summary>
        public static T ToObject<T>(string json, Func<IPackObject, T> transform)
        {
            // The pack passed as instance is filled in place and disposed when the block exits, so
            // transform must take what it needs from it and not keep the pack.
            using (var jsonReader = new JsonTextReader(new StringReader(json)))
            using (var pack = PackFactory.Get())
            {
                jsonReader.Read();
                return transform((IPackObject)Transient.ReadJson(jsonReader, null, pack, null));
            }
        }

        public static T ToObject<T>(string json)
        {
            // Same read path as the overload above; PackUtils.Unpack<T> builds the result while
            // the pack is still alive.
            using (var pack = PackFactory.Get())
            using (var stringReader = new StringReader(json))
            using (var jsonReader = new JsonTextReader(stringReader))
            {
                jsonReader.Read();
                return PackUtils.Unpack<T>((IPackObject)Transient.ReadJson(jsonReader, null, pack, null));
            }
        }

        public static object ToObject(string json, Type systemType)
        {
            using (var pack = PackFactory.Get())
            using (var stringReader = new StringReader(json))
            using (var jsonReader = new JsonTextReader(stringReader))
            {
                jsonReader.Read();
                return PackUtils.Unpack((IPackObject)Transient.ReadJson(jsonReader, null, pack, null), systemType);
            }
        }

        public static object ToObject(Stream stream, Type systemType)
        {
            // StreamReader starts at the stream's current position, detects a byte-order mark and
            // otherwise assumes UTF-8; disposing it also closes the caller's stream.
            using (var pack = PackFactory.Get())
            using (var streamReader = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(streamReader))
            {
                jsonReader.Read();
                return PackUtils.Unpack((IPackObject)Transient.ReadJson(jsonReader, null, pack, null), systemType);
            }
        }

        /// <summary>
        /// Reads the JSON into a pooled pack and copies its values onto an existing instance
        /// instead of creating a new one.
        /// </summary>
        public static void Populate(string json, object instance)
        {
            using (var pack = PackFactory.Get())
            using (var stringReader = new StringReader(json))
            using (var jsonReader = new JsonTextReader(stringReader))
            {
                jsonReader.Read();
                PackUtils.Unpack((IPackObject)Transient.ReadJson(jsonReader, null, pack, null), instance);
            }
        }

        public static void Populate(Stream stream, object instance)
        {
            // As with the stream overload of ToObject, the caller's stream is closed when the
            // readers are disposed.
            using (var pack = PackFactory.Get())
            using (var streamReader = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(streamReader))
            {
                jsonReader.Read();
                PackUtils.Unpack((IPackObject)Transient.ReadJson(jsonReader, null, pack, null), instance);
            }
        }

        public override bool CanConvert(Type objectType)
        {
            // True for IPackObject itself and for any type that implements it.
            return typeof (IPackObject).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The as cast turns a value that is not an IPackObject into null, and WriteObject then
            // throws when it reads Keys.
            WriteObject(writer, value as IPackObject, serializer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object instance, JsonSerializer serializer)
        {
            // The reader must already sit on the value's first token; each static helper calls
            // Read once before coming here.
            var tokenType = reader.TokenType;
            switch (tokenType)
            {
                case JsonToken.StartObject:
                    // With no instance, a given objectType picks the pack type through
                    // PackFactory.Create(objectType), and a null objectType falls back to the
                    // overridable CreatePack. A supplied instance is filled in place and must be
                    // an IPackObject, or the cast throws.
                    if (instance == null)
                        return ReadObject(reader,
                            objectType != null ? PackFactory.Create(objectType) : CreatePack(), serializer);
                    else return ReadObject(reader, (IPackObject) instance, serializer);
                case JsonToken.StartArray:
                    // An array at this level yields the copy built by ReadArray, not a pack.
                    return ReadArray(reader, serializer);
                default:
                    throw new ArgumentOutOfRangeException("tokenType", tokenType, null);
            }
        }

        public virtual IPackObject CreatePack()
        {
            // Each call returns a new pack from the factory; TransientPackJson overrides this to
            // take one from the pool.
            return PackFactory.Create();
        }

        protected object ReadObject(JsonReader reader, IPackObject pack, JsonSerializer serializer)
        {
            // Each PropertyName token sets the key, and the next value token is stored under it.
            // Nested objects and arrays are read by recursive calls that consume through their own
            // end token, so this loop resumes on the following property. Example: {"a":1,"b":[2]}
            // stores a as long 1, then b as an array holding 2, and returns at EndObject.
            var key = new PackKey();
            while (reader.Read())
                switch (reader.TokenType)
                {
                    case JsonToken.StartObject:
                        pack[key] = new PackValue(ReadObject(reader, CreatePack(), serializer));
                        break;
                    case JsonToken.StartArray:
                        pack[key] = new PackValue(ReadArray(reader, serializer));
                        break;
                    case JsonToken.StartConstructor:
                        throw new NotImplementedException();
                    case JsonToken.Raw:
                        throw new NotImplementedException();
                    case JsonToken.PropertyName:
                        key = new PackKey(reader.Value as string);
                        break;
                    case JsonToken.Comment:
                        // nothing.
                        break;
                    case JsonToken.Integer:
                        // Json.NET reports integers that fit in 64 bits as Int64, so the unboxing
                        // cast to long matches.
                        pack[key] = new PackValue((long) reader.Value);
                        break;
                    case JsonToken.Float:
                        // Json.NET reads floating numbers as double; they are narrowed to float,
                        // which keeps about seven significant digits, so 3.14159265 is stored as
                        // about 3.1415927.
                        pack[key] = new PackValue((float) (double) reader.Value);
                        break;
                    case JsonToken.String:
                        pack[key] = new PackValue((string) reader.Value);
                        break;
                    case JsonToken.Boolean:
                        pack[key] = new PackValue((bool) reader.Value);
                        break;
                    // Undefined and null are both stored as a null string value, so {"a":null}
                    // leaves key a holding a null string.
                    case JsonToken.Undefined:
                        pack[key] = new PackValue((string) null);
                        break;
                    case JsonToken.Null:
                        pack[key] = new PackValue((string) null);
                        break;
                    case JsonToken.EndObject:
                        // Returning on the matching EndObject is how a recursive caller learns
                        // that the nested object is finished.
                        return pack;
                    case JsonToken.EndConstructor:
                        throw new NotImplementedException();
                    case JsonToken.Date:
                        // Under JsonTextReader's default date handling, an ISO-formatted date
                        // string arrives as this token rather than as String.
                        pack[key] = new PackValue((DateTime) reader.Value);
                        break;
                    case JsonToken.Bytes:
                        pack[key] = new PackValue(reader.ReadAsBytes());
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("tokenType", reader.TokenType, null);
                }

            // Reached only when the reader runs out before EndObject, as with truncated JSON.
            throw new InvalidProgramException("PackJson.ReaObject");
        }

        protected object ReadArray(JsonReader reader, JsonSerializer serializer)
        {
            // A pooled buffer. Values are appended in document order, so [1,"x",true] yields long
            // 1, string x and bool true at indexes 0 to 2.
            var array = DynamicArray<PackValue>.Get();

            while (reader.Read())
                switch (reader.TokenType)
                {
                    case JsonToken.StartConstructor:
                        throw new NotImplementedException();
                    case JsonToken.StartObject:
                        array.Add(new PackValue(ReadObject(reader, CreatePack(), serializer)));
                        break;
                    case JsonToken.StartArray:
                        array.Add(new PackValue(ReadArray(reader, serializer)));
                        break;
                    case JsonToken.Raw:
                        throw new NotImplementedException();
                    case JsonToken.Comment:
                        // nothing.
                        break;
                    case JsonToken.Integer:
                        array.Add(new PackValue((long) reader.Value));
                        break;
                    case JsonToken.Float:
                        array.Add(new PackValue((float) (double) reader.Value));
                        break;
                    case JsonToken.String:
                        array.Add(new PackValue((string) reader.Value));
                        break;
                    case JsonToken.Boolean:
                        array.Add(new PackValue((bool) reader.Value));
                        break;
                    case JsonToken.Undefined:
                        array.Add(new PackValue((string) null));
                        break;
                    case JsonToken.Null:
                        array.Add(new PackValue((string) null));
                        break;
                    case JsonToken.EndArray:
                        // The contents are copied out before the buffer goes back to the pool, so
                        // the caller keeps only the copy.
                        var slice = array.ToArray();
                        array.Dispose();
                        return slice;
                    case JsonToken.EndConstructor:
                        throw new NotImplementedException();
                    case JsonToken.Date:
                        array.Add(new PackValue((DateTime) reader.Value));
                        break;
                    case JsonToken.Bytes:
                        array.Add(new PackValue(reader.ReadAsBytes()));
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("tokenType", reader.TokenType, null);
                }
            throw new InvalidProgramException("PackJson.Array");
        }

        protected void WriteValue(JsonWriter writer, PackValue value, JsonSerializer serializer)
        {
            // Primitive kinds are written directly; anything held by reference falls to the
            // default branch.
            var valueType = value.GetPrimitiveType();
            switch (valueType)
            {
                case PackValueType.Empty:
                    writer.WriteNull();
                    break;

                case PackValueType.Bool:
                    writer.WriteValue(value.AsBool());
                    break;
                case PackValueType.UInt8:
                    writer.WriteValue(value.AsByte());
                    break;
                case PackValueType.Char:
                    writer.WriteValue(value.AsChar());
                    break;
                case PackValueType.Int32:
                    writer.WriteValue(value.AsInt32());
                    break;
                case PackValueType.UInt32:
                    writer.WriteValue(value.AsInt32());
                    break;
                case PackValueType.Int64:
                    writer.WriteValue(value.AsInt64());
                    break;
                case PackValueType.UInt64:
                    writer.WriteValue(value.AsUInt64());
                    break;
                case PackValueType.Single:
                    writer.WriteValue(value.AsFloat());
                    break;
                case PackValueType.DateTime:
                    writer.WriteValue(value.AsDateTime());
                    break;

                default:
                    // Reference values are tried in this order: string, Box, a list of PackValue,
                    // then anything that converts to a pack object.
                    if (value.reference is string)
                    {
                        writer.WriteValue(value.reference as string);
                    }
                    else if (value.reference is Box)
                    {
                        // The box is opened first. For an enum, ToString gives the member name, or
                        // a comma-separated list of names for combined flags.
                        var enter = (value.reference as Box).GetValue();
                        if (enter is Enum)
                        {
                            // we must write as string, not number
                            writer.WriteValue(enter.ToString());
                            break;
                        }
                        var boxObject = value.AsPackObject();
                        if (boxObject != null)
                        {
                            WriteObject(writer, boxObject, serializer);
                        }
                        else
                        {
                            // A value that cannot be written is logged and written as null.
                            Console.Error.WriteLine("Unknown type of value: " + value);
                            writer.WriteNull();
                        }
                    }
                    else if (value.reference is IList<PackValue>)
                    {
                        // Each element goes back through WriteValue, so lists and objects inside
                        // the list nest in the JSON too.
                        var array = value.reference as IList<PackValue>;
                        writer.WriteStartArray();
                        for (int i = 0, n = array.Count; i < n; ++i)
                            WriteValue(writer, array[i], serializer);
                        writer.WriteEndArray();
                    }
                    else
                    {
                        // Any other reference is written as an object when it converts to a pack;
                        // otherwise it is logged and written as null.
                        var asPack = value.AsPackObject();
                        if (asPack != null)
                        {
                            WriteObject(writer, asPack, serializer);
                        }
                        else
                        {
                            System.Console.Error.WriteLine("Unknown type of value: " + value);
                            writer.WriteNull();
                        }
                    }

                    break;
            }
        }

        protected void WriteArray(JsonWriter writer, IList<PackValue> array, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            for (int i = 0, n = array.Count; i < n; ++i)
                WriteValue(writer, array[i], serializer);
            writer.WriteEndArray();
        }

        protected void WriteObject(JsonWriter writer, IPackObject value, JsonSerializer serializer)
        {
            // Properties are written in the order value.Keys yields them, each named by key.name
            // and followed by its value.
            writer.WriteStartObject();
            foreach (var key in value.Keys)
            {
                writer.WritePropertyName(key.name);
                WriteValue(writer, value[key], serializer);
            }
            writer.WriteEndObject();
        }

        /// <summary>
        /// Overrides only CreatePack, so the static helpers read nested objects into pooled packs.
        /// </summary>
        private sealed class TransientPackJson : PackJson
        {
            public override IPackObject CreatePack()
            {
                return PackFactory.Get();
            }
        }

        #region Optimization

        private static void DefineType(object value)
        {
        }

        #endregion Optimization
    }
}

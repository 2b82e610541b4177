/*
 * Turns objects into PackValues and pack objects, and rebuilds objects from them. Serialization
 * dispatches on the value's shape. Native values become primitive PackValues, dictionaries and
 * packs become packs, and lists become PackValue arrays. Anything else must implement
 * ISerializeable and write itself into a fresh pack. Deserialization first tries a direct
 * PackValue conversion. Otherwise it needs a pack and a type implementing IDeserializable, which
 * is created if needed, filled by its own Deserialize and then notified through IDeserializeAware.
 * Packs left with no entries go back to a static pool, shared by all instances, that GetEmptyPack
 * draws from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;

namespace BRARIMEX.Serialization
{
    public class SerializationContext : ISerializationContext
    {
        /// <summary>
        /// Every push in this class happens only after a pack was found to have no entries, so
        /// packs taken from here start empty.
        /// </summary>
        protected static readonly Stack<IPackObject> EmptyPacks = new Stack<IPackObject>();
        public SerializationContext() { }
        
        public T Create<T>()
        {
            // Value types start from default and need no factory call.
            return typeof(T).IsValueType ? default(T) : Factory.Create<T>();
        }

        public object Create(Type type)
        {
            return Factory.Create(type);
        }

        public IPackObject Pack(object instance)
        {
            if (instance == null) return null;
            var tmp = GetEmptyPack();
            Serialize(instance, tmp);
            // Callers get null, not an empty pack, when the instance wrote nothing, and the unused
            // pack returns to the pool.
            if (tmp.Count > 0) return tmp;
            EmptyPacks.Push(tmp);
            return null;
        }
        public void Pack(object instance, IPackWriteOnly info)
        {
            if (instance == null) return;
            // Unlike Serialize(object), which turns lists into arrays and native values into
            // primitives, this overload only writes objects that implement ISerializeable into
            // info.
            if (instance is IList) throw new NotSupportedException("Can't create pack from list!");
            if (PackValue.IsNative(instance)) throw new NotSupportedException("Can't create pack from native value!");
            Serialize(instance, info);
        }

        public object Unpack(IPackReadOnly info, object instance)
        {
            if (instance == null) throw new ArgumentNullException("instance");
            return Unpack(info, instance, instance.GetType());
        }
        public object Unpack(IPackReadOnly info, object instance, Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            // The check is made on the requested type, so when instance is null it is created from
            // type by the factory before being filled.
            if (!typeof(IDeserializable).IsAssignableFrom(type)) throw new SerializationException("Type have to implement " + (typeof(IDeserializable)) + " interface!");
            if (instance == null) instance = Create(type);
            instance = Deserialize(info, instance as IDeserializable);

            return instance;
        }
        public T Unpack<T>(IPackReadOnly info, [Optional]T instance)
        {
            var type = typeof(T);
            if (!typeof(IDeserializable).IsAssignableFrom(type)) throw new SerializationException("Type have to implement " + (typeof(IDeserializable)) + " interface!");
            var isRef = !type.IsValueType;
            if (isRef && (object)instance == null) instance = Create<T>();
            // For a struct T, the cast to IDeserializable boxes a copy; Deserialize fills that box
            // and the cast back to T unboxes the filled copy, so the result must be taken from the
            // return value.
            instance = (T)Deserialize(info, instance as IDeserializable);

            return instance;
        }
        public void UnpackList(PackValue arrayLike, IList results, Type elementType)
        {
            if (elementType == null) throw new ArgumentNullException("elementType");
            if (results == null) throw new ArgumentNullException("results");

            foreach (var e in arrayLike) results.Add(Deserialize(e, elementType));
        }
        public void UnpackList<T>(PackValue arrayLike, IList<T> results)
        {
            if (results == null) throw new ArgumentNullException("results");

            foreach (var e in arrayLike) results.Add(Deserialize<T>(e));
        }
        public void UnpackDictionary<TKey, TValue>(PackValue info, IDictionary<TKey, TValue> results)
        {
            // An empty value leaves results untouched; any other value must be a pack, whose keys
            // become dictionary keys.
            if (info.IsEmpty) return;

            var pack = info.AsPackObject();
            if (pack == null) throw new SerializationException("Can deserialize dictionary only from packs!");
            UnpackDictionary((IPackReadOnly)pack, results);
        }
        public void UnpackDictionary<TKey, TValue>(IPackReadOnly info, IDictionary<TKey, TValue> results)
        {
            // The null check on results comes after the empty test, so a null or empty pack with a
            // null results argument returns without error.
            if (info == null || info.Count < 1) return;

            if (results == null) throw new ArgumentNullException("results");
            foreach (var key in info.Keys)
            {
                TKey keyObject;
                // Each key's name string is converted to TKey through PackValue.As, so a pack key
                // "5" can fill an int-keyed dictionary with 5; a name that cannot be converted
                // throws.
                if (!new PackValue(key.name).As(out keyObject)) throw new SerializationException("Unable to convert key " + (string)key + " to " + typeof(TKey));

                var value = Deserialize<TValue>(info[key]);
                results.Add(keyObject, value);
            }
        }
        public Array UnpackArray(PackValue arrayLike, Type elementType)
        {
            if (elementType == null) throw new ArgumentNullException("elementType");
            Array array;
            using (var tmp = DynamicArray<object>.Get())
            {
                UnpackList(arrayLike, tmp, elementType);
                // Zero elements give null rather than an empty array.
                if (tmp.size < 1) return null;

                array = Array.CreateInstance(elementType, tmp.size);
                // Only tmp.size items are copied out of the pooled buffer. Array.Copy casts or
                // unboxes each object into the typed array and throws if an element does not fit
                // elementType.
                Array.Copy(tmp.array, 0, array, 0, tmp.size);
            }
            return array;
        }
        public T[] UnpackArray<T>(PackValue arrayLike)
        {
            T[] array;
            using (var tmp = DynamicArray<T>.Get())
            {
                UnpackList(arrayLike, tmp);
                if (tmp.size < 1) return null;

                array = tmp.ToArray();
            }
            return array;
        }
        
        public PackValue Serialize<T>(T value)
        {
            var type = typeof(T);
            if (!type.IsValueType) return Serialize((object)value);
            // Native value types are stored directly. Other structs must implement ISerializeable,
            // and a struct that writes no entries yields the default PackValue.
            if (PackValue.IsNativeType(typeof(T))) return PackValue.Generic(value);

            var serable = value as ISerializeable;
            if (serable == null) throw new SerializationException("Object have to implement " + (typeof(ISerializeable)) + " interface!");

            var tmp = GetEmptyPack();
            serable.Serialize(tmp, this);

            if (tmp.Count > 0) return PackValue.Object(tmp);
            EmptyPacks.Push(tmp);
            return default(PackValue);
        }
        public PackValue SerializeList<T>(IList<T> items)
        {
            int length = items == null ? 0 : items.Count;
            // Null and empty lists both give the default PackValue. Otherwise the PackValue array
            // converts implicitly to a single value, so three items become one collection value
            // holding three serialized elements.
            if (length < 1) return default(PackValue);

            var result = new PackValue[length];
            for (int i = 0; i < length; i++) result[i] = Serialize(items[i]);
            return result;
        }

        public PackValue Serialize(object value)
        {
            if (value == null) return default(PackValue);
            if (PackValue.IsNative(value)) return PackValue.Generic(value);
            // Packs are tested before dictionaries and lists. IList<PackValue> comes before IList
            // because a list or array of PackValue is also a non-generic IList, and that branch
            // re-serializes only object-typed elements instead of treating each PackValue as an
            // arbitrary object.
            if (value is IPackObject) return SerializePack(value as IPackObject);
            if (value is IDictionary) return SerilizeDictionary(value as IDictionary);
            if (value is IList<PackValue>) return SerializeList(value as IList<PackValue>);
            if (value is IList) return SerializeList(value as IList);
            var tmp = GetEmptyPack();
            Serialize(value, tmp);
            if (tmp.Count > 0) return PackValue.Object(tmp);
            EmptyPacks.Push(tmp);
            return default(PackValue);
        }
        protected PackValue SerializeList(IList items)
        {
            int length = items == null ? 0 : items.Count;
            if (length < 1) return default(PackValue);

            var result = new PackValue[length];
            for (int i = 0; i < length; i++) result[i] = Serialize(items[i]);
            return result;
        }
        protected PackValue SerializeList(IList<PackValue> items)
        {
            int length = items == null ? 0 : items.Count;
            if (length < 1) return default(PackValue);

            var result = new PackValue[length];
            for (int i = 0; i < length; i++) result[i] = SerializePackValue(items[i]);
            return result;
        }
        protected void SerializeList(IList items, ICollection<PackValue> results)
        {
            int length = items == null ? 0 : items.Count;
            for (int i = 0; i < length; i++) results.Add(Serialize(items[i]));
        }
        protected PackValue SerilizeDictionary(IDictionary dictionary)
        {
            if (dictionary == null) return default(PackValue);

            var tmp = GetEmptyPack();
            var enumerator = dictionary.GetEnumerator();
            using (enumerator as IDisposable)
            {
                int count = 0;
                while (enumerator.MoveNext())
                {
                    // Keys are stored by their ToString text. Unlike the other paths, an empty
                    // dictionary still returns a pack value instead of the default.
                    var key = new PackKey(enumerator.Key.ToString());
                    var value = Serialize(enumerator.Value);
                    tmp[key] = value;
                    count++;
                }
                return new PackValue(tmp);
            }
        }
        protected PackValue SerializePack(IPackReadOnly items)
        {
            int length = items == null ? 0 : items.Count;
            // A null or empty pack gives PackValue.Empty; otherwise the entries are copied into a
            // new pack, each value passed through SerializePackValue.
            if (length < 1) return PackValue.Empty;

            var tmp = GetEmptyPack();

            foreach (var key in items.Keys) tmp[key] = SerializePackValue(items[key]);
            return PackValue.Object(tmp);
        }
        protected PackValue SerializePackValue(PackValue value)
        {
            var type = value.GetPrimitiveType();
            switch (type)
            {
                case PackValueType.Object:
                // Object-typed values are re-serialized from their reference unless they hold
                // text; primitive types pass through unchanged.
                if (value.IsText) return value;

                return Serialize(value.reference);
                default: return value;
            }
        }

        protected void Serialize(object value, IPackWriteOnly info)
        {
            if (value == null) return;
            var serable = value as ISerializeable;
            if (serable == null) throw new SerializationException("Object have to implement " + (typeof(ISerializeable)) + " interface!");
            serable.Serialize(info, this);
        }

        public object Deserialize(PackValue value, Type type)
        {
            if (value.IsEmpty) return null;
            object result;
            // A direct conversion is tried first. Only values that fail it must be packs, which
            // are then unpacked into a new instance of type.
            if (value.As(type, out result)) return result;
            
            var tmp = value.AsPackObject();
            if (tmp == null) throw new SerializationException("Unable to deserialize type " + type + " from value: " + value);

            return Unpack(tmp, null, type);
        }
        public T Deserialize<T>(PackValue value, [Optional]T instance)
        {
            // Unlike the Type overload, this one does not throw for an empty value or for one that
            // is neither convertible nor a pack; it returns instance, which is default(T) when
            // omitted.
            if (value.IsEmpty) return instance;
            T result;
            if (value.As(out result)) return result;
            var tmp = value.AsPackObject();
            if (tmp == null) return instance;

            return Unpack(tmp, instance);
        }
        public void Deserialize(IPackReadOnly info, object instance)
        {
            if (info == null) throw new ArgumentNullException("info");
            if (instance == null) throw new ArgumentNullException("instance");
            var deserable = instance as IDeserializable;
            if (deserable == null) throw new SerializationException("Object have to implement " + (typeof(ISerializeable)) + " interface!");
            Deserialize(info, deserable);
        }

        public int ToInt32(bool value)
        {
            // true maps to 1 and false to 0.
            return value ? 0x1 : 0x0;
        }
        protected IPackObject GetEmptyPack()
        {
            return EmptyPacks.Count > 0 ? EmptyPacks.Pop() : PackFactory.Create();
        }
        protected IDeserializable Deserialize(IPackReadOnly info, IDeserializable instance)
        {
            // The object fills itself first, and the OnDeserialized hook runs with the same pack
            // only after that Deserialize call has returned.
            instance.Deserialize(info, this);

            var deserable = instance as IDeserializeAware;
            if (deserable != null) deserable.OnDeserialized(info, this);
            return instance;
        }
        [Conditional("DEBUG")]
        private static void AdviceToUseSerializeList<T>()
        {
            var type = typeof(T);
            if (type.IsValueType) return;
            
            var elementType = type.GetElementType();
            if (elementType != null && elementType.IsValueType) return;
            if (type.IsGenericType && (typeof(ICollection<T>).IsAssignableFrom(type) || typeof(ICollection<>).IsAssignableFrom(type.GetGenericTypeDefinition()))) return;
        }
    }
}

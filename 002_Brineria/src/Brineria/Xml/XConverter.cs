using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Xml
{
    /// <summary>
    /// Base for two-way converters between objects and XML elements. Its XName picks which child
    /// elements the reading helpers match; when it is null they all return their empty result.
    /// </summary>
    public abstract class XConverter : TinyDisposableObject
    {
        protected XName name;

        public XName XName { get { return name; } set { name = value; } }

        public abstract object GetObject(XElement xml);

        public abstract XElement GetXml(object value);

        protected XConverter(XName name)
        {
            this.name = name;
        }

    }

    public abstract class XConverter<T> : XConverter
    {
        /// <summary>
        /// Sealed so untyped callers always go through the typed ToObject.
        /// </summary>
        public sealed override object GetObject(XElement xml) { return this.ToObject(xml); }

        /// <summary>
        /// The cast throws when value is not a T, or when value is null and T is a value type.
        /// </summary>
        public sealed override XElement GetXml(object value) { return this.ToXml((T)value); }

        protected XConverter(XName name) : base(name) { }

        public abstract T ToObject(XElement xml);

        public virtual XElement ToXml(T value) { throw new System.NotSupportedException(); }
        
    }

    public static class XConverterExtensions
    {
        #region "ToFirstObject"

        /// <summary>
        /// Reads only the first child with the converter's name. It returns default(T) both when
        /// nothing matches and on null input, so callers cannot tell those cases apart.
        /// </summary>
        public static T ToFirstObject<T>(this XConverter<T> converter, XContainer container)
        {
            if (converter == null || container == null) { return default(T); }
            else if (converter.XName == null) { return default(T); }
            else
            {
                XElement e = container.Element(converter.XName);
                return (e != null ? converter.ToObject(e) : default(T));
            }
        }

        #endregion

        #region "To Save Stuff directly into Ling To XML objects"


        /// <summary>
        /// Returns false without adding anything when an argument is null or the converter yields
        /// no element.
        /// </summary>
        public static bool SerializeTo<T>(this XConverter<T> converter, XContainer container, T instance) where T : class
        {
            if (converter == null || container == null || instance == null) { return false; }

            XElement e = converter.ToXml(instance);
            if (e == null) { return false; }

            container.Add(e);

            return true;
        }
        /// <summary>
        /// Returns how many elements were added. Null items and items the converter turns into null
        /// are skipped and the loop goes on. For example, 5 items with one null and one null
        /// conversion return 3.
        /// </summary>
        public static int SerializeTo<T>(this XConverter<T> converter, System.Xml.Linq.XContainer container, IEnumerable<T> objects) where T : class
        {
            int saved = 0;
            if (converter == null || container == null || objects == null) { return saved; } // Oh Well!

            using (IEnumerator<T> oe = objects.GetEnumerator())
            {
                while (oe.MoveNext())
                {
                    T o = oe.Current;
                    if (o == null) { continue; }

                    XElement x = converter.ToXml(o);
                    
                    if (x == null) { continue; }

                    container.Add(x);
                    saved++;
                }
            }

            return saved;
        }

        /// <summary>
        /// Same rule as the IEnumerable overload. The length is read once, before the loop.
        /// </summary>
        public static int SerializeTo<T>(this XConverter<T> converter, System.Xml.Linq.XContainer container, T[] objects) where T : class
        {
            int saved = 0;
            if (converter == null || container == null || objects == null) { return saved; } // Oh Well!

            for (int i = 0, length = objects.Length; i < length; i++)
            {
                T o = objects[i];
                if (o == null) { continue; }

                XElement x = converter.ToXml(o);
                if (x == null) { continue; }

                container.Add(x);
                saved++;
            }

            return saved;
        }

        /// <summary>
        /// Count is read once, so items appended during the loop are not written.
        /// </summary>
        public static int SerializeTo<T>(this XConverter<T> converter, System.Xml.Linq.XContainer container, System.Collections.Generic.IList<T> objects) where T : class
        {
            int saved = 0;
            if (converter == null || container == null || objects == null) { return saved; } // Oh Well!

            for (int i = 0, length = objects.Count; i < length; i++)
            {
                T o = objects[i];
                if (o == null) { continue; }

                XElement x = converter.ToXml(o);
                if (x == null) { continue; }

                container.Add(x);
                saved++;
            }

            return saved;
        }

        /// <summary>
        /// The List overload wins over IList for List arguments. The counting rule is the same.
        /// </summary>
        public static int SerializeTo<T>(this XConverter<T> converter, XContainer container, List<T> objects) where T : class
        {
            int saved = 0;
            if (converter == null || container == null || objects == null) { return saved; } // Oh Well!

            for (int i = 0, length = objects.Count; i < length; i++)
            {
                T o = objects[i];
                if (o == null) { continue; }

                XElement x = converter.ToXml(o);
                if (x == null) { continue; }

                container.Add(x);
                saved++;
            }

            return saved;
        }


        // For values types like Structs!

        public static int SerializeStructTo<T>(this XConverter<T> converter, XContainer container, IEnumerable<T> objects) where T : struct
        {
            // No null check on items, since a struct cannot be null. Only a null element from the
            // converter skips an item.
            int saved = 0;
            if (converter == null || container == null || objects == null) { return saved; } // Oh Well!

            using (IEnumerator<T> oe = objects.GetEnumerator())
            {
                while (oe.MoveNext())
                {
                    T o = oe.Current;
                    XElement x = converter.ToXml(o);
                    if (x == null) { continue; }

                    container.Add(x);
                    saved++;
                }
            }

            return saved;
        }

        #endregion 

        #region "Standard Converters --> Objects"

        /// <summary>
        /// <br>Get a lazy enum of all Xml Elements in the container found with the converter's node xml name.</br>
        /// <br>Note : If the container is null or the container doesn't have any children then an empty enumator will be returned.</br>
        /// <br>Note : This returns a proper Enumation so use a foreach loop!</br>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="converter"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public static XmlToObjects<T> ToObjects<T>(this XConverter<T> converter, XContainer container)
        {
            // default(XmlToObjects<T>) has _canMoveNext false, so foreach over it yields nothing.
            return (converter != null && container != null && converter.XName != null 
                   ? new XmlToObjects<T>(converter, container.Elements(converter.XName)) 
                   : default(XmlToObjects<T>));
        }

        /// <summary>
        /// <br>Get a lazy enum of all Xml Elements in the enumerator given.</br>
        /// <br>Note : If the container is null or the container doesn't have any children then an empty enumator will be returned.</br>
        /// <br>Note : This returns a proper Enumation so use a foreach loop!</br>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="converter"></param>
        /// <param name="elements"></param>
        /// <returns></returns>
        public static XmlToObjects<T> ToObjects<T>(this XConverter<T> converter, IEnumerable<XElement> elements)
        {
            return (converter != null && elements != null && converter.XName != null
                   ? new XmlToObjects<T>(converter, elements)
                   : default(XmlToObjects<T>));
        }

        /// <summary>
        /// <br> Reads all XML Elements in a container into Objects and puts them into the given Collection Buffer</br>
        /// <br> Good for collections of objects!</br>
        /// <br> DO NOT RUN THIS WHILE TRYING TO READ CONTENTS OF BUFFER!!!!</br>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="converter"></param>
        /// <param name="elements"></param>
        /// <param name="buffer"></param>
        /// <returns>Returns the number of items it added into the buffer in sequention order </returns>
        public static int ToObjects<T>(this XConverter<T> converter, IEnumerable<XElement> elements, IList<T> buffer) where T : class
        {
            // Appends after whatever the buffer already holds. The return value counts only the
            // items added here.
            int add = 0;
            if (converter == null || elements == null || buffer == null) { return add; }

            using (IEnumerator<XElement> e = elements.GetEnumerator())
            {
                while (e.MoveNext())
                {
                    XElement xml = e.Current;
                    if (xml == null) { continue; }
                    T o = converter.ToObject(xml);
                    if(o == null) { continue; }
                    buffer.Add(o);
                    add++;
                }
            }

            return add;
        }

        /// <summary>
        /// <br> Reads all XML Elements in a container into Objects and puts them into the given Collection Buffer</br>
        /// <br> Good for collections of objects!</br>
        /// <br> DO NOT RUN THIS WHILE TRYING TO READ CONTENTS OF BUFFER!!!!</br>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="converter"></param>
        /// <param name="container"></param>
        /// <param name="buffer"></param>
        /// <returns>Returns the number of items it added into the buffer in sequention order </returns>
        public static int ToObjects<T>(this XConverter<T> converter, XContainer container, IList<T> buffer)
        {
            // No class constraint here, so for value types the null check never skips an item.
            int add = 0;
            if (converter == null || container == null) { return add; }
            if (converter.XName == null) { return add; }

            using (IEnumerator<XElement> e = container.Elements(converter.XName).GetEnumerator())
            {
                while (e.MoveNext())
                {
                    XElement xml = e.Current;
                    if (xml == null) { continue; }
                    T o = converter.ToObject(xml);
                    if (o == null) { continue; }
                    buffer.Add(o);
                    add++;
                }
            }

            return add;
        }
        

        /// <summary>
        /// <br>Loads and converts all the XML data from the container into a list</br>
        /// <br>Note: this will create a new list so be sure to cache it off in a variable</br>
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="converter"></param>
        /// <param name="container"></param>
        /// <returns></returns>
        public static List<T> ToObjectList<T>(this XConverter<T> converter, XContainer container)
        {
            // Returns null for bad arguments, but an empty list when the container simply has no
            // matching children.
            if (converter == null || container == null) { return null; }
            else if (converter.XName == null) { return null; }
            else
            {
                List<T> list = new List<T>();
                using (IEnumerator<XElement> e = container.Elements(converter.XName).GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        XElement xml = e.Current;
                        if (xml == null) { continue; }
                        T t = converter.ToObject(xml);
                        if (t != null) { list.Add(t); }
                    }
                }

                return list;
            }
        }

            /// <summary>
            /// <br>Loads and converts all the XML data from the container into a DynamicArray</br>
            /// <br>Note: this will create a new list so be sure to cache it off in a variable. It stays null when nothing was read.</br>
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <param name="converter"></param>
            /// <param name="container"></param>
            /// <returns></returns>
        public static DynamicArray<T> ToDynamicArray<T>(this XConverter<T> converter, XContainer container)
        {
            // Created only on the first kept item, so the result is null when nothing was read.
            DynamicArray<T> list = null;

            // For value types every converted item is kept, since a struct result cannot mean
            // skip.
            bool isStruct = typeof(T).IsValueType;

            if (converter == null || container == null) { return null; }
            else if (converter.XName == null) { return null; }
            else
            {
                using (IEnumerator<XElement> e = container.Elements(converter.XName).GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        XElement xml = e.Current;
                        if (xml == null) { continue; }
                        T t = converter.ToObject(xml);
                        if (!isStruct && t == null) { continue; }

                        (list ?? (list = new DynamicArray<T>())).Add(t);

                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Returns the shared empty array when nothing was read or the arguments are null, never
        /// null itself.
        /// </summary>
        public static T[] ToArray<T>(this XConverter<T> converter, XContainer container)
        {
            // Borrowed from the DynamicArray pool on first use and returned before leaving.
            DynamicArray<T> list = null;

            bool isStruct = typeof(T).IsValueType;

            T[] array = Arrays<T>.Empty;

            if (converter == null || container == null) { return array; }
            else if (converter.XName == null) { return array; }
            else
            {
                using (IEnumerator<XElement> e = container.Elements(converter.XName).GetEnumerator())
                {
                    while (e.MoveNext())
                    {
                        XElement xml = e.Current;
                        if (xml == null) { continue; }
                        T t = converter.ToObject(xml);
                        if (!isStruct && t == null) { continue; }

                        (list ?? (list = DynamicArray<T>.Lazy.Get())).Add(t);

                    }
                }

                if (list == null) { return array; }
                else
                {
                    // The array is taken before the list goes back to the pool, so the result does
                    // not depend on the pooled list afterwards.
                    array = list.ToArray();
                    DynamicArray<T>.Lazy.Return(ref list);
                    return array;
                }
            }
        }

        #endregion

        #region "Standard Objects --> Converters --> To Xml"


        public static ObjectsToXml<T> ArrayToObjects<T>(this XConverter<T> converter, params T[] objects) where T : class
        {
            return new ObjectsToXml<T>(converter, objects);
        }

        #region "Iterators"

        /// <summary>
        /// Lazy reader: each element is converted only when MoveNext reaches it. GetEnumerator
        /// returns a copy of this struct, and every copy shares the same element enumerator.
        /// </summary>
        public struct XmlToObjects<T> : System.Collections.IEnumerator, System.Collections.IEnumerable
        {
            public XmlToObjects(XConverter<T> converter, IEnumerable<XElement> elements)
            {
                _current = default(T);
                _converter = converter;
                _elements = (elements == null ? null : elements.GetEnumerator());

                // Once false, MoveNext returns false for good.
                _canMoveNext = (_converter != null && _elements != null);
            }

            private T _current;
            private bool _canMoveNext;

            private readonly XConverter<T> _converter;
            private readonly IEnumerator<XElement> _elements;

            /// <summary>
            /// The element enumerator cannot be restarted, so the sequence can be read only once.
            /// </summary>
            void System.Collections.IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return this; }

            object System.Collections.IEnumerator.Current { get { return _current; } }
            public T Current { get { return _current; } }

            public XmlToObjects<T> GetEnumerator() { return this; }

            public bool MoveNext()
            {
                if (!_canMoveNext) { return false; }

                // Cleared first so Current is default after the end, or when the element is null.
                _current = default(T); // If someone else moves out of the range then make sure it's reset

                // Stays false after the source ends, so later calls return false at once.
                _canMoveNext = _elements.MoveNext();
                if (!_canMoveNext) { return false; }

                XElement xml = _elements.Current;
                // A null element still counts as a step. MoveNext returns true with Current left
                // at default.
                if (xml != null) { _current = _converter.ToObject(xml); }

                return true;
            }
        }

        /// <summary>
        /// Lazy writer: each object is converted only when MoveNext reaches it. Copies share the
        /// same object enumerator.
        /// </summary>
        public struct ObjectsToXml<T> : IEnumerator, IEnumerable where T : class
        {
            public ObjectsToXml(XConverter<T> converter, IEnumerable<T> objects)
            {
                _current = null;
                _converter = converter;
                _objects = (objects == null ? null : objects.GetEnumerator());

                _canMoveNext = (_converter != null && _objects != null);
            }

            private XElement _current;
            private bool _canMoveNext;

            private readonly XConverter<T> _converter;
            private readonly IEnumerator<T> _objects;

            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            IEnumerator IEnumerable.GetEnumerator() { return this; }

            object IEnumerator.Current { get { return _current; } }
            public XElement Current { get { return _current; } }

            public ObjectsToXml<T> GetEnumerator() { return this; }

            public bool MoveNext()
            {
                if (!_canMoveNext) { return false; }

                // Cleared so Current is null after the end and for null items or null conversions.
                _current = null; // If someone else moves out of the range then make sure it's reset

                _canMoveNext = _objects.MoveNext();
                if (!_canMoveNext) { return false; }

                T o = _objects.Current;
                // A null item still counts as a step. MoveNext returns true with Current null, so
                // callers must check Current.
                if (o != null) { _current = _converter.ToXml(o); }

                return true;
            }

        }

        #endregion

        #endregion

    }


}

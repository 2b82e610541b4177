using System.Xml;
using System.Xml.Linq;
using BRARIMEX.Serialization;

namespace Brineria.Xml
{
    /// <summary>
    /// <see cref="XConverter{T}"/> for classes that are serializable using the pack library.
    /// </summary>
    public class XPackConverter<T> : XConverter<T>
        where T: ISerializeable, IDeserializable
    {
        public XPackConverter(XName name) : base(name) {}

        /// <summary>
        /// Cached once per closed type so ToXml can skip the null check for structs, where
        /// comparing to null is always false.
        /// </summary>
        private static readonly bool isValueType = typeof(T).IsValueType;
        
        public override T ToObject(XElement xml)
        {
            if (xml == null)
                return default(T);

            // The pack is pooled; the using block returns it even if reading or unpacking throws.
            using (var pack = PackDictionary.Get())
            {
                using (XmlReader reader = xml.CreateReader())
                {
                    // Skips the XML declaration and whitespace so ReadXml starts on the element
                    // itself.
                    reader.MoveToContent();
                    XmlUtils.PackConverter.ReadXml(reader, pack, XmlUtils.XmlSerializer);

                    return pack.Unpack<T>();
                }
            }
        }

        public override XElement ToXml(T value)
        {
            if (!isValueType && value == null)
                return null;

            using (var pack = PackDictionary.Get())
            {
                // The value writes its fields into the pack before any element is created, so the
                // size check below can reject it first.
                value.Serialize(pack, PackUtils.Context);
                
                // A value that writes no entry yields no element at all; callers must handle a null
                // result for non-null input.
                if (pack.Count < 1)
                    return null;
                
                var xml = new XElement(name);
                using (XmlWriter writer = xml.CreateWriter())
                {
                    XmlUtils.PackConverter.WriteXml(writer, pack, XmlUtils.XmlSerializer);
                }
                
                return xml;
            }
        }
    }
}

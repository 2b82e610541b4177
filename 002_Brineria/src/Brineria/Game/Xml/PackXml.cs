/*
 * Nests pack objects as an XML element, named "Pack" by default, by running the shared pack
 * serializer from XmlUtils through an XmlReader or XmlWriter over that element.
 */
using System;
using System.Linq;
using BRARIMEX.Serialization;
using Brineria.Xml;

using XElement = System.Xml.Linq.XElement;
using XName = System.Xml.Linq.XName;
using XNamespace = System.Xml.Linq.XNamespace;
using XmlWriter = System.Xml.XmlWriter;
using XmlReader = System.Xml.XmlReader;

namespace Brineria.Game.Xml
{
    public class PackXml : XConverter<IPackObject>
    {
        public PackXml() : base ("Pack")
        {
        }

		public PackXml(XName name) : base(name)
		{
		}

		public override IPackObject ToObject(XElement xml)
        {
            if (xml == null) return null;

            using (XmlReader reader = xml.CreateReader()) {
                // Moves the reader onto the element itself before handing it to ReadXml, since a
                // fresh reader starts before any node.
                reader.MoveToContent();
                return XmlUtils.PackConverter.ReadXml(reader, null, XmlUtils.XmlSerializer);
            }
        }

        public override XElement ToXml(IPackObject value)
        {
            if (value == null || value.Count < 0) return null;

            var node = new XElement(name);
            // The return sits inside the using block, so the writer is disposed, and its output
            // flushed into node, before the caller receives the element.
            using (XmlWriter writer = node.CreateWriter()) {
                XmlUtils.PackConverter.WriteXml(writer, value, XmlUtils.XmlSerializer);
                return node;
            }
        }
    }
}

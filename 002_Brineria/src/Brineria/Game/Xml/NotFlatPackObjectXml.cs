/*
 * Reads a set of key/value pairs from an XML element into a pack object created by PackFactory.
 * Only direct children named data are read. Each one supplies a key attribute and a value
 * attribute, and PackValue.Parse turns the value text into a typed value.
 */
using System.Xml.Linq;
using Brineria.Xml;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;

namespace Brineria.Game.Xml
{
    public class NotFlatPackObjectXml : XConverter<IPackObject>
    {
        public XName marker = "data";
        public XName keyXname = "key";
        public XName valueXname = "value";

        public NotFlatPackObjectXml(XName name) : base(name)
        {
        }

        public override IPackObject ToObject(XElement xml)
        {
            var pack = PackFactory.Create();
            foreach (var elt in xml.Elements())
            {
                if(elt.Name != marker)
                    continue;

                var keyAttr = elt.Attribute(keyXname);
                var valueAttr = elt.Attribute(valueXname);
                // A data element missing either attribute is skipped rather than stored with an
                // empty part.
                if (keyAttr == null || valueAttr == null)
                    continue;

                var key = new PackKey(keyAttr.Value);
                var value = PackValue.Parse(valueAttr.Value);
                pack[key] = value;
            }
            return pack;
        }

        public override XElement ToXml(IPackObject value)
        {
            if (value == null)
                return null;

            return new XElement(XName);
        }
    }
}

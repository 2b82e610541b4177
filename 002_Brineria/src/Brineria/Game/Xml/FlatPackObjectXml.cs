/*
 * Copies every attribute of an element into a pack object, one key per attribute. It also writes a
 * pack object back as attributes of an element named by the constructor argument.
 */
using System.Xml.Linq;
using Brineria.Xml;
using BRARIMEX.Serialization;
using BRARIMEX.Runtime.Serialization;
using UnityEngine;

namespace Brineria.Game.Xml
{
	public class FlatPackObjectXml : XConverter<IPackObject>
	{
		public FlatPackObjectXml(XName name) : base(name)
		{
		}

		public override IPackObject ToObject(XElement xml)
		{
			var obj = PackFactory.Create();
            foreach (var attribute in xml.Attributes())
            {
                // Only the local name is kept, so an attribute's namespace is dropped from the
                // key.
                var key = new PackKey(attribute.Name.LocalName);
                var value = PackValue.Parse(attribute.Value);
                obj[key] = value;
            }

            return obj;
		}

		public override XElement ToXml(IPackObject value)
		{
            if (value == null)
                return null;

            XElement xml = new XElement(XName);
            foreach (var key in value.Keys)
            {
                // Empty keys, empty values and values whose object form is null are all left out
                // of the element.
                if(string.IsNullOrEmpty(key))
                    continue;
                PackValue valueValue =  value[key];
                if (valueValue.IsEmpty)
                    continue;
                var valueAsObject = valueValue.AsObject();
                if (valueAsObject == null)
                    continue;
                xml.Add(new XAttribute(key.name, valueAsObject));

            }
            return xml;
		}
	}
}

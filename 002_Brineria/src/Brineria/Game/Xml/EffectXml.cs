/*
 * Maps an effect's ID, name and path to and from attributes of one XML element, named Effect
 * unless another name is given; Default returns a single shared converter that is created on first
 * use.
 */
using System;
using System.Xml.Linq;

using Brineria.Xml;


namespace Brineria.Game.Xml
{
    /// <summary>
    /// Converts EffectEntity.
    /// </summary>
    public class EffectXml : XConverter<EffectEntity>
    {

        protected static EffectXml defaultConverter;
        public EffectXml() : this ("Effect") {}
        public XName xID       = "id";
        public XName xName     = "name";
        public XName xPath     = "path";

        public EffectXml(XName name) : base (name) {}

        public static EffectXml Default
        {
            get {
                return defaultConverter ?? (defaultConverter = new EffectXml());    
            }
        }

        public override EffectEntity ToObject (XElement xml)
        {   
            // A missing id attribute becomes 0 through the nullable cast and ??, while a missing
            // name or path stays null.
            return new EffectEntity {
                ID       = (int?)xml.Attribute(xID) ?? default(int),
                Name     = (string)xml.Attribute(xName),
                Path     = (string)xml.Attribute(xPath),
            };
        }

        public override XElement ToXml (EffectEntity value)
        {
            // Name and Path must be non-null, because XAttribute does not accept a null value.
            XElement retro = new XElement(XName);
            retro.Add(new XAttribute(xID,       value.ID));
            retro.Add(new XAttribute(xName,     value.Name));
            retro.Add(new XAttribute(xPath,     value.Path));
            return retro;
        }
    }
}

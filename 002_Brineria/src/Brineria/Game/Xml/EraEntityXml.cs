/*
 * Maps an MC_Era element's id, name and pop attributes to an EraEntity and writes the same three
 * attributes back.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class EraEntityXml : XConverter<EraEntity>
    {
        public const string xID = "id";
        public const string xName = "name";
        public XName xPopulation = "pop";
    
        protected static EraEntityXml defaultConverter;
    
        public EraEntityXml() : this("MC_Era")
        {
        }
    
        public EraEntityXml(string name) : base(name)
        {
        }
    
        public static EraEntityXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new EraEntityXml()); }
        }
    
        public override EraEntity ToObject(XElement xml)
        {
            var obj = new EraEntity();
            // A missing id reads as -1 and a missing pop as 0. Name stays null when absent.
            obj.ID = (int?) xml.Attribute(xID) ?? -1;
            obj.Name = (string)xml.Attribute(xName);
            obj.population = (int?)xml.Attribute(xPopulation) ?? 0;
            return obj;
        }
    
        public override XElement ToXml(EraEntity value)
        {
			// xID and xName are string constants turned into XNames here. Unlike ToObject, every
			// attribute is written, with no default left out.
			return new XElement(XName, 
				new XAttribute(xID,value.ID),
				new XAttribute(xName,value.Name),
				new XAttribute(xPopulation,value.population));
        }
    }
}

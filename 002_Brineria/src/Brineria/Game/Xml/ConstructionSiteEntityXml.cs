/*
 * Converts a ConstructionSiteEntity to and from one XML element that holds its path, type, index
 * and UsedIn values as attributes. Default creates one shared instance on first access and returns
 * it after that.
 */
using CityBuilder.Buildings.Wrappers;
using Brineria.Xml;
using System.Linq;
using System.Xml.Linq;

namespace Brineria.Game.Xml
{
    public class ConstructionSiteEntityXml : XConverter<ConstructionSiteEntity>
    {
        protected static ConstructionSiteEntityXml mono;
        public ConstructionSiteEntityXml()
            : this("ConstructionSiteEntity")
        {
        }
        public XName Type = "type";
        public XName Index = "index";
        public XName Path = "path";
        public XName UsedIn = "UsedIn";
        /// <summary>
        /// Used both to join usedIn on write and to split it on read, so a changed delimiter still
        /// writes and reads the same way on one instance. For example, usedIn [3, 7] is written as
        /// "3,7" and split back at the comma.
        /// </summary>
        public char NameDelimiter = ',';
        public ConstructionSiteEntityXml(XName name)
            : base(name)
        {
        }
        public static ConstructionSiteEntityXml Default { get { return mono ?? (mono = new ConstructionSiteEntityXml()); } }
        public override ConstructionSiteEntity ToObject(XElement xml)
        {

            var entity = new ConstructionSiteEntity();
            // A missing type or index attribute falls back to 0. Path has no fallback and stays
            // null when the attribute is absent.
            entity.constructionType = (ConstructionElementType)((int?)xml.Attribute(Type) ?? 0);
            entity.index = (int?)xml.Attribute(Index) ?? 0;
            entity.path = (string)xml.Attribute(Path);
            entity.usedIn = XmlFormat.Split<int>((string)xml.Attribute(UsedIn) ?? string.Empty, NameDelimiter, int.TryParse);
            return entity;
        }
        public override XElement ToXml(ConstructionSiteEntity value)
        {
            var args = new object[]
            {
                    new XAttribute(Path,value.path),
                    new XAttribute(Type,(int)value.constructionType),
                    new XAttribute(Index,value.index),
                    new XAttribute(UsedIn,string.Join(NameDelimiter.ToString(), value.usedIn.Select(x => x.ToString()).ToArray())),
            };
            return new XElement(XName, args);
        }
    }
}

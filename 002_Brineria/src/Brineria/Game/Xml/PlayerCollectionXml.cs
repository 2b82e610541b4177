/*
 * Converts one collection entry to a "PlayerCollection" element holding an entity id and a count,
 * both of which default to 0 when absent.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class PlayerCollectionXml : XConverter<PlayerCollection>
    {
        protected static PlayerCollectionXml defaultConverter;

        public PlayerCollectionXml() : this("PlayerCollection") { }

        public XName xID = "id";
        public XName xCount = "count";

        public PlayerCollectionXml(string name) : base(name) { }

        public static PlayerCollectionXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new PlayerCollectionXml()); }
        }

        /// <summary>
        /// Only EntityID is restored here. Entity itself is not set, so after loading the object
        /// carries just the id.
        /// </summary>
        public override PlayerCollection ToObject(XElement xml)
        {
            return new PlayerCollection
            {
                count = xml.Attribute(xCount).AsInt() ?? 0,
                EntityID = xml.Attribute(xID).AsInt() ?? 0,
            };
        }

        public override XElement ToXml(PlayerCollection value)
        {
            var xml = new XElement(XName);
            // Uses the attached entity's ID when there is one and falls back to the stored
            // EntityID otherwise. An entry loaded from XML and saved again therefore keeps its id.
            xml.Add(new XAttribute(xID, value.Entity != null ? value.Entity.ID : value.EntityID));
            xml.Add(new XAttribute(xCount, value.count));
            return xml;
        }
    }
}

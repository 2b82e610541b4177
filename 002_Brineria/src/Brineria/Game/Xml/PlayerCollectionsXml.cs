/*
 * Wraps player collection entries in a "Collections" element and hands each child to the
 * single-entry converter.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class PlayerCollectionsXml : XConverter<PlayerCollections>
    {
        protected static PlayerCollectionsXml defaultConverter;

        public PlayerCollectionsXml() : this("Collections") { }
        public PlayerCollectionsXml(string name) : base(name) { }

        public static PlayerCollectionsXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new PlayerCollectionsXml()); }
        }

        public override PlayerCollections ToObject(XElement xml)
        {
            // A missing entry list loads as an empty array, so collections is never null after
            // loading.
            return new PlayerCollections(null)
            {
                collections = PlayerCollectionXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<PlayerCollection>()
            };
        }

        public override XElement ToXml(PlayerCollections value)
        {
            var xml = new XElement(XName);
            // Unlike the sibling list converters, a null value still produces an empty
            // "Collections" element rather than null.
            if (value != null)
            {
                PlayerCollectionXml.Default.SerializeTo(xml, value.collections);
            }
            return xml;
        }
    }
}

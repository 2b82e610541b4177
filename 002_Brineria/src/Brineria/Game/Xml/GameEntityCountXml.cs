/*
 * Reads and writes a GameEntityCount as one element with type, ID and count attributes. The entity
 * comes from GameEntityXml.Parse, and WriteToXml can also add these attributes to an element made
 * elsewhere.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class GameEntityCountXml : XConverter<GameEntityCount>
    {
        protected static GameEntityCountXml defaultConverter;
        public int defaultType;

		public XName xID = "ID";
		public XName xType = "type";
		public XName xCount = "count";


        public GameEntityCountXml() : this("Entity")
        {
        }

        public GameEntityCountXml(string name) : base(name)
        {
        }

        public static GameEntityCountXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new GameEntityCountXml()); }
        }

        public override GameEntityCount ToObject(XElement xml)
        {
            // A missing type falls back to defaultType, which is 0 unless set. A missing ID reads
            // as 0.
            int cmsType = xml.Attribute(xType).AsInt() ?? defaultType;
            int id = xml.Attribute(xID).AsInt() ?? 0;

            // count defaults to 1 when absent, matching WriteToXml, which leaves count out when it
            // is 1.
            GameEntityCount ret = new GameEntityCount()
            {
				entity = GameEntityXml.Parse(cmsType, id),
				count = xml.Attribute(xCount).AsInt() ?? 1
            };

			return ret;
		}

        public override XElement ToXml(GameEntityCount value)
        {
            XElement ret = new XElement(XName);
			WriteToXml(ret, value);
            return ret;
        }

        public void WriteToXml(XElement xml, GameEntityCount value)
		{
			xml.Add(new XAttribute(xType, value.entity.type));
			xml.Add(new XAttribute(xID, value.entity.ID));
			if(value.count != 1)
				xml.Add(new XAttribute(xCount, value.count));
		}
    }
}

using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game
{
    /// <summary>
    /// XML-Serlializer for PlayerOfferStatistics class
    /// </summary>
    public class PlayerOfferStatisticsXml : XConverter<PlayerOfferStatistics>
    {
        protected static PlayerOfferStatisticsXml defaultConverter;
        public XName xID = "id";
        public XName xCount = "count";

        /// <summary>
        /// The element name must match what was written before, or saved statistics are not found
        /// on load.
        /// </summary>
        public PlayerOfferStatisticsXml() : this("PlayerOfferStatistic")
        {
        }

        public PlayerOfferStatisticsXml(string name) : base(name)
        {
        }

        public static PlayerOfferStatisticsXml Default => defaultConverter ?? (defaultConverter = new PlayerOfferStatisticsXml());

        /// <summary>
        /// Converter from Xml to PlayerOfferStatistics
        /// </summary>
        /// <param name="xml">XML-Element for conversion</param>
        /// <returns>Converted PlayerOfferStatistics from XML</returns>
        public override PlayerOfferStatistics ToObject(XElement xml)
        {
            var o = new PlayerOfferStatistics();
            // Missing attributes load as zero.
            o.offerID = xml.Attribute(xID).AsInt() ?? 0;
            o.completeCount = xml.Attribute(xCount).AsInt() ?? 0;
            return o;
        }

        /// <summary>
        /// Serlializer from PlayerOfferStatistics to Xml
        /// </summary>
        /// <param name="value">PlayerOfferStatistics value for serialization</param>
        /// <returns>Serialized PlayerOfferStatistics instance presented in XML</returns>
        public override XElement ToXml(PlayerOfferStatistics value)
        {
            // Only ID and count are stored; the entry is rebuilt entirely from these two values.
            var e = new XElement(XName);
            e.Add(new XAttribute(xID, value.offerID));
            e.Add(new XAttribute(xCount, value.completeCount));
            return e;
        }
    }
}

/*
 * Converts PlayerDiscountStatistics to and from a single XML element with id, start and count
 * attributes. Default is a shared instance that writes the element name "DictountStatistics". The
 * start date is stored as whole seconds.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game
{
    /// <summary>
    ///     XML-Serlializer for PlayerDiscountStatistics
    /// </summary>
    public class PlayerDiscountStatisticsXml : XConverter<PlayerDiscountStatistics>
    {
        /// <summary>
        /// Backing field for Default; stays null until Default is first read.
        /// </summary>
        protected static PlayerDiscountStatisticsXml defaultConverter;
        public XName xID = "id";
        public XName xCount = "count";
        public XName xStartDate = "start";

        public PlayerDiscountStatisticsXml() : this("DictountStatistics")
        {
        }

        public PlayerDiscountStatisticsXml(string name) : base(name)
        {
        }

        /// <summary>
        /// Created on the first read and returned from then on.
        /// </summary>
        public static PlayerDiscountStatisticsXml Default => defaultConverter ?? (defaultConverter = new PlayerDiscountStatisticsXml());

        /// <summary>
        ///     Converter from Xml to PlayerDiscountStatistics
        /// </summary>
        /// <param name="xml">XML-Element for conversion</param>
        /// <returns>Converted PlayerDiscountStatistics from XML</returns>
        public override PlayerDiscountStatistics ToObject(XElement xml)
        {
            var o = new PlayerDiscountStatistics();
            // If AsInt yields null, the field falls back to 0.
            o.discountID = xml.Attribute(xID).AsInt() ?? 0;
            // The start attribute holds seconds; for example, start="90" gives a span of 1 minute
            // 30 seconds.
            o.startDate = System.TimeSpan.FromSeconds(xml.Attribute(xStartDate).AsInt() ?? 0);
            o.completeCount = xml.Attribute(xCount).AsInt() ?? 0;
            return o;
        }

        /// <summary>
        ///     Serlializer from PlayerDiscountStatistics to Xml
        /// </summary>
        public override XElement ToXml(PlayerDiscountStatistics value)
        {
            var e = new XElement(XName);
            e.Add(new XAttribute(xID, value.discountID));
            // The int cast drops fractional seconds, so 90.7 seconds is written as 90, and a round
            // trip loses sub-second precision.
            e.Add(new XAttribute(xStartDate, (int)(value.startDate.TotalSeconds)));
            e.Add(new XAttribute(xCount, value.completeCount));
            return e;
        }
    }
}

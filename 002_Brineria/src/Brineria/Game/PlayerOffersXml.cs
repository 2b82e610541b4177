/*
 * Serializes PlayerOffers as one element. Its statistics entries are written directly under the
 * root. The non-active and active offers go inside optional Offers and ActiveOffers wrapper
 * elements, written by PlayerOfferXml. Reading builds a PlayerOffers with a null player and puts
 * an empty array wherever ToDynamicArray returns null. The statistics and offer converters are
 * taken from their shared Default instances when this converter is constructed.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game
{
    /// <summary>
    /// XML-Serlializer for PlayerOffers class
    /// </summary>
    public class PlayerOffersXml : XConverter<PlayerOffers>
    {
        protected static PlayerOffersXml defaultConverter;
        /// <summary>
        /// Statistics converter; the field shares its type's name, so the constructor's
        /// PlayerOfferStatisticsXml.Default refers to the type's static member.
        /// </summary>
        public PlayerOfferStatisticsXml PlayerOfferStatisticsXml;
        public XName xID = "id";
        public XName xOffers = "Offers";
        public XName xActiveOffers = "ActiveOffers";
        public PlayerOfferXml playerOfferXml;

        public PlayerOffersXml() : this("Offers")
        {
        }

        public PlayerOffersXml(string name) : base(name)
        {
            PlayerOfferStatisticsXml = PlayerOfferStatisticsXml.Default;
            playerOfferXml = PlayerOfferXml.Default;
        }

        /// <summary>
        /// Created on the first read and reused from then on.
        /// </summary>
        public static PlayerOffersXml Default => defaultConverter ?? (defaultConverter = new PlayerOffersXml());

        /// <summary>
        /// Converter from Xml to PlayerOffers
        /// </summary>
        /// <param name="xml">XML-Element for conversion</param>
        /// <returns>Converted PlayerOffers from XML</returns>
        public override PlayerOffers ToObject(XElement xml)
        {
            // Statistics are read from direct children of xml itself, while offers are read from
            // the named wrappers. Each ?? fallback keeps all three arrays non-null, so later loops
            // over size work.
            var offers = new PlayerOffers(null)
            {
                Statistics = PlayerOfferStatisticsXml.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<PlayerOfferStatistics>(),
                Offers = playerOfferXml.ToDynamicArray((xml.Element(xOffers))) ?? new BRARIMEX.Collections.DynamicArray<PlayerOffer>(),
                ActiveOffers = playerOfferXml.ToDynamicArray((xml.Element(xActiveOffers))) ?? new BRARIMEX.Collections.DynamicArray<PlayerOffer>()
            };
            return offers;
        }

        /// <summary>
        /// Serlializer from PlayerOffers to Xml
        /// </summary>
        /// <param name="value">PlayerGameOffers value for serialization</param>
        /// <returns>Serialized PlayerOffers instance presented in XML</returns>
        public override XElement ToXml(PlayerOffers value)
        {
            // A null input gives null rather than an empty element.
            if (value == null)
            {
                return null;
            }

            var retVal = new XElement(XName);
            // Child order is statistics first, then Offers, then ActiveOffers; ToObject finds the
            // offers by wrapper name, not by position.
            PlayerOfferStatisticsXml.SerializeTo(retVal, value.Statistics);
            SerializeOffers(value.Offers, xOffers, retVal);
            SerializeOffers(value.ActiveOffers, xActiveOffers, retVal);

            return retVal;
        }

        private void SerializeOffers(BRARIMEX.Collections.DynamicArray<PlayerOffer> playerOffers, XName xName, XElement retVal)
        {
            // playerOffers must not be null. An empty array writes no wrapper, so Offers or
            // ActiveOffers appear in the output only when they have entries.
            if (playerOffers.size > 0)
            {
                var elem = new XElement(xName);
                playerOfferXml.SerializeTo(elem, playerOffers);
                retVal.Add(elem);
            }
        }
    }
}

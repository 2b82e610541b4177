using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game
{
    /// <summary>
    /// XML-Serlializer for PlayerOffer class
    /// </summary>
    public class PlayerOfferXml : XConverter<PlayerOffer>
    {
        protected static PlayerOfferXml defaultConverter;
        public XName xID = "id";
        public XName XCooldown = "cooldown";
        public XName xEntityID = "entity";

        public PlayerOfferXml() : this("PlayerOffer")
        {
        }

        public PlayerOfferXml(string name) : base(name)
        {
        }

        public static PlayerOfferXml Default => defaultConverter ?? (defaultConverter = new PlayerOfferXml());

        /// <summary>
        /// Converter from Xml to PlayerOffer
        /// </summary>
        /// <param name="xml">XML-Element for conversion</param>
        /// <returns>Converted PlayerOffers from XML</returns>
        public override PlayerOffer ToObject(XElement xml)
        {
            // Loaded with no player, so CooldownTimer stays unusable until a player is attached.
            var o = new PlayerOffer(null);
            o.SetCooldownTimerID(xml.Attribute(XCooldown).AsInt() ?? 0);
            o.EntityID = xml.Attribute(xEntityID).AsInt() ?? 0;
            return o;
        }

        /// <summary>
        /// Serlializer from PlayerOffer to Xml
        /// </summary>
        /// <param name="value">PlayerGameOffers value for serialization</param>
        /// <returns>Serialized PlayerOffers instance presented in XML</returns>
        public override XElement ToXml(PlayerOffer value)
        {
            var element = new XElement(XName);
            // The cooldown is written only when the contract can be resolved through the player,
            // so an unresolved contract ID is dropped on save.
            if (value.CooldownTimer != null)
            {
                element.Add(new XAttribute(XCooldown, value.CooldownTimer.ID));
            }

            // Falls back to the stored ID when the entity cannot be looked up, so the link
            // survives a save.
            element.Add(new XAttribute(xEntityID, value.Entity?.ID ?? value.EntityID));
            return element;
        }
    }
}

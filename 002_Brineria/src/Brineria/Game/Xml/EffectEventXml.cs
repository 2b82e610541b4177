/*
 * Maps an effect event to and from one XML element, named EffectEvent unless another name is
 * given, carrying its event type and effect ID as attributes; ToObject and ToXml read and write
 * the same two attributes, and Default hands out one shared instance.
 */
using System;
using System.Xml.Linq;

using Brineria.Xml;


namespace Brineria.Game.Xml
{
    /// <summary>
    /// Converts EffectEventEntity.
    /// </summary>
    public class EffectEventXml : XConverter<EffectEventEntity>
    {

        protected static EffectEventXml defaultConverter;
        public EffectEventXml() : this ("EffectEvent") {}
        public XName xEventType       = "eventType";
        public XName xEffectID        = "effectID";

        public EffectEventXml(XName name) : base (name) {}

        /// <summary>
        /// Created on first read and reused by every later read.
        /// </summary>
        public static EffectEventXml Default
        {
            get {
                return defaultConverter ?? (defaultConverter = new EffectEventXml());    
            }
        }

        public override EffectEventEntity ToObject (XElement xml)
        {   
            // A missing effectID reads as 0 through the nullable cast and ??, and a missing
            // eventType reads as null.
            return new EffectEventEntity {
                EventType     = (string)xml.Attribute(xEventType),
                EffectID      = (int?)xml.Attribute(xEffectID) ?? default(int),
            };
        }

        public override XElement ToXml (EffectEventEntity value)
        {
            XElement retro = new XElement(XName);
            retro.Add(new XAttribute(xEventType,     value.EventType));
            retro.Add(new XAttribute(xEffectID,      value.EffectID));
            return retro;
        }
    }
}

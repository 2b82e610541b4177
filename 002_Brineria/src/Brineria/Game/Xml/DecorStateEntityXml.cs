/*
 * Converts one decor state to and from a State element. The attach bone, switch trigger, index and
 * comma-separated view list are attributes. DecorEntityXml uses the shared Default instance for
 * the child states of each decor.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Brineria.Xml;
using Brineria.Game.Config;

namespace Brineria.Game.Xml
{
    public class DecorStateEntityXml : XConverter<DecorStateEntity>
    {
        protected static DecorStateEntityXml defaultConverter;

        public DecorStateEntityXml() : this((XName)"State") { }
        public XName xView = "view";
        public XName xAttachBone = "attach_bone";
        public XName xSwitchTime = "switch_time";
        public XName xSwitchTrigger = "switch_trigger";
        public XName xIndex = "index";
        public DecorStateEntityXml(XName name)
            : base(name)
        {
        }
        public static DecorStateEntityXml Default { get { return defaultConverter ?? (defaultConverter = new DecorStateEntityXml()); } }

        public override DecorStateEntity ToObject(XElement xml)
        {
            DecorStateEntity entity;
            // Missing attributes give an empty attach bone, trigger value 0 and index 0.
            entity = new DecorStateEntity()
            {
                attachBone = (string)xml.Attribute(xAttachBone) ?? string.Empty,
                switchTrigger = (DecorSwitchTrigger)((int?)xml.Attribute(xSwitchTrigger) ?? 0),
                index = (int?)xml.Attribute(xIndex) ?? 0
            };
            entity.views = new List<string>();
            // Each call fills the fresh list created just above, so parsed states never share a
            // views list. A missing view attribute is split as an empty string.
            XmlFormat.Split((string)xml.Attribute(xView) ?? string.Empty, ',', entity.views);
            return entity;
        }

        public override XElement ToXml(DecorStateEntity value)
        {

            // Each view is written through the joiner, and Flush gives the text for the view
            // attribute, which ToObject later splits on ','.
            var viewJoiner = new XmlFormat.Joiner(",");
            for (int j = 0; j < value.views.Count; j++)
            {
                viewJoiner.Write(value.views[j]);
            }


            var xml = new XElement(XName,
                new XAttribute(xView, viewJoiner.Flush()),
                new XAttribute(xAttachBone, value.attachBone),
                new XAttribute(xSwitchTrigger, (int)value.switchTrigger),
                new XAttribute(xIndex, value.index)
                );

            return xml;
        }
    }
}

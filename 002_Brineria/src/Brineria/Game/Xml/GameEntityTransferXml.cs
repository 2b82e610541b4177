/*
 * Reads and writes a GameEntityTransfer: an item entity with a count, plus an actor entity.
 * GameEntityXml.ParseToTransfer builds the item and a default actor from the entity and objectid
 * attributes. Optional actorType and actorId attributes then override that actor.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class GameEntityTransferXml : XConverter<GameEntityTransfer>
    {
        protected static GameEntityTransferXml defaultConverter;
        public int defaultType;

        public XName xActorType = "actorType";
        public XName xActorID = "actorId";
        public XName xItemID = "objectid";
        public XName xItemType = "entity";
        public XName xCount = "count";
        public int defaultCount = 1;

        public GameEntityTransferXml() : this("Item")
        {
        }

        public GameEntityTransferXml(XName name) : base(name)
        {
        }

        public static GameEntityTransferXml Default
        {
            get { return defaultConverter ?? (defaultConverter = new GameEntityTransferXml()); }
        }

        public override GameEntityTransfer ToObject(XElement xml)
        {
            int cmsItemType = xml.Attribute(xItemType).AsInt() ?? defaultType;
            int id = xml.Attribute(xItemID).AsInt() ?? 0;
            var ret = GameEntityXml.ParseToTransfer(cmsItemType, id);
            // A missing count reads as defaultCount, which starts at 1.
            ret.item.count = xml.Attribute(xCount).AsInt() ?? defaultCount;

            // Each actor attribute overrides only when present, so an element without them keeps
            // the actor ParseToTransfer set, such as type 7, ID 0 for an ordinary item.
            ret.actor.type = xml.Attribute(xActorType).AsInt() ?? ret.actor.type;
            ret.actor.ID = xml.Attribute(xActorID).AsInt() ?? ret.actor.ID;

            return ret;

        }

        public override XElement ToXml(GameEntityTransfer value)
        {
            XElement ret = new XElement(XName);
            ret.Add(new XAttribute(xItemType, value.item.entity.type));
            ret.Add(new XAttribute(xItemID, value.item.entity.ID));
            if (value.item.count != 1)
                ret.Add(new XAttribute(xCount, value.item.count));
            var actor = value.actor;
            // Type 7 and ID 0 are the actor ParseToTransfer supplies when none is set, so leaving
            // them out reads back the same actor for ordinary items.
            if (actor.type != 7)
                ret.Add(new XAttribute(xActorType, actor.type));
            if (actor.ID != 0)
                ret.Add(new XAttribute(xActorID, actor.ID));

            return ret;
        }
    }
}

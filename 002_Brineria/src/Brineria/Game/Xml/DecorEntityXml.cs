/*
 * Converts decor entries to and from XML. Each Decor element carries flag and text attributes plus
 * one child element per state, and the shared DecorStateEntityXml converter handles those states.
 * On read the states are sorted by index with DecorStateComparer, so their order in the file does
 * not matter. On write they are emitted in list order.
 */
using System.Xml.Linq;
using System.Collections;
using System.Collections.Generic;
using Brineria.Xml;
using Brineria.Game;
using Brineria.Game.Config;

namespace Brineria.Game.Xml
{
    public class DecorEntityXml : XConverter<DecorEntity>
    {
        protected static DecorEntityXml defaultConverter;
        /// <summary>
        /// Both are set in the constructor and reused for every element this instance converts.
        /// </summary>
        protected XConverter<DecorStateEntity> decorStateConverter;
        private DecorStateComparer decorStateComparer;

        public DecorEntityXml() : this((XName)"Decor") { }
        public XName xId = "id";
        public XName xGroupId = "group";
        public XName xPersistent = "persistent";
        public XName xFade = "fade";
        public XName xPath = "path";
        public XName xType = "type";
        public XName xSet = "set";
        public DecorEntityXml(XName name)
            : base(name)
        {
            decorStateConverter = DecorStateEntityXml.Default;
            decorStateComparer = new DecorStateComparer();
        }
        public static DecorEntityXml Default { get { return defaultConverter ?? (defaultConverter = new DecorEntityXml()); } }

        public override DecorEntity ToObject(XElement xml)
        {
            DecorEntity entity;
            // Flags are stored as integers and any nonzero value reads as true, so fade="2" reads
            // true and is written back as "1".
            entity = new DecorEntity()
            {
                ID = (int?)xml.Attribute(xId) ?? 0,
                path = (string)xml.Attribute(xPath) ?? string.Empty,
                set = (string)xml.Attribute(xSet) ?? string.Empty,
                persistent = ((int?)xml.Attribute(xPersistent) ?? 0) != 0,
                fade = ((int?)xml.Attribute(xFade) ?? 0) != 0,
            };
            entity.EntityStatus = XmlFormat.ToEntityStatus(xml, "s");
            decorStateConverter.ToObjects(xml, entity.states);
            // List.Sort is not stable, so states that share an index may end up in any order
            // relative to each other.
            entity.states.Sort(decorStateComparer);



            return entity;
        }

        public override XElement ToXml(DecorEntity value)
        {
            var xml = new XElement(XName,
                new XAttribute(xFade, value.fade ? "1" : "0"),
                new XAttribute(xPersistent, value.persistent ? "1" : "0"),
                new XAttribute(xPath, value.path ?? string.Empty),
                new XAttribute(xSet, value.set ?? string.Empty));


            // The id is written only when positive. An element written without it reads back
            // with id 0 in ToObject.
            if (value.ID > 0)
            {
                xml.Add(new XAttribute(xId, value.ID));
            }
            var states = value.states;

            for (int i = 0; i < states.Count; i++)
            {
                var state = states[i];
                var xElement = decorStateConverter.ToXml(state);
                xml.Add(xElement);
            }
            return xml;
        }
    }

    internal class DecorStateComparer : IComparer<DecorStateEntity>
    {
        public DecorStateComparer() { }

        public int Compare(DecorStateEntity x, DecorStateEntity y)
        {
            // Nulls sort first. A null against a non-null gives -1, two nulls compare equal, and
            // otherwise states are ordered by ascending index.
            if (x == null) { return y != null ? -1 : 0; }
            if (y == null) { return 1; }
            return x.index.CompareTo(y.index);
        }
    }
}

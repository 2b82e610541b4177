/*
 * Converts a ContentQuestID to and from a ContentID element with four integer attributes: id,
 * level, action and questLine.
 */
using System.Xml.Linq;
using BRARIMEX.Collections;
using Brineria.Xml;
using Brineria.Game;
 public class ContentQuestIdXml : XConverter<ContentQuestID>
 {
         protected static ContentQuestIdXml defaultConverter;
         public XName xId = "id";
         public XName xLevel = "level";
         public XName xAction = "action";
         public XName xQuestLine = "questLine";

        /// <summary>
        /// The parameterless constructor names the element ContentID, which is the name
        /// ContentQuestEntityXml reads and writes through this class's Default instance.
        /// </summary>
        public ContentQuestIdXml()
            : base("ContentID")
        { }
        public ContentQuestIdXml(XName name)
            : base(name)
        { }
         public static ContentQuestIdXml Default { get { return defaultConverter ?? (defaultConverter = new ContentQuestIdXml()); } }
         /// <summary>
         /// Each missing attribute reads as 0, and ToXml always writes all four, so a written
         /// element reads back with the same values. For example, id 12 and level 3 are written as
         /// id="12" level="3".
         /// </summary>
         public override ContentQuestID ToObject(XElement xml)
         {
             return new ContentQuestID()
             {
                 id = (int?)xml.Attribute(xId) ?? 0,
                 level = (int?)xml.Attribute(xLevel) ?? 0,
                 action = (int?)xml.Attribute(xAction) ?? 0,
                 questLine = (int?)xml.Attribute(xQuestLine) ?? 0
             };
         }

         public override XElement ToXml(ContentQuestID value)
         {
             var element = new XElement(XName,
                 new XAttribute(xId, value.id),
                 new XAttribute(xLevel, value.level),
                 new XAttribute(xAction, value.action),
                 new XAttribute(xQuestLine, value.questLine));
             return element;
         }
}

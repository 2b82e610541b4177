/*
 * Converts a quest task to and from a Task element. The id and step count are attributes, and the
 * objective is a child element handled by ToFirstObject with AdvanceableXml.Default.
 */
using System.Xml.Linq;
using Brineria.Xml;
using Brineria.Game;
using Brineria.Game.Xml;
public class ContentQuestTaskEntityXml : XConverter<ContentQuestTaskEntity>
{
        protected static ContentQuestTaskEntityXml defaultConverter;
        public ContentQuestTaskEntityXml()
            : this("Task")
        {
            
        }
        public XName xID = "id";
        public XName xMaxSteps = "steps";

        public ContentQuestTaskEntityXml(string name)
            : base(name)
        {

        }
        public static ContentQuestTaskEntityXml Default { get { return defaultConverter ?? (defaultConverter = new ContentQuestTaskEntityXml()); } }


        public override ContentQuestTaskEntity ToObject(XElement xml)
        {
            ContentQuestTaskEntity te = new ContentQuestTaskEntity(xml.Attribute(xID).AsInt() ?? 0);
            // A missing steps attribute gives 1 rather than 0, while a missing id gives 0 and is
            // passed to the constructor.
            te.MaxSteps = xml.Attribute(xMaxSteps).AsInt() ?? 1;
            te.Objective = XConverterExtensions.ToFirstObject<AdvanceableBase>(AdvanceableXml.Default, xml);
            return te;
        }

        public override XElement ToXml(ContentQuestTaskEntity value)
        {
            XElement xe = new XElement(XName);
            xe.Add(new XAttribute(xID, value.ID));
            xe.Add(new XAttribute(xMaxSteps, value.MaxSteps));
            // The objective is written as a child element, which is where ToObject reads it back
            // as the first object.
            xe.Add(AdvanceableXml.Default.ToXml(value.Objective));
            return xe;
        }
}

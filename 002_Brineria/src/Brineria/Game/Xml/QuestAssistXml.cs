/*
 * Converts a quest assist, which is an entity reference plus space-separated tags, to and from one
 * element. XmlFormat helpers read and write the entity's type and id attributes.
 */
using Brineria.Xml;
using System;
using System.Xml.Linq;

namespace Brineria.Game.Xml
{
	public class QuestAssistXml : XConverter<QuestAssist>
	{
		public QuestAssistXml() : this("Assist") {}

		public     XName       xEntityType = "entity";
		public     XName       xEntityId   = "objectid";
		public     XName       xTags       = "tags";

		public QuestAssistXml(string name) : base(name) 	{ }

		protected static QuestAssistXml defaultConverter;
		public static   QuestAssistXml Default {
			get {
				return defaultConverter ?? (defaultConverter = new QuestAssistXml());
			}
		}

		public override QuestAssist ToObject(XElement xml)
		{
			QuestAssist o = new QuestAssist();
			o.Entity = XmlFormat.ToGameEntity(xml, xEntityType, xEntityId);
			o.tags   = ObjectWithTags.Parse((string)xml.Attribute(xTags), ' ');
			return o;
		}

		public override XElement ToXml(QuestAssist value)
		{
			if (value == null) {
				// A null value gives an empty element, not null.
				return new XElement(XName);
			}

			XElement xml = new XElement(XName);
			XmlFormat.GameEntityToString(value.Entity, xml, xEntityType, xEntityId);

			// Null or empty tags write no attribute, so ObjectWithTags.Parse later receives null
			// for them.
			if (value.tags != null && value.tags.Count > 0) {
				xml.Add(new XAttribute(
					xTags,
					TagUtility.Try(value.tags).ToCSV(' ') ?? string.Empty
				));
			}

			return xml;
		}
	}
}

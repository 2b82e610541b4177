/*
 * Reads and writes quest entities by passing them to staticQuestsConverter, which the constructor
 * sets to the shared StaticQuestEntityXml converter.
 */
using Brineria.Xml;
using System.Xml.Linq;
using Brineria.Game.Quests;
using Brineria.Game.Xml;
using Brineria.Game.Xml.Elements;

namespace Brineria.Game
{
	public class QuestEntityXml : XConverter<IQuestEntity>
	{
		public QuestEntityXml() : this("Quest") { }
		public QuestEntityXml(XName name) : base(name) {
			staticQuestsConverter = StaticQuestEntityXml.Default;
		}

		protected static QuestEntityXml defaultConverter;
		public static   QuestEntityXml Default {
			get {
				return defaultConverter ?? (defaultConverter = new QuestEntityXml());
			}
		}

		public         XConverter<StaticQuestEntity>        staticQuestsConverter;

		public override IQuestEntity ToObject(XElement xml)
		{
		    // Every element is read as a static quest, whatever it contains.
		    return staticQuestsConverter.ToObject(xml);
		}

		public override XElement ToXml(IQuestEntity value)
		{
		    // A value of any other IQuestEntity type gives null instead of an element, and so does
		    // a null value.
		    StaticQuestEntity staticQuest = value as StaticQuestEntity;
		    if(staticQuest != null)
		    {
		        return staticQuestsConverter.ToXml(staticQuest);
		    }
		    return null;

		}
	}
}

/*
 * Converts player quests to and from XML by dispatching on a numeric "type" attribute to one of
 * two inner converters, both built with the same element name as this one. Reading picks the
 * content or static converter from the attribute value. Writing picks by the runtime type of the
 * quest, then stamps the matching type value onto the element the inner converter produced. Quests
 * of any other type, and elements whose type is missing or unknown, come out as null.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game
{
    public class PlayerQuestXml : Brineria.Xml.XConverter<QuestData>
    {
        public PlayerQuestXml() : this("Quest") {}
        public XName xType = "type";

        /// <summary>
        /// These values are written into the "type" attribute and read back by ToObject, so
        /// changing either one stops saves written with the old value from loading.
        /// </summary>
        public const int   CONTENT_QUEST_TYPE = 0;
        public const int   STATIC_QUEST_TYPE = 1;

        protected readonly ContentPlayerQuestXml contentPlayerQuestConverter;
        protected readonly StaticPlayerQuestXml staticPlayerQuestConverter;
        
        /// <summary>
        /// The inner converters get the same name so that the elements they build and read match
        /// the ones this converter handles.
        /// </summary>
        public PlayerQuestXml(XName name) : base (name)
        {
            contentPlayerQuestConverter = new ContentPlayerQuestXml(name);
            staticPlayerQuestConverter = new StaticPlayerQuestXml(name);
        }

        protected static PlayerQuestXml defaultConverter;
        public static PlayerQuestXml Default
        {
            // Created lazily on first access, with no locking.
            get { return defaultConverter ?? (defaultConverter = new PlayerQuestXml()); }
        }


        public override QuestData ToObject(XElement xml)
        {
            // A missing attribute casts to null; a present but non-numeric value makes the
            // XAttribute conversion throw a FormatException.
            int? typeObj = (int?)xml.Attribute (xType);
            if (typeObj == null)
            {
                return null;
            }

            var type = typeObj.Value;
           
            switch (type)
            {
                case CONTENT_QUEST_TYPE:
                {
                    return contentPlayerQuestConverter.ToObject(xml);
                }
                
                case STATIC_QUEST_TYPE:
                {
                    return staticPlayerQuestConverter.ToObject(xml);
                }
                
                default:
                    return null;
            }
            

        }


        public override XElement ToXml(QuestData playerQuest)
        {
            // Content quests are tested first; an object that matches neither cast falls through
            // to the final null.
            var typedQuest = playerQuest as ContentPlayerQuest;
            if (typedQuest != null)
            {
                var xEle = contentPlayerQuestConverter.ToXml(typedQuest);
                if (xEle != null)
                {
                    // The type attribute is added after the inner converter builds the element, so
                    // the inner converter never writes or reads it.
                    xEle.Add(new XAttribute(xType, CONTENT_QUEST_TYPE));
                    return xEle;
                }
                return xEle;
            }

            var staticQuest = playerQuest as StaticPlayerQuest;
            if (staticQuest != null)
            {
                var xEle = staticPlayerQuestConverter.ToXml(staticQuest);
                if (xEle != null)
                {
                    xEle.Add(new XAttribute(xType, STATIC_QUEST_TYPE));
                    return xEle;
                }
                
                return xEle;
            }

            return null;
        }
    }
}

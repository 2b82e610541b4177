/*
 * Converts the quest log. Active quests are written as child elements through PlayerQuestXml, and
 * the finished quest ids and finished content quest ids are written as two child elements whose
 * text is the ids joined with ';'. Reading parses the two lists with XmlFormat.Split and
 * TryConvertInt32, then passes the log element to PlayerQuestXml.Default.ToObjects to collect the
 * active quests, skipping nulls. Because PlayerQuestXml returns null for unknown quest types, such
 * quests are dropped on both write and read.
 */
using System.Xml.Linq;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
    public class PlayerQuestLogXml : Brineria.Xml.XConverter<PlayerQuestLog>
    {
		public PlayerQuestLogXml() : this("QuestLog") { }

        public XName DoneQuestIds = "DoneQuestIds";
		public XName DoneContentQuestIds = "DoneContentQuestIds";
		
		public PlayerQuestLogXml(string name) : base(name) { }

		protected static PlayerQuestLogXml defaultConverter;
		public static PlayerQuestLogXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerQuestLogXml()); }
		}

        public override PlayerQuestLog ToObject(XElement xml)
        {
            var retVal = new PlayerQuestLog(null);
            // A null element gives an empty log rather than null, unlike ToXml, which returns null
            // for a null log.
            if (xml == null) return retVal;

		    var xDoneQuest = xml.Element(DoneQuestIds);
		    if (xDoneQuest != null)
		    {
		        // Text such as "3;7;12" is split on ';' and each piece is converted with
		        // TryConvertInt32 before being added to the set.
		        XmlFormat.Split<int>(xDoneQuest.Value, ';', TryConvertInt32, doneQuestID => retVal.DoneQuestIds.Add(doneQuestID));
		    }

            var xDoneContentQuest = xml.Element(DoneContentQuestIds);
            if (xDoneContentQuest != null)
            {
                XmlFormat.Split<int>(xDoneContentQuest.Value, ';', TryConvertInt32,
                    doneQuestID => retVal.DoneContentQuestIds.Add(doneQuestID));
            }

            // Active quests are read from the direct children of the log element itself, alongside
            // the two id-list elements.
            foreach (var playerQuest in PlayerQuestXml.Default.ToObjects(xml))
		    {
                if (playerQuest == null) continue;
		        retVal.ActivePlayerQuests.Add(playerQuest);
		    }
            return retVal;
        }
        public override XElement ToXml(PlayerQuestLog value)
        {
            if (value == null) return null;
	        
            var xml = new XElement(XName);
            var activelist = value.ActivePlayerQuests;
            if (activelist != null)
            {
                for (int i=0; i<activelist.Count; ++i)
                {
                    var quest = activelist[i];
                    var element = PlayerQuestXml.Default.ToXml(quest);
                    // Quests the dispatcher cannot write are left out rather than added as empty
                    // elements.
                    if (element != null)
                        xml.Add(element);
                }
            }

            if (value.DoneContentQuestIds != null)
            {
                // An empty set still produces the element, with empty text.
                var xdoneQuest = new XElement(DoneContentQuestIds);
                SaveHashSet(value.DoneContentQuestIds, xdoneQuest);
                xml.Add(xdoneQuest);
            }

            if (value.DoneQuestIds != null)
            {
                var xdoneQuest = new XElement(DoneQuestIds);
                SaveHashSet(value.DoneQuestIds, xdoneQuest);
                xml.Add(xdoneQuest);
            }
            
            return xml;
        }
        
        private static void SaveHashSet(HashSet<int> questIds, XElement xDoneQuest)
        {
            // Builds the list by appending ';' after each id and then trimming the last one; {4,
            // 9} becomes "4;9;" and then "4;9", and an empty set stays "". The order follows the
            // HashSet's enumeration order.
            StringBuilder s = new StringBuilder();
            foreach (var i in questIds)
            {
                s.Append(i);
                s.Append(";");
            }
            if (s.Length> 0)
            {
                s.Remove(s.Length-1, 1);
            }
            xDoneQuest.Value = s.ToString();
        }
        
		protected static bool TryConvertInt32(string text, out int output)
		{
		    return int.TryParse(text, out output);
		}
    }
}

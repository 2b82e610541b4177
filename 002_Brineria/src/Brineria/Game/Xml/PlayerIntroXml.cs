/*
 * Serializes the player's intro progress: a done flag and, while the intro is unfinished, the
 * played scenes and met NPCs as semicolon-joined lists plus a seen-construction flag. Once done is
 * true, neither side writes or reads the two lists, so a finished intro loads with whatever
 * collections a new PlayerIntroEntity starts with.
 */
using System.Xml.Linq;
using System.Linq;

namespace Brineria.Game.Xml
{
	public class PlayerIntroXml : Brineria.Xml.XConverter<PlayerIntroEntity>
	{
		public PlayerIntroXml() : this("Intro") { }
	    public XName xDone = "done";
	    public XName xNpcsMet = "npcsMet";
	    public XName xScenesPlayed = "scenesPlayed";
		public XName xFirstConstructionSeen = "seenConstruction";
		
		public PlayerIntroXml(string name) : base(name) { }

		protected static PlayerIntroXml defaultConverter;
		public static PlayerIntroXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerIntroXml()); }
		}

		public override PlayerIntroEntity ToObject(XElement xml)
		{
			if(xml == null) return null;
			var retVal = new PlayerIntroEntity();
			// Only the exact text "true" counts as done; a bool written through XAttribute comes
			// out as "true" or "false", so values saved by ToXml match.
			retVal.done = ((string)xml.Attribute(xDone)) == "true";
            string seenConstruction = (string)xml.Attribute(xFirstConstructionSeen);
            // This flag is read even when done is true, but ToXml writes it only while the intro
            // is unfinished, so a finished intro reloads it as false.
            retVal.firstConstructionSeen = seenConstruction != null && seenConstruction == "true";
            if(retVal.done == false)
			{
				string scenesInString = (string) xml.Attribute(xScenesPlayed);
				// Splitting an empty attribute yields one empty string, so an empty list saved by
				// ToXml reloads as a single "" entry.
				string[] scenes = scenesInString == null ? null : scenesInString.Split(';');
				if (scenes != null && scenes.Length > 0)
				{
					for (int i = 0; i < scenes.Length; i++)
					{
						string scene = scenes[i];
						retVal.scenesPlayed.Add(scene);
					}
				}
				
				string npcsInString = (string) xml.Attribute(xNpcsMet);
				string[] npcs = npcsInString == null ? null : npcsInString.Split(';');
				if (npcs != null && npcs.Length > 0)
				{
					for (int i = 0; i < npcs.Length; i++)
					{
						string npc = npcs[i];
						retVal.npcsMet.Add(npc);
					}
				}
			}
			return retVal;
		}
		public override XElement ToXml(PlayerIntroEntity value)
		{
			var xml = new XElement(XName);
			// A null value still produces an empty Intro element rather than null, and ToObject
			// reads that element back as not done.
			if (value == null) return xml;
			xml.Add(new XAttribute(xDone, value.done));
			if(value.done == false)
			{
				// An entry containing ';' would come back as several entries, since ToObject
				// splits on that character.
				xml.Add(new XAttribute(xScenesPlayed, string.Join(";", value.scenesPlayed.ToArray())));
				xml.Add(new XAttribute(xNpcsMet, string.Join(";", value.npcsMet.ToArray())));
				xml.Add(new XAttribute(xFirstConstructionSeen, value.firstConstructionSeen ? "true" : "false"));
			}
			return xml;
		}
	}
}

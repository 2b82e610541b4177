/*
 * Converts a challenge task to and from a "Task" element. The task's quest is nested as a child
 * through the player quest converter, and a skip timer id is stored as an optional attribute.
 */
using System;
using System.Xml.Linq;
using BRARIMEX;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class PlayerChallengeTaskXml : XConverter<PlayerChallengeTask>
	{
		protected static PlayerChallengeTaskXml defaultConverter;

		public PlayerChallengeTaskXml() : this("Task") { }

		public XName xSkipTimerID = "skipID";

		public PlayerChallengeTaskXml(string name) : base(name)
		{
		}

		public static PlayerChallengeTaskXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerChallengeTaskXml()); }
		}

		public override PlayerChallengeTask ToObject(XElement xml)
		{
			var data = new PlayerChallengeTask();
			data.quest = PlayerQuestXml.Default.ToFirstObject(xml);
			// An absent skipID attribute reads back as 0. This matches ToXml, which leaves the
			// attribute out for ids of 0 or below.
			data.SetSkipTimerID(xml.Attribute(xSkipTimerID).AsInt() ?? 0);
			return data;
		}

		public override XElement ToXml(PlayerChallengeTask value)
		{
			var xml = new XElement(XName);
			PlayerQuestXml.Default.SerializeTo(xml, value.quest);

			if (value.SkipTimerID > 0)
			{
				xml.Add(new XAttribute(xSkipTimerID, value.SkipTimerID));
			}

			return xml;
		}
	}
}

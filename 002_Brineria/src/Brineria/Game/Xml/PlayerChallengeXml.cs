/*
 * Converts a player challenge to and from a "Challenge" element. Timer id, type and step are
 * attributes, the tasks are child elements handled by the task converter, and extra data is a
 * "Data" child handled by a flat pack converter that each instance owns. Missing pieces load as
 * defaults, so an element with no children still yields a challenge with an empty task array and a
 * freshly created pack.
 */
using System;
using System.Xml.Linq;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Runtime.Serialization;
using BRARIMEX.Serialization;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class PlayerChallengeXml : XConverter<PlayerChallenge>
	{
		protected static PlayerChallengeXml defaultConverter;
		public XName xTimer = "timer";
		public XName xQuest = "quest";
		public XName xType = "type";
		public XName xStep = "step";
		private FlatPackObjectXml _flatPackObjectXml;

		public PlayerChallengeXml() : this("Challenge") { }

		public PlayerChallengeXml(string name) : base(name)
		{
			_flatPackObjectXml = new FlatPackObjectXml("Data");
		}

		public static PlayerChallengeXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerChallengeXml()); }
		}

		public override PlayerChallenge ToObject(XElement xml)
		{
			var challenge = new PlayerChallenge(null);
			challenge.SetTimerID(xml.Attribute(xTimer).AsInt() ?? 0);
			challenge.SetActiveQuests(PlayerChallengeTaskXml.Default.ToDynamicArray(xml) ?? new DynamicArray<PlayerChallengeTask>());
			challenge.SetCurrentStep(xml.Attribute(xStep).AsInt() ?? 0, true);

            challenge.Type = (ChallengeType)(xml.Attribute(xType).AsInt() ?? 0);
			challenge.Extra = _flatPackObjectXml.ToFirstObject(xml) ?? PackFactory.Create();
			return challenge;
		}

		public override XElement ToXml(PlayerChallenge value)
		{
			var xml = new XElement(XName);
			// A timer id of 0 or below is left out, and loading reads a missing timer attribute as
			// 0.
			if (value.TimerID > 0)
			{
				xml.Add(new XAttribute(xTimer, value.TimerID));
			}
			PlayerChallengeTaskXml.Default.SerializeTo(xml, value.ActiveTasks);
			xml.Add(new XAttribute(xType, (int)value.Type));
			xml.Add(new XAttribute(xStep, value.CurrentStep));
			// Extra is always written as a Data child, and on load a missing Data child is
			// replaced by a new pack from PackFactory.
			xml.Add(_flatPackObjectXml.ToXml(value.Extra));
			return xml;
		}
	}
}

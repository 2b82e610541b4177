/*
 * Wraps a set of player challenges in a "Challenges" element whose children are each written and
 * read by the single-challenge converter. Loading replaces a missing challenge list with an empty
 * array, so ActiveChallenges is never null afterwards. Saving a null set returns null instead of
 * an element.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class PlayerChallengesXml : XConverter<PlayerChallenges>
	{
		protected static PlayerChallengesXml defaultConverter;

		public PlayerChallengesXml() : this("Challenges") { }

		public XName xID = "id";

		public PlayerChallengesXml(string name) : base(name) { }

		public static PlayerChallengesXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerChallengesXml()); }
		}

		public override PlayerChallenges ToObject(XElement xml)
		{
			var challenges = new PlayerChallenges(null);

			challenges.ActiveChallenges = PlayerChallengeXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<PlayerChallenge>();

			return challenges;
		}

		public override XElement ToXml(PlayerChallenges value)
		{
			if (value == null)
				return null;

			var xml = new XElement(XName);
			PlayerChallengeXml.Default.SerializeTo(xml, value.ActiveChallenges);
			return xml;
		}
	}
}

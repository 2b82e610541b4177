/*
 * Maps a player game contract to a GameContract element with id, complete-time and duration
 * attributes. Creator, executer and the forced flag are written only when they differ from the
 * defaults that ToObject fills in for missing attributes.
 */
using System.Xml.Linq;

namespace Brineria.Game.Xml
{
	public class PlayerGameContractXml : Brineria.Xml.XConverter<PlayerGameContract>
	{
		public PlayerGameContractXml() : this("GameContract") { }
		public XName xID = "id";
		public XName xCreator = "creator";
		public XName xExecuter = "executer";
		public XName xCompleteTime = "completeTime";
		public XName xDuration = "duration";
		public XName xForced = "forced";

		public PlayerGameContractXml(string name) : base(name) { }

		protected static PlayerGameContractXml defaultConverter;
		public static PlayerGameContractXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerGameContractXml()); }
		}

		public override PlayerGameContract ToObject(XElement xml)
		{
			var creatorID = (int?)xml.Attribute(xCreator) ?? 0;
			var contractID = (int?)xml.Attribute(xID) ?? -1;
			// A missing or negative id is replaced with a new one from
			// PlayerGameContract.UID.Next().
			if (contractID <= -1) contractID = PlayerGameContract.UID.Next();

			var retVal = new PlayerGameContract(contractID);
			retVal.CreatorID = creatorID;
			// A missing executer falls back to the creator; ToXml leaves the executer out only
			// when it equals the creator.
			retVal.ExecuterID = (int?)xml.Attribute(xExecuter) ?? creatorID;
			// Times are stored as whole seconds; for example duration="90" becomes
			// GameTime.FromSeconds(90).
			retVal.duration = GameTime.FromSeconds((int?)xml.Attribute(xDuration) ?? 0);
			retVal.Data.CompleteByTime(GameTime.FromSeconds((int?)xml.Attribute(xCompleteTime) ?? 0));
			retVal.Data.HasForceExpiration = (bool?)xml.Attribute(xForced) ?? false;
			
			return retVal;
		}
		public override XElement ToXml(PlayerGameContract value)
		{
			var xml = new XElement(XName,
				new XAttribute(xID, value.ID),
				new XAttribute(xCompleteTime, value.CompleteTime),
				new XAttribute(xDuration, (int)value.GetDuration().TotalSeconds));
			// Creator 0 is omitted because ToObject reads a missing creator as 0.
			if (value.CreatorID != 0) xml.Add(new XAttribute(xCreator, value.CreatorID));
			if (value.ExecuterID != value.CreatorID) xml.Add(new XAttribute(xExecuter, value.ExecuterID));
			// Because this attribute is written only when the flag is true, its value is always 1,
			// and ToObject's bool conversion reads "1" as true.
			if (value.Data.HasForceExpiration) xml.Add(new XAttribute(xForced, value.Data.HasForceExpiration ? 1 : 0));
			return xml;
		}
	}
}

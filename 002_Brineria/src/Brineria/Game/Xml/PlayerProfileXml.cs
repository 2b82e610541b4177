/*
 * Saves a reduced player profile as name, email, facebookID and birthDay attributes, leaving out
 * any that are null or empty. Reading maps each attribute straight back, so omitted ones return as
 * null.
 */
using System.Xml.Linq;

namespace Brineria.Game.Xml
{
	public class PlayerProfileXml : Brineria.Xml.XConverter<PlayerProfile>
	{
		public PlayerProfileXml() : this("Profile") { }
		public XName xName = "name";
		public XName xEmail = "email";
		public XName xFacebookID = "facebookID";
		public XName xBirthDay = "birthDay";
		
		public PlayerProfileXml(string name) : base(name) { }

		/// <summary>
		/// Created eagerly at type initialization, unlike the lazily built Default instances of the
		/// other converters here.
		/// </summary>
		public static readonly PlayerProfileXml Default = new PlayerProfileXml();

		public override PlayerProfile ToObject(XElement xml)
		{
            if (xml == null) return null;
			return new PlayerProfile (null) { 
                name=(string)xml.Attribute(xName),
                email=(string)xml.Attribute(xEmail),
                facebookID=(string)xml.Attribute(xFacebookID),
                birthDay=(string)xml.Attribute(xBirthDay)
			};
		}
		public override XElement ToXml(PlayerProfile value)
		{
			var xml = new XElement(XName);
			// A null profile yields an empty Profile element, which ToObject reads back as a
			// profile with all four fields null.
			if (value == null) return xml;
			// we just want the most important stuff
			if (string.IsNullOrEmpty(value.name) == false)
				xml.Add(new XAttribute(xName, value.name));
			if (string.IsNullOrEmpty(value.email) == false)
				xml.Add(new XAttribute(xEmail, value.email));
			if (string.IsNullOrEmpty(value.facebookID) == false)
				xml.Add(new XAttribute(xFacebookID, value.facebookID));
			if (string.IsNullOrEmpty(value.birthDay) == false)
				xml.Add(new XAttribute(xBirthDay, value.birthDay));

			return xml;
		}
	}
}

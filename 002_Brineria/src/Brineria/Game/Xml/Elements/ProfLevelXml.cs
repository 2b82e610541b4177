/*
 * Reads a profession level record (id, level, experience and dialog id) from four integer
 * attributes of one element.
 */
using Brineria.Xml;
using System.Xml.Linq;
using System;
using Brineria.Game.Entity;
using Brineria.Game;

namespace Brineria.Game.Xml.Elements
{
	public class ProfLevelXml : XConverter<ProfLevelEntity>
	{
		public ProfLevelXml() : base("ProfLevel"){}

		public ProfLevelXml(XName name) : base(name){}

		public     XName       xId     = "id";
		public     XName       xLevel  = "lvl";
		public     XName       xExp    = "xp";
		public     XName       xDialogId = "dialog_id";

		public override ProfLevelEntity ToObject(XElement xml)
		{
			// Every attribute is required: a missing one makes the explicit int cast throw
			// ArgumentNullException, and a value that is not an integer throws FormatException.
			return new ProfLevelEntity(){
				id         = (int)xml.Attribute(xId),
				level      = (int)xml.Attribute(xLevel),
				xp         = (int)xml.Attribute(xExp),
				dialogId   = (int)xml.Attribute(xDialogId)
			};
		}

		public override XElement ToXml(ProfLevelEntity value)
		{
			return null;
		}
	}
}

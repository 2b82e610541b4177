/*
 * Wraps the player's chests in a "Chest" element whose children each go through the single-chest
 * converter. A missing list loads as an empty array, and a null value saves as null.
 */
using System.Xml.Linq;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class PlayerChestsXml : XConverter<PlayerChests>
	{
		protected static PlayerChestsXml defaultConverter;

		public PlayerChestsXml() : this("Chest") { }

		public XName xID = "id";

		public PlayerChestsXml(string name) : base(name) { }

		public static PlayerChestsXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerChestsXml()); }
		}

		public override PlayerChests ToObject(XElement xml)
		{
			var chests = new PlayerChests(null);

			chests.chests = PlayerChestXml.Default.ToDynamicArray(xml) ?? new BRARIMEX.Collections.DynamicArray<PlayerChest>();

			return chests;
		}

		public override XElement ToXml(PlayerChests value)
		{
			if (value == null)
				return null;

			var xml = new XElement(XName);
			PlayerChestXml.Default.SerializeTo(xml, value.chests);
			return xml;
		}
	}
}

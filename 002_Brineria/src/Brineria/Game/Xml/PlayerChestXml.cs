/*
 * Converts one player chest to a "Chests" element. Player level, open timer id and state are
 * attributes, and the item entity is a child element. The reward list sits inside its own "Reward"
 * child.
 */
using System;
using System.Xml.Linq;
using BRARIMEX;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class PlayerChestXml : XConverter<PlayerChest>
	{
		protected static PlayerChestXml defaultConverter;

		public PlayerChestXml() : this("Chests") { }

		public XName xID = "id";

		public XName xLevel = "playerLevel";
		public XName xOpenTimer = "openContract";
		public XName xReward = "Reward";
		public XName xState = "state";

		public GameEntityTransferXml gameEntityTransferXml;

		public GameEntityXml itemEntityConverter;

		public PlayerChestXml(string name) : base(name)
		{
			gameEntityTransferXml = new GameEntityTransferXml();
			// Renames the entity converter's attributes so the nested item element uses
			// "entityType" and "entityId".
			itemEntityConverter = new GameEntityXml { xType = "entityType", xID = "entityId" };
		}

		public static PlayerChestXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerChestXml()); }
		}

		public override PlayerChest ToObject(XElement xml)
		{
			var data = new PlayerChest();
			data.itemEntity = itemEntityConverter.ToFirstObject(xml);
			data.playerLevel = xml.Attribute(xLevel).AsInt() ?? 0;
			data.SetOpenTimerID(xml.Attribute(xOpenTimer).AsInt() ?? 0);
			// Reward entries are read from inside the "Reward" child rather than from the chest
			// element itself, which is where ToXml writes them.
			data.SetRawReward(gameEntityTransferXml.ToDynamicArray(xml.Element(xReward)));
			data.state = (byte)(xml.Attribute(xState).AsInt() ?? 0);
			return data;
		}

		public override XElement ToXml(PlayerChest value)
		{
			var xml = new XElement(XName);
			xml.Add(new XAttribute(xLevel, value.playerLevel));

			// A timer id of 0 or below is left out, and a missing attribute loads back as 0.
			if (value.OpenTimerID > 0)
			{
				xml.Add(new XAttribute(xOpenTimer, value.OpenTimerID));
			}

			xml.Add(itemEntityConverter.ToXml(value.itemEntity));

			var extraAbility = value.GetRawReward();
			// The Reward child is written only when the raw reward is non-null, so a chest without
			// a reward has no Reward element.
			if (extraAbility != null)
			{
				var xExtraAbility = new XElement(xReward);
				xml.Add(xExtraAbility);
				gameEntityTransferXml.SerializeStructTo(xExtraAbility, extraAbility);
			}

			xml.Add(new XAttribute(xState, value.state.value));
			return xml;
		}
	}
}

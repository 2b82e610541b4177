/*
 * Reads and writes a player's contract save as a root element holding a Player child with an id
 * attribute, plus optional Contracts and GameContracts children. The contents of those children
 * are handled by the shared PlayerContractXml and PlayerGameContractXml converters. Reading fills
 * in -1 for a missing id and an empty array for a missing list. Writing omits a list element when
 * that list has no entries.
 */
using System.Xml.Linq;
using Brineria.Xml;
using BRARIMEX.Extensions;

namespace Brineria.Game.Xml
{
	public class PlayerContractsSaveXml : Brineria.Xml.XConverter<Brineria.Game.Data.PlayerContractsSave>
	{
		public PlayerContractsSaveXml() : this("PlayerContracts") { }
		public XName playerXName = "Player";
		public XName playerIDxName = "id";
		public XName contractsXName = "Contracts";
		public XName gameContractsXName = "GameContracts";
		
		public PlayerContractsSaveXml(XName name) : base(name) { }

		protected static PlayerContractsSaveXml defaultConverter;
		public static PlayerContractsSaveXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new PlayerContractsSaveXml()); }
		}

		
		public override Brineria.Game.Data.PlayerContractsSave ToObject(XElement xml)
		{
			if (xml == null) return null;
			var instance = new Brineria.Game.Data.PlayerContractsSave();
			XElement playerXml = xml.Element(playerXName);
			if (playerXml != null)
				instance.playerID = (int?)playerXml.Attribute(playerIDxName) ?? -1;

			XElement contractsXml = xml.Element(contractsXName);
			// A null result from ToDynamicArray is replaced with an empty array, so neither list
			// is null after loading.
			instance.buildingContracts = PlayerContractXml.Default.ToDynamicArray(contractsXml) ?? new BRARIMEX.Collections.DynamicArray<PlayerContract>();
			XElement gameContractsXml = xml.Element(gameContractsXName);
			instance.gameContracts = PlayerGameContractXml.Default.ToDynamicArray(gameContractsXml) ?? new BRARIMEX.Collections.DynamicArray<PlayerGameContract>();
			return instance;
		}
		public override XElement ToXml(Brineria.Game.Data.PlayerContractsSave value)
		{
			if (value == null) return null;
			var xml = new XElement(XName);
			{	// player id
				var xPlayer = new XElement(playerXName);
				xml.Add(xPlayer);
				// The Player element is always written, even when the id is -1.
				xPlayer.Add(new XAttribute(playerIDxName, value.playerID));
			}

			// building contracts
			if (value.buildingContracts.HasElements())
			{
				// Written only when HasElements reports entries, so an empty list leaves no
				// Contracts element, which ToObject reads back as an empty array.
				var xContracts = new XElement(contractsXName);
				xml.Add(xContracts);
				PlayerContractXml.Default.SerializeTo(xContracts, value.buildingContracts);
			}
			// world contracts
			if (value.gameContracts.HasElements())
			{
				var xContracts = new XElement(gameContractsXName);
				xml.Add(xContracts);
				PlayerGameContractXml.Default.SerializeTo(xContracts, value.gameContracts);
			}
			return xml;
		}
	}
}

/*
 * Turns type and ID attributes into a GameEntity and back. Type codes 100 to 103, listed in
 * CMSGameEntityTypes, get special handling: Parse maps them to shared GameEntity values, and
 * ParseToTransfer does the same while also choosing a transfer's actor. Any other code becomes a
 * plain entity with the given type and ID.
 */
using System;
using System.Xml.Linq;
using Brineria.Xml;
using UnityEngine;

namespace Brineria.Game.Xml
{
	public class GameEntityXml : XConverter<GameEntity>
	{
		protected static GameEntityXml defaultConverter;

		public XName xID = "ID";
		public XName xType = "type";
		public int defaultType = 1;

		public GameEntityXml() : this("Entity")
		{
		}

		public GameEntityXml(string name) : base(name)
		{
		}

		

		public static GameEntityXml Default
		{
			get { return defaultConverter ?? (defaultConverter = new GameEntityXml()); }
		}

		public override GameEntity ToObject(XElement xml)
		{
			// A missing type falls back to defaultType, which is 1 unless changed. A missing ID
			// reads as 0.
			int type = xml.Attribute(xType).AsInt() ?? defaultType;
			int id = xml.Attribute(xID).AsInt() ?? 0;
			return Parse(type, id);
		}


		public override XElement ToXml(GameEntity value)
		{
			XElement ret = new XElement(XName);
			WriteToXml(ret, value);
			return ret;
		}

		/// <summary>
		/// Writes the entity's own type and ID as stored, with no mapping back to the 100 to 103
		/// codes.
		/// </summary>
		public void WriteToXml(XElement xml, GameEntity value)
		{
			xml.Add(new XAttribute(xType, value.type));
			xml.Add(new XAttribute(xID, value.ID));
		}

		internal enum CMSGameEntityTypes : int
		{
			PlayerMoney = 100,
			PlayerCoins = 101,
			PlayerXP = 102,
			ProfReputation = 103
		}

		public static GameEntityTransfer ParseToTransfer(int type, int id)
		{
			GameEntityTransfer gt = new GameEntityTransfer();
			gt.item = new GameEntityCount();
			// ProfReputation maps the item to XP and puts the id into the actor. Example: type 103
			// with id 4 gives an XP item whose actor is GameEntity.Item(4).
			if (type >= (int)(GameEntityXml.CMSGameEntityTypes.PlayerMoney) && type <=
				(int)(GameEntityXml.CMSGameEntityTypes.ProfReputation))
			{
                CMSGameEntityTypes cmsGameEntityType = (CMSGameEntityTypes) type;
                switch (cmsGameEntityType)
				{
					case CMSGameEntityTypes.PlayerMoney:
						gt.item.entity = GameEntity.Money;
						break;
					case CMSGameEntityTypes.PlayerCoins:
						gt.item.entity = GameEntity.Coins;
						break;
					case CMSGameEntityTypes.PlayerXP:
						gt.item.entity = GameEntity.XP;
						break;
                    case CMSGameEntityTypes.ProfReputation:
                        gt.item.entity = GameEntity.XP;
                        gt.actor = GameEntity.Item(id);
                        break;
                    default:
						Debug.LogError("Unknown entity type " + cmsGameEntityType);
						gt.item = GameEntityCount.Void;
						break;
				}
			}
			else
			{
				gt.item.entity = new GameEntity()
				{
					type = type,
					ID = id
				};
			}

            // A transfer left without an actor gets type 7, ID 0; GameEntityTransferXml leaves out
            // exactly these values when writing.
            if (gt.actor.IsEmpty)
			    gt.actor = new GameEntity(7, 0);

            return gt;
		}

		public static GameEntity Parse(int type, int id)
		{
			// For 100 to 102 the id is ignored. 103 is in range but has no case here, so it yields
			// GameEntity.Void, unlike in ParseToTransfer.
			if (type < (int)(CMSGameEntityTypes.PlayerMoney) ||
				type > (int)(CMSGameEntityTypes.ProfReputation))
				return new GameEntity
				{
					type = type,
					ID = id,
				};
			CMSGameEntityTypes en = (CMSGameEntityTypes)type;
			switch (en)
			{
				case CMSGameEntityTypes.PlayerMoney:
					return GameEntity.Money;
				case CMSGameEntityTypes.PlayerCoins:
					return GameEntity.Coins;
				case CMSGameEntityTypes.PlayerXP:
					return GameEntity.XP;

				default:
					return GameEntity.Void;
			}
		}

	}


}

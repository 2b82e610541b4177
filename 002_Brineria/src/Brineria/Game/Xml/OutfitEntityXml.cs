/*
 * Builds an OutfitEntity from an XML element's attributes: IDs, speeds, tags, entity status, idle
 * rotation, UI asset references and equipment. Texture entries are then read through a nested
 * OutfitTextureInfoXml converter. Equipment comes from the newer equipment_new attribute when it
 * has text, otherwise from the older equipment attribute. Only reading is supported, and ToXml
 * throws NotSupportedException.
 */
using System;
using System.Xml.Linq;
using UnityEngine;
using Brineria.Game.AI;
using Brineria.ResourceSystem;
using Brineria.Xml;

namespace Brineria.Game.Xml
{
	public class OutfitEntityXml : XConverter<OutfitEntity>
	{
		static public string XID = "id";
		static public string XEntityName = "name";
		static public string XModelID = "model_id";
		static public string XEquipment = "equipment";
		static public string XEquipmentNew = "equipment_new"; 
		static public string XPath = "path";
		static public string XWalkSpeed = "walk_speed";
		static public string XRunSpeed = "run_speed";
		static public string XRotation = "rotation";
		static public string XTags = "tags";
		static public string XUIIcon = "ui_icon";
		static public string XUIModel = "ui_model";
		
		static public char EquipmentEntityDelimiter = ';';
		static public char EquipmentSlotDelimiter = '=';
		static public char TagDelimiter = ' ';
		
		public XConverter<OutfitTextureInfo> textureInfoConverter;
		
		public OutfitEntityXml(XName name) : base(name)
		{
			textureInfoConverter = new OutfitTextureInfoXml();
		}

		public OutfitEntityXml() : this("Outfit") {}
		
		public override OutfitEntity ToObject(XElement xml)
		{
			var outfit = new OutfitEntity();
			outfit.name = (string)xml.Attribute(XEntityName);
			// Missing attributes fall back to defaults: unique ID 0 and model ID -1 here, and
			// below, speeds of 0 and a zero rotation.
			outfit.uniqueID = (int?)xml.Attribute(XID) ?? 0;
            outfit.outfitBaseEntityID = (int?)xml.Attribute(XModelID) ?? -1;

			string tagsString = (string)xml.Attribute(XTags);
			outfit.Tags = ObjectWithTags.Parse(tagsString, OutfitEntityXml.TagDelimiter);

			outfit.runSpeed = (float?)xml.Attribute(XRunSpeed) ?? 0f;
			outfit.walkSpeed = (float?)xml.Attribute(XWalkSpeed) ?? 0f;
			outfit.EntityStatus = xml.ToEntityStatus();
			// The rotation text is split on ";" into a Vector3. A missing attribute becomes an
			// empty string here, and a null result from ToVector3 falls back to Vector3.zero.
			outfit.idleEuler = XmlFormat.ToVector3((string)xml.Attribute(XRotation) ?? string.Empty, ";") ?? Vector3.zero;
			outfit.uiIcon = AssetUri.ParseOrEmpty((string) xml.Attribute(XUIIcon));
			outfit.uiModel = AssetUri.ParseOrEmpty((string) xml.Attribute(XUIModel));

			
			string equipmentString = (string)xml.Attribute(XEquipmentNew);
			

			if (!BRARIMEX.TextUtils.IsNullOrEmpty(equipmentString))
			{
				// Equipment new!
				outfit.equipment = new CreatureEquipmentEntity();
				// Entries may be separated by either ";" or ",", and each is an attach name, "=",
				// then an item ID, so "hand=12;back=30" yields two items. An entry without exactly
				// one "=" is skipped, but a non-integer item ID makes int.Parse throw a
				// FormatException, which ends the whole read.
				string[] equipmentEntries = equipmentString.Split(EquipmentEntityDelimiter, ',');
				
				if (equipmentEntries.Length > 0)
				{
					for (int i = 0; i < equipmentEntries.Length; i++)
					{
						string[] kvPair = equipmentEntries[i].Split(EquipmentSlotDelimiter);
						if (kvPair.Length == 2)
						{
							var attachName = kvPair[0];
							var itemID = int.Parse(kvPair[1]);
							outfit.equipment.items.Add(new CreatureEquipmentItemEntity()
							{
								itemID = itemID,
								attachName = attachName
							});
						}
					}
				}
			}
			else
			{
				// DEPRECATED
				string equipmentString_OLD = (string)xml.Attribute(XEquipment) ?? string.Empty;
				outfit.equipment = new CreatureEquipmentEntity();
				// In the older format both sides are integers, and the attach ID is mapped to a
				// name through PeopleItemPosition.FromInt. If neither attribute is present, the
				// string is empty here and no items are added.
				string[] equipmentEntries = equipmentString_OLD.Split(EquipmentEntityDelimiter, ',');
				
				if (equipmentEntries.Length > 0)
				{
					for (int i = 0; i < equipmentEntries.Length; i++)
					{
						string[] kvPair = equipmentEntries[i].Split(EquipmentSlotDelimiter);
						if (kvPair.Length == 2)
						{
							// Both sides go through int.Parse, so a non-numeric attach or item ID
							// throws instead of being skipped.
							var attachID = int.Parse(kvPair[0]);
							var itemID = int.Parse(kvPair[1]);
							outfit.equipment.items.Add(new CreatureEquipmentItemEntity()
							{
								attachName = PeopleItemPosition.FromInt(attachID),
								itemID = itemID,
							});
						}
					}
				}
			}

			// Texture infos are read through the converter made in the constructor, whose default
			// element name is "Texture".
			outfit.outfitTextureInfos = textureInfoConverter.ToObjectList(xml);
			outfit.path = (string)xml.Attribute(XPath);
			return outfit;
		}

		public override XElement ToXml(OutfitEntity value)
		{
			throw new System.NotSupportedException();
		}
	}
}

/*
 * Reads pet definitions from XML, while ToXml returns null and writes nothing. Unlock conditions
 * are collected first from three shorthand attributes (level, ctask and city) and then from nested
 * condition elements through the shared GameConditionEntityXml converter. Prices come from child
 * "Price" elements.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using Brineria.Xml;
using BRARIMEX;
using BRARIMEX.Data;
using UnityEngine;

namespace Brineria.Game.Xml 
{
	public class PetEntityXml : XConverter<PetEntity>
	{
		protected static PetEntityXml mono;
		
		public XName xId = "id";
		XName xPetName = "name";
		XName xIcon = "icon";
		public XName xMoney = "money";
		public XName xCoins = "coins";
		public XName xXP = "xp";
		public XName xSkipPrice = "coinsprice";
		public XName xTags = "tags";
		public XName xLevel = "level";
		public XName xQuest = "ctask";
		public XName xCity = "city";
        public XName xBuildingID = "building_id";
		
		
		public XConverter<IGameConditionEntity> conditionConverter;
		public XConverter<GameEntityCount> priceItemConverter;
		
		public PetEntityXml(XName name) : base(name)
		{
			this.conditionConverter = GameConditionEntityXml.Default;
			// Price entries use their own attribute names: objectid for the ID, entity for the
			// type and count for the amount.
			this.priceItemConverter = new GameEntityCountXml("Price") { 
				xID = "objectid", 
				xType = "entity", 
				xCount = "count"
			};
		}
		
		public PetEntityXml() : this("Pet") {}
		
		public static PetEntityXml Default 
		{ 
			get { return mono ?? (mono = new PetEntityXml()); }
		}
		
		
		public override PetEntity ToObject(XElement xml) 
		{
            var pet = new PetEntity();
            pet.ID = xml.Attribute(xId).AsInt() ?? 0;
            pet.PetName = (string)xml.Attribute(xPetName);
            pet.tags = ObjectWithTags.Parse((string)xml.Attribute(this.xTags), ' ');
            pet.buildingID = xml.Attribute(this.xBuildingID).AsInt() ?? 0;

            pet.Conditions = new List<IGameConditionEntity>();
            pet.Price = new List<GameEntityCount>();

            // Each shorthand adds a condition only when its attribute is present and above zero,
            // so level="0" or a missing level adds nothing. These conditions sit ahead of the
            // nested ones in the list.
            int? level = xml.Attribute(xLevel).AsInt();
            if ( level.HasValue && level.Value > 0 )
                pet.Conditions.Add ( PlayerCondition.Level (level.Value) );

            int? quest = xml.Attribute(xQuest).AsInt();
            if ( quest.HasValue && quest.Value > 0 )
                pet.Conditions.Add ( StaticQuestCondition.Complete(quest.Value) );

            int? city = xml.Attribute(xCity).AsInt();
            if ( city.HasValue && city.Value > 0 )
                pet.Conditions.Add ( PlayerCondition.City(city.Value) );

            foreach (var condition in this.conditionConverter.ToObjects(xml))
            {
                // Null results from the condition converter are dropped, while price items below
                // are added without such a check.
                if (condition != null)
                    pet.Conditions.Add(condition);
            }

            foreach (var priceItem in this.priceItemConverter.ToObjects(xml))
            {
                pet.Price.Add(priceItem);
            }

            return pet;
		}

		public override XElement ToXml(PetEntity value) {
			return null;
		}
    }
}

/*
 * Condition on a player's city or country: a territory must be unlocked in the current city, or a
 * city must be held by the country.
 */
using System;
using BRARIMEX.Collections;
using Brineria.Data;

namespace Brineria.Game
{
	public class CityCondition : IHaveTags, IGameConditionEntity, ITriggerable
	{
		public CityCondition(CityConditionType conditionType, int id)
		{
			Id = id;
			ConditionType = conditionType;
		}

		public int Id { get; protected set; }

		public CityConditionType ConditionType { get; protected set; }

		public static CityCondition TerritoryOpen(int id)
		{
			return new CityCondition(CityConditionType.TerritoryOpen, id);
		}

		public bool Satisfy(Player player)
		{
			switch (ConditionType)
			{
			case CityConditionType.TerritoryOpen:
				// Id names a territory here and a city in the CityOpen case.
				return player.City.IsTerritoryUnlocked(Id);
			case CityConditionType.CityOpen:
				return player.country.HasCity(Id);
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Only TerritoryOpen adds a trigger, an OpenTerritory one for the territory Id. The method
		/// returns false for every type and, unlike Satisfy, does not throw on unknown ones.
		/// </summary>
		public bool GetGameTriggers(DynamicArray<GameTriggerEntity> triggers)
		{
			switch (ConditionType)
			{
			case CityConditionType.TerritoryOpen:
				triggers.Add(new CityTriggerEntity()
					{
						entity = GameEntity.Territory(Id),
						type = CityTriggerEntity.CityTriggerType.OpenTerritory
					});
				break;
			case CityConditionType.CityOpen:
				return false;
			}
			return false;
		}

		public IObjectWithTags Tags { get { return tags; } }
		public IObjectWithTags tags;
	}
}

/*
 * Requires the player's city to hold at least Count buildings of one building ID, counted either
 * as built (HasBase) or as open. Satisfy checks the city directly. GetGameTriggers adds the
 * matching city trigger, carrying the same building and count.
 */
using System;
using System.Collections.Generic;
using BRARIMEX.Collections;
using Brineria.Data;

namespace Brineria.Game
{
	public class BuildingCondition : IHaveTags, IGameConditionEntity, ITriggerable
	{
		public BuildingCondition(BuildingConditionType conditionType, int buildingEntityId, int count = 1)
		{
			BuildingEntityId = buildingEntityId;
			ConditionType = conditionType;
			Count = count;
		}

		public int BuildingEntityId {
			get;
			protected set;
		}

		public BuildingConditionType ConditionType {
			get;
			protected set;
		}

		public int Count {
			get;
			protected set;
		}

		public static BuildingCondition Exist(int buildingEntityId, int count = 1)
		{
			return new BuildingCondition(BuildingConditionType.Exist, buildingEntityId, count);
		}

		public static BuildingCondition Open(int buildingEntityId, int count = 1)
		{
			return new BuildingCondition(BuildingConditionType.Open, buildingEntityId, count);
		}

		/// <summary>
		/// Counts down from Count over the matching buildings and stops as soon as enough qualify.
		/// With Count 2 and three matches where only the first and third have a base, it returns
		/// true on the third. A Count of zero or less succeeds on the first match. With no matching
		/// building the loop never runs and the result is false.
		/// </summary>
		public bool Satisfy(Player player)
		{
			// Null entries are skipped before the BuildingID comparison.
			IEnumerable<PlayerBuilding> buildings = player.City.Entity.GetBuildings(
				it => it != null && it.BuildingID == BuildingEntityId);
			int restCount = Count;
			switch (ConditionType) {
			case BuildingConditionType.Exist:
				using (IEnumerator<PlayerBuilding> enumerator = buildings.GetEnumerator()) {
					while(enumerator.MoveNext()) {
						PlayerBuilding building = enumerator.Current;
						if (building.HasBase) {
							restCount--;
						}
						if (restCount <= 0) {
							return true;
						}
					}
				}

				break;
			case BuildingConditionType.Open:
				using (IEnumerator<PlayerBuilding> enumerator = buildings.GetEnumerator()) {
					while(enumerator.MoveNext()) {
						PlayerBuilding building = enumerator.Current;
						if (building.IsOpen) {
							restCount--;
						}
						if (restCount <= 0) {
							return true;
						}
					}
				}

				break;
			default:
				// A type other than Exist or Open throws here and in GetGameTriggers.
				throw new ArgumentOutOfRangeException();
			}
			return false;
		}

		public override string ToString()
		{
			return string.Format("@ConstructionCondition {0}: {1} ({2} times)", ConditionType, BuildingEntityId, Count);
		}

		/// <summary>
		/// Each supported type adds exactly one trigger.
		/// </summary>
		public bool GetGameTriggers(DynamicArray<GameTriggerEntity> triggers)
		{
			switch (ConditionType) {
			case BuildingConditionType.Exist:
				triggers.Add(new CityTriggerEntity()
				{
					entity = GameEntity.Construction(BuildingEntityId),
					count = Count,
					type = CityTriggerEntity.CityTriggerType.BuildBuilding
				});
				return true;
			case BuildingConditionType.Open:
				triggers.Add(new CityTriggerEntity()
				{
					entity = GameEntity.Construction(BuildingEntityId),
					count = Count,
					type = CityTriggerEntity.CityTriggerType.OpenBuilding
				});
				return true;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		public IObjectWithTags Tags { get { return tags; } }
		public IObjectWithTags tags;
	}
}

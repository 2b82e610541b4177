/*
 * Narrows a level's candidate buildings to a short list, using the active player's city and next
 * money prices.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;

namespace Brineria.Game {
	public class QuestBuildingsSorter : IQuestBuildingsSorter {

		public List<BuildingEntity> OrderBy(List<BuildingEntity> buildings) {
			// Null in gives null out.
			if (buildings == null)
				return null;
			var activePlayer = GameService.ActivePlayer;
			var city = activePlayer.City;
			var best = new Dictionary<BuildingClass, BuildingEntity>(4);

			var applayed = new HashSet<BuildingEntity>();
			foreach (var entity in buildings) {
				if (entity == null)
					continue;
				var type = entity.Category;
				var isCityContainsBuilding = city.Entity.GetBuilding(x => !x.IsOpen && x.GetBuilding().ID == entity.ID) != null;
				var buildingToOpen = entity.HasTag(GameTags.CLOSED);
				// A CLOSED building that the city already holds unopened is always kept.
				if (buildingToOpen && isCityContainsBuilding) {
					applayed.Add(entity);
				}
				BuildingEntity building;
				// Per category, the building with the higher next money price is kept, and ties
				// keep the earlier one; prices 100, 250, 200 leave 250.
				var missing = !best.TryGetValue(type, out building);
				if (!missing) {
					// is lover than current building
					missing |= BuildingCalc.GetNextMoneyPrice(building, activePlayer) < BuildingCalc.GetNextMoneyPrice(entity, activePlayer);
				}
				if (missing) {
					best[type] = entity;
				}
			}
			foreach (var pair in best) {
				var entity = pair.Value;
				if (entity == null)
					continue;
				if (entity.HasTag(GameTags.LEVEL_PRIORITY))
					applayed.Add(entity);
			}
			// Устанавливаем по одной новой постройки определённых типов
			BuildingEntity value;
			if (best.TryGetValue(BuildingClass.Living, out value))
				applayed.Add(value);
			if (best.TryGetValue(BuildingClass.Recreation, out value))
				applayed.Add(value);
			if (best.TryGetValue(BuildingClass.Business, out value))
				applayed.Add(value);
			if (best.TryGetValue(BuildingClass.Factory, out value))
				applayed.Add(value);
			// The set drops duplicates, so the result holds each category's best once plus the
			// unopened CLOSED buildings.
			return applayed.ToList();
		}

		public static IQuestBuildingsSorter GetDefaultSorter() {
			return new QuestBuildingsSorter();
		}
	}
}

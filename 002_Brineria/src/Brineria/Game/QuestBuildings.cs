/*
 * Chooses which building definitions may become quests for a level, filtering GameData.Buildings
 * by tags, settings exclusions, price kind, exact level and category.
 */
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using BRARIMEX.Data.Runtime;
using BRARIMEX.Extensions;

namespace Brineria.Game {
	public class QuestBuildings : IQuestBuildings {
		/// <summary>
		/// Both settings are read once, when the instance is created.
		/// </summary>
		readonly IList<int> excludes = GameData.Settings.QuestExcludeBuildings;
		readonly bool includeOld = GameData.Settings.QuestUseOldBuildings;

		public static QuestBuildings GetDefault() {
			return new QuestBuildings { Buildings = GameData.Buildings };
		}

		public RuntimeKeyRepository<int, string, BuildingEntity> Buildings { get; set; }

		/// <summary>
		/// Appends to buffer without clearing it; null entries are skipped.
		/// </summary>
		public void Select(Player player, int playerLevel, List<BuildingEntity> buffer) {
			var buildings = Buildings.GetEnumerator();
			while (buildings.MoveNext()) {
				var building = buildings.Current;
				if (building == null)
					continue;
				if (!ValidateBuilding(building, playerLevel, player))
					continue;
				buffer.Add(building);
			}
		}

		/// <summary>
		/// Rejects buildings that lack MODULAR, are tagged RESTRICT_OPEN_BY_USER, are tagged OLD
		/// unless allowed, are excluded by ID, are priced only in coins, have another level, or
		/// fall outside the four quest categories.
		/// </summary>
		protected bool ValidateBuilding(BuildingEntity entity, int playerLevel, Player player) {
			if (!entity.HasTag(GameTags.MODULAR))
				return false;
			if (entity.HasTag(GameTags.RESTRICT_OPEN_BY_USER))
				return false;
			if (!includeOld && entity.HasTag(GameTags.OLD))
				return false;
			if (excludes.TryContains(entity.ID))
				return false;
			if (BuildingCalc.OnlyCoinsPrice(entity, player))
				return false;
			// Check building relative player level
			if (entity.Level != playerLevel)
				return false;

			switch (entity.Category) {
			case BuildingClass.Living:
			case BuildingClass.Business:
			case BuildingClass.Factory:
			case BuildingClass.Recreation:
				break;
			default:
				return false;
			}

			return true;
		}
	}
}

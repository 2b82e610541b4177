/*
 * Turns the building list that ContentQuestLine hands to each subline into one construction quest
 * per eligible building. GetNextQuests walks Buildings in order. ConstructionObjectiveAction picks
 * an action from the building category. ConstructionQuestEntity then checks city room and whether
 * an equal ContentQuestID already exists, and fills in name, description, icon, a player-level
 * condition, a money reward and a single construction task.
 */
using CityBuilder.Buildings.Data;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Extensions;

namespace Brineria.Game {
	public class BuildingsQuestSubline : ContentQuestSubline {
		/// <summary>
		/// Static switch read by ConstructionObjectiveAction; while true, factory buildings not
		/// listed in QuestContractExcludeBuildings get CollectContractReward instead of Open.
		/// </summary>
		private static bool factoryContractQuests = true;
		/// <summary>
		/// Prefixed to a building ID to form a per-building description key, e.g. ID 15 gives
		/// QUEST_VIRT_GROW_CITY_15.
		/// </summary>
		protected static readonly string GrowCityPrefix = "QUEST_VIRT_GROW_CITY_";

		protected static readonly string[] LivingDescription = new[] {
			"VIRT_QUEST_MORE_LIVING_01",
			"VIRT_QUEST_MORE_LIVING_02"
		};

		protected static readonly string[] BusinessDescription = new[] {
			"VIRT_QUEST_MORE_BUSINESS_01",
			"VIRT_QUEST_MORE_BUSINESS_02"
		};

		protected static readonly string[] FactoryDescription = new[] {
			"VIRT_QUEST_MORE_FACTORY_01",
			"VIRT_QUEST_MORE_FACTORY_02"
		};

		protected static readonly string[] EcologyDescription = new[] {
			"VIRT_QUEST_MORE_ECOLOGY_01",
			"VIRT_QUEST_MORE_ECOLOGY_02"
		};

		protected static readonly string[] LaunchContractDescriptions = {
			"DESC642"
		};

		/// <summary>
		/// Reads Buildings, PlayerLevel, Player and QuestLine, which ContentQuestLine sets just
		/// before the call, and appends without clearing, so one buffer collects quests from every
		/// subline of a level.
		/// </summary>
		public override void GetNextQuests(System.Collections.Generic.List<QuestEntityHolder> buffer) {
			var constructions = Buildings;
			for (int count = constructions.Count, i = 0; i < count; i++) {
				var construction = constructions[i];
				if (construction == null)
					continue;
				var questEntity = ConstructionQuestEntity(construction);
				if (questEntity == null)
					continue;
				// Position in the sorted building list; ContentQuestLine.GetNextQuests overwrites
				// OrderID after sorting the buffer.
				questEntity.OrderID = i; //Build order
				// Every quest from this subline has priority 0, which QuestEntityHoldersComparer
				// uses only to break ties.
				buffer.Add(new QuestEntityHolder {
					questEntity = questEntity,
					orderPriority = 0
				});
			}
		}

		/// <summary>
		/// Returns null when the building should not yield a quest now or an equal quest was
		/// already generated for this player.
		/// </summary>
		private ContentQuestEntity ConstructionQuestEntity(BuildingEntity buildingEntity) {
			var action = ConstructionObjectiveAction(buildingEntity);
			var city = Player.City;
			switch (action) {
			case ConstractionAction.Build: {
				var category = WindowTools.constructions.GetCategory(buildingEntity);
				if (category == ConstructionsWindowTools.Category.Art)
					return null;
				if (!city.CanPlaceMore(buildingEntity, 1))
					return null;
				break;
			}
			case ConstractionAction.Open:
				// With no room for another copy, an Open quest is kept only if the city holds a
				// not-yet-open building of this ID; with room, Art buildings are skipped as for
				// Build. CollectContractReward has no case and passes straight through.
				if (!city.CanPlaceMore(buildingEntity, 1)) {
					var buildingID = buildingEntity.ID;
					var targetBuilding = city.Entity.GetBuilding(it => it != null && !it.IsOpen && it.BuildingID == buildingID);
					if (targetBuilding == null)
						return null;
				} else {
					var category = WindowTools.constructions.GetCategory(buildingEntity);
					if (category == ConstructionsWindowTools.Category.Art)
						return null;
				}
				break;
			}
			// The key mixes level, action, building and this subline's ID, so one building can
			// yield separate quests per level and per subline.
			var id = new ContentQuestID {
				level = PlayerLevel,
				action = (int)action,
				id = buildingEntity.ID,
				questLine = ID
			};
			if (ContentQuestLine.ExistQuest(id, Player))
				return null;
			var questEntity = new ContentQuestEntity {
				ID = id.QuestID,
				ContentId = id,
				QuestLine = QuestLine
			};
			questEntity.LazyConditions.Add(PlayerCondition.Level(PlayerLevel));
			questEntity.Name = ResolveQuestName(buildingEntity, action);
			questEntity.Description = ResolveQuestDescription(buildingEntity, action);
			questEntity.IconPath = ItemEntity.GetProfIconPath(ResolveQuestIconName(buildingEntity, action));
			// The reward is the building's money price after FixQuePasaParadox, so a price of 666
			// pays 670.
			var rewardValue = ContentQuestLine.FixQuePasaParadox(BuildingCalc.GetPrice(buildingEntity, Player, CurrencyType.Money));
			questEntity.LazyReward.Add(ProbableRewardItem.Player(GameEntity.Money, rewardValue));
			questEntity.LazyTasks.Add(new ContentQuestTaskEntity(1, questEntity) {
				Objective = new ConstructionObjective(buildingEntity.ID, action)
			});
			return questEntity;
		}

		protected string ResolveQuestName(BuildingEntity buildingEntity, ConstractionAction constructionAction) {
			switch (constructionAction) {
			case ConstractionAction.LaunchContract:
				return "HINT_LAUNCH_CONTRACT";
			case ConstractionAction.CollectContractReward:
				return "SUMMARY_INFO_TEXT3";
			}
			var category = buildingEntity.Category;
			switch (category) {
			case BuildingClass.Living: return "VIRT_QUEST_MORE_LIVING_NAME";
			case BuildingClass.Business: return "VIRT_QUEST_MORE_BUSINESS_NAME";
			case BuildingClass.Factory: return "VIRT_QUEST_MORE_FACTORY_NAME";
			case BuildingClass.Recreation: return "VIRT_QUEST_MORE_ECOLOGY_NAME";
			default: return "Quest";
			}
		}

		protected static AssetUri ResolveQuestIconName(BuildingEntity buildingEntity, ConstractionAction constructionAction) {
			var category = buildingEntity.Category;
			switch (category) {
			case BuildingClass.Living: return new AssetUri("living", "real_estate_agent");
			case BuildingClass.Business: return new AssetUri("biz", "biz_man");
			case BuildingClass.Factory:
				// Factory icons come from the first required item when GetByIndex(0) yields one,
				// else the generic worker icon.
				var c = buildingEntity.RequireItems.GetByIndex(0);
				if (c != null)
					return c.Item.GetIconPath();
				return new AssetUri("factory", "worker");

			case BuildingClass.Recreation: return new AssetUri("living", "gardner");
			}
			return new AssetUri("mayor", "major_female");
		}

		protected static string ResolveQuestDescription(BuildingEntity buildingEntity, ConstractionAction constructionAction) {
			switch (constructionAction) {
			case ConstractionAction.LaunchContract:
				return LaunchContractDescriptions.GetRandom();
			case ConstractionAction.CollectContractReward:
				return "FACTORY_COMMON";
			}
			// A per-building key wins when Lang has text for it; otherwise a key is drawn from the
			// category's array with GetRandom, and other categories give null.
			var key = GrowCityPrefix + buildingEntity.ID;
			if (Lang.GetText(key) != null)
				return key;
			var category = buildingEntity.Category;
			switch (category) {
			case BuildingClass.Living: return LivingDescription.GetRandom();
			case BuildingClass.Business: return BusinessDescription.GetRandom();
			case BuildingClass.Factory: return FactoryDescription.GetRandom();
			case BuildingClass.Recreation: return EcologyDescription.GetRandom();
			default:
				return null;
			}
		}

		/// <summary>
		/// Factories map to CollectContractReward unless the flag is off or the ID is excluded, in
		/// which case they fall through to Open. Recreation maps to Build, and every other category
		/// maps to Open.
		/// </summary>
		protected ConstractionAction ConstructionObjectiveAction(BuildingEntity buildingEntity)
		{
			var category = buildingEntity.Category;
			switch (category) {
			case BuildingClass.Factory:
				if (factoryContractQuests && !GameData.Settings.QuestContractExcludeBuildings.TryContains(buildingEntity.ID))
					return ConstractionAction.CollectContractReward;
				break;
			case BuildingClass.Recreation:
				return ConstractionAction.Build;
			}
			return ConstractionAction.Open;
		}
	}
}

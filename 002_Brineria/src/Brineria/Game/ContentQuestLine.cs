/*
 * Generates content quests level by level for a player. For each level from the lowest still held
 * by an active ID-only content quest up to the player's level, it gets a cached, sorted building
 * list and lets every subline fill a pooled buffer. It then sorts the buffer, chains the quests,
 * splits XP among them and stores them in the player's quest entities, which ExistQuest later
 * reads.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.Jobs;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game {
	public class ContentQuestLine : IHaveID, IQuestLine {
		public ContentQuestLine() { }

		/// <summary>
		/// Linear scan by ContentId equality; non-content entities are ignored.
		/// </summary>
		public static bool ExistQuest(ContentQuestID id, Player player) {
			var entities = player.Quests.QuestsEntities;
			for (int i = 0; i < entities.Count; i++) {
				var c = entities[i] as ContentQuestEntity;
				if (c != null) {
					if (c.ContentId.Equals(id))
						return true;
				}
			}
			return false;
		}

		public int ID {
			get { return 2; }
		}

		public int Priority {
			get { return ID; }
		}

		protected List<ContentQuestSubline> sublines;

		public List<ContentQuestSubline> Sublines {
			get { return sublines; }
			set { sublines = value; }
		}

		public List<ContentQuestSubline> LazySubLines {
			get { return (sublines ?? (sublines = new List<ContentQuestSubline>())); }
		}

		public IQuestBuildings Buildings { get; set; }
		public IQuestBuildingsSorter BuildingsSorter { get; set; }

		public GameSettingsEntity GameSettings { get; set; }
		public IComparer<QuestEntityHolder> QuestHolderComparer { get; set; }

		public int Minlevel { get; set; }

		/// <summary>
		/// Sublines must be set, since it is enumerated directly rather than through LazySubLines.
		/// </summary>
		public void GetNextQuests(Player player) {
			var playerLevel = player.Level;

			// Min player level
			if (playerLevel < Minlevel)
				return;

			// Finds level offset
			int minLevelOffset = playerLevel;
			// minLevelOffset ends as the lowest level among active ID-only content quests, never
			// above the player level; with none, only the player's own level is generated.
			var questList = player.Quests.ActivePlayerQuests;
			for (int i = 0; i < questList.Count; i++) {
				var playerQuest = questList[i] as ContentPlayerQuest;
				if (playerQuest == null)
					continue;
				// Ignore external quests
				if (playerQuest.QuestEntity != null)
					continue;
				int questLevel = playerQuest.QuestEntityId.level;
				// Check if previous quests exists
				if (questLevel < minLevelOffset) {
					minLevelOffset = questLevel;
				}
			}
			var buffer = ListPool<QuestEntityHolder>.Lazy.Get();
			var prevQuest = (ContentQuestEntity)null;
			var questEntities = player.Quests.QuestsEntities;
			// Start with level offset
			for (var level = minLevelOffset; level <= playerLevel; level++) {
				var order = 0;
				var buildings = GetBuildingEntities(player, level);
				foreach (var qline in Sublines) {
					qline.Buildings = buildings;
					qline.PlayerLevel = level;
					qline.Player = player;
					qline.QuestLine = this;
					// Order restarts at 0 each level, so with line ID 2 the sublines get IDs
					// 131072, 131073 and so on.
					qline.Order = (ushort) (order++);
					qline.GetNextQuests(buffer);
				}
				if (buffer.Count <= 0)
					continue;
				buffer.Sort(QuestHolderComparer);
				var count = buffer.Count;
				var nextLevelDeltaXP = GameData.DynamicConfig.player.GetNextLevelDeltaXP(level);

				// Integer split of the XP to the next level: 1000 XP over 3 quests gives 333 each
				// before FixQuePasaParadox.
				var fixedNextLevelXpDelta = FixQuePasaParadox(nextLevelDeltaXP / count);
				var orderId = 0;
				for (int i = 0; i < count; i++) {
					var questEntityHolder = buffer[i];
					var questEntity = questEntityHolder.questEntity;
					questEntity.OrderID = orderId;
					if (questEntity.Assist == null)
						questEntity.Assist = questEntity.DefaultQuestAssist();
					// orderId starts at 0 each level, so quests get OrderID 0, 1, 2 in sorted
					// order, and each one after the first in a level needs the previous one
					// completed, forming a chain.
					if (prevQuest != null) {
						if (prevQuest.ContentId.level == questEntity.ContentId.level) {
							questEntity.LazyConditions.Add(ContentQuestCondition.Complete(prevQuest));
							orderId++;
						} else//reset order counter
							orderId = 1; 
					} else orderId++;
					questEntity.LazyReward.Add(ProbableRewardItem.Player(GameEntity.XP, fixedNextLevelXpDelta));
					// Adding here is what makes ExistQuest reject these IDs on later calls.
					questEntities.Add(questEntity);
					prevQuest = questEntity;
				}
				buffer.Clear();
			}
			ListPool<QuestEntityHolder>.Lazy.Return(buffer);
		}

		/// <summary>
		/// Caches each level's sorted list until ClearCaches; the sorter reads the active player's
		/// city, so a cached list keeps the city state from its first build.
		/// </summary>
		private List<BuildingEntity> GetBuildingEntities(Player player, int playerLevel) {
			if (constructionsByLevel == null) {
				constructionsByLevel = new SortedDictionary<int, List<BuildingEntity>>();
			}
			else if (constructionsByLevel.ContainsKey(playerLevel)) {
				return constructionsByLevel[playerLevel];
			}

			var list = new List<BuildingEntity>();

			Buildings.Select(player, playerLevel, list);

			var sortedList = BuildingsSorter.OrderBy(list);

			constructionsByLevel[playerLevel] = sortedList;
			return sortedList;
		}

		protected SortedDictionary<int, List<BuildingEntity>> constructionsByLevel;

		/// <summary>
		/// Only 666, 6660, 6666, 66600, 66660 and 66666 change, to 670, 6670 or 66700; every other
		/// value returns unchanged.
		/// </summary>
		public static int FixQuePasaParadox(int value) {
			// Fix wrong quest money values
			switch (value) {
			case 666: return 670;
			case 6660:
			case 6666: return 6670;
			case 66600:
			case 66660:
			case 66666: return 66700;
			default:
				return value;
			}
		}

		public void ClearCaches() {
			if (constructionsByLevel != null) {
				constructionsByLevel.Clear();
			}
		}
	}
}

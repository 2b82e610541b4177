/*
 * Builds achievement rows from GameData.Achievements and the active player's progress, sorts them
 * with its own comparer, and passes claims to QuestService. UpdateData clears and refills the one
 * shared achievements array, so every caller rebuilds that array, GetNotCollectedAchievements
 * included.
 */
using Brineria.Data;
using Brineria.ResourceSystem;
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace Brineria.Game.UI.uGUI.Windows.Achievements
{
	public class AchievementsViewModel : IComparer<AchievementsData>
	{
		public readonly DynamicArray<AchievementsData> achievements = new DynamicArray<AchievementsData>();

		public Action<AchievementsData> onAchievementsChanged;

		public void UpdateData()
		{
			achievements.Clear();

			int index = 0;
			var e = GameData.Achievements.GetEnumerator();
			while(e.MoveNext())
			{
				var achievement = e.value;
				// After the Clear above, entries come from RequireByIndex at the running index and
				// are filled in place.
				var achievementsData = achievements.RequireByIndex(index);
				FillAchievementData(achievement, achievementsData);

				index++;
			}

			achievements.Sort(this);
		}

		public AchievementsData FillAchievementData(AchievementEntity item, AchievementsData data)
		{
			var achievementsData = GameService.ActivePlayer.achievements;
			// When the player has no next quest for this achievement, its last quest is shown
			// instead.
			var availableQuest = achievementsData.GetNextQuestEntity(item) ?? item.quests.GetLast();

			data.quest = availableQuest;
			data.achievement = item;

			data.title = TextService.GetText(availableQuest.Name);
			data.description = TextService.GetText(availableQuest.Description);

			// steps runs from the player's current level up to the achievement's max level.
			data.steps = new RangeInt32(achievementsData.GetLevel(item), achievementsData.GetMaxLevel(item));

			data.mainIcon = availableQuest.IconPath;
			data.reward = availableQuest.Reward[0].delivery;

			if(availableQuest.Tasks.Count > 0)
			{
				var questTaskEntity = availableQuest.Tasks[0] as IQuestTaskEntity;
				data.progress = new RangeInt32(0, questTaskEntity != null ? questTaskEntity.MaxSteps : 0);
			}

			var currentQuestData = achievementsData.GetQuest(availableQuest);
			if(currentQuestData != null)
			{
				var tasks = currentQuestData.GetTasks();
				if(tasks.Count > 0)
				{
					data.progress.min = tasks[0].Step;
				}
			}

			// Achieved is checked first, so a point steps range wins even when progress is also a
			// point; Ready applies only when progress alone is a point.
			if(data.steps.IsPoint)
			{
				data.state = ViewState.Achieved;
			}
			else if(data.progress.IsPoint)
			{
				data.state = ViewState.Ready;
			}
			else
			{
				data.state = ViewState.InProgress;
			}

			return data;
		}

		public void ClaimReward(AchievementsData data)
		{
			QuestService.CollectAchievement(data.quest);
			// Invoked with no null check, so a listener must already be subscribed; AchievementsUI
			// subscribes on initialize.
			onAchievementsChanged.Invoke(data);
		}

		public int Compare(AchievementsData x, AchievementsData y)
		{
			// Within the same state, zero-progress items sort after the others and tie with each
			// other.
			if(x.state == y.state)
			{
				// desambiguacion
				if(x.progress.min == 0 && y.progress.min == 0) return 0;
				if(x.progress.min == 0) return 1;
				if(y.progress.min == 0) return -1;

				// Integer division: 2 of 5 gives 0 and 5 of 5 gives 1, so 0 - 1 = -1 puts the 2 of
				// 5 entry first, and any two unfinished entries tie.
				int xVal = x.progress.min / x.progress.max;
				int yVal = y.progress.min / y.progress.max;

				return xVal - yVal;
			}

			// Across states the order is InProgress first, then Ready, then Achieved.
			if(x.state == ViewState.InProgress) return -1;
			if(y.state == ViewState.InProgress) return 1;

			if(x.state == ViewState.Achieved) return 1;
			if(y.state == ViewState.Achieved) return -1;

			return 0;
		}

		public int GetNotCollectedAchievements()
		{
			// Counts only InProgress rows, and rebuilds the shared array first.
			UpdateData();
			int count = 0;

			foreach(var item in achievements)
			{
				if(item.state == ViewState.InProgress)
				{
					count++;
				}
			}

			return count;
		}
	}

	public class AchievementsData
	{
		public IQuestEntity quest;
		public AchievementEntity achievement;

		public RangeInt32 progress;
		public RangeInt32 steps;
		public string description;
		public AssetUri mainIcon;
		public GameEntityTransfer reward;
		public string title;
		public ViewState state;
	}
}

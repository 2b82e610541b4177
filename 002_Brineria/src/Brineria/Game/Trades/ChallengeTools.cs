/*
 * Builds and maintains timed player challenges: it hands challenge generation to a per-type
 * generator, turns trade rewards and prices into challenge earn and spend events, finds which
 * challenge a reward item belongs to, and works out how long a challenge has left from its
 * Unix-time trigger. GetAvailableTaskConfigs, GenerateTaskEntity and GenerateQuestEntity can be
 * chained: pick configs the player qualifies for, size each objective to the challenge duration,
 * then wrap the task in a quest. RegenerateTask replaces a task's quest by retrying a generator
 * until QuestCanBeAdded accepts a result, optionally keeping the old reward. Pooled DynamicArray
 * buffers are taken and handed back within the methods that use them.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.Jobs;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Extensions;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Brineria.Game.Trades
{
	public class ChallengeTools
	{
		/// <summary>
		/// Probability (90%) that a produce objective is narrowed to one random concrete item
		/// instead of keeping the config's own objective.
		/// </summary>
		private const double SPECIFIC_ITEM_CHANCE = 0.9;

		protected static ChallengeTools mono;

		/// <summary>
		/// The instance is created on the first read and reused after that.
		/// </summary>
		public static ChallengeTools Mono
		{
			get { return mono ?? (mono = new ChallengeTools()); }
		}

		/// <summary>
		/// Chooses a generator by the config's type and lets it fill the buffer. Maui and Tala both
		/// go to the Maui generator. Any other type, None included, adds nothing.
		/// </summary>
		public void GenerateChallenge(
			PlayerChallenge challenge,
			DynamicArray<ContentQuestEntity> buffer)
		{
			switch (challenge.Config.type)
			{
				case ChallengeType.Maui:
					MauiChallengeTools.Mono.GenerateChallenge(challenge, buffer);
					break;
				case ChallengeType.Tala:
					MauiChallengeTools.Mono.GenerateChallenge(challenge, buffer);
					break;
				case ChallengeType.Kakamora:
					KakamoraChallengeTools.Mono.GenerateChallenge(challenge, buffer);
					break;
				case ChallengeType.OceanFest:
					OceanFestChallngeTools.Mono.GenerateChallenge(challenge, buffer);
					break;
			}
		}

		/// <summary>
		/// Earn events for the reward are emitted before spend events for the price. Each pooled
		/// array is released when its using block ends.
		/// </summary>
		public void DispatchTrade(PlayerChallenge challenge, ICommerceAgent trade)
		{
			using (var transfers = DynamicArray<GameEntityTransfer>.Get()) {
				trade.GetReward(transfers);
				DispatchEarnItems(challenge, transfers);
			}

			using (var costs = DynamicArray<GameEntityCount>.Get()) {
				trade.GetPrice(costs);
				DispatchSpendItems(challenge, costs);
			}
		}

		public void DispatchSpendItems(PlayerChallenge challenge, DynamicArray<GameEntityCount> price)
		{
			foreach (var count in price) {
				PlayerChallengeEvent.SPEND_ITEM.Emit(challenge, count);
			}
		}

		/// <summary>
		/// Only transfers whose actor is the player raise EARN_ITEM; every other transfer in the
		/// reward is skipped.
		/// </summary>
		public void DispatchEarnItems(PlayerChallenge challenge, DynamicArray<GameEntityTransfer> reward)
		{
			foreach (var transfer in reward) {
				if (!transfer.IsPlayerActor) {
					continue;
				}
				PlayerChallengeEvent.EARN_ITEM.Emit(challenge, transfer.item);
			}
		}

		public bool IsChallengeReward(GameEntity itemEntity, ChallengeType type)
		{
			return GetChallengeType(itemEntity, out var result) && result == type;
		}

		/// <summary>
		/// Linear search over every step reward of every challenge config. The first config listing
		/// the entity wins, so an item shared by two configs reports the earlier one. Null configs
		/// are skipped; with no match, type is None and the result is false.
		/// </summary>
		public bool GetChallengeType(GameEntity itemEntity, out ChallengeType type)
		{
			foreach (var challengeConfig in GameData.Challenges)
			{
				if (challengeConfig == null)
				{
					continue;
				}

				for (int i = 0; i < challengeConfig.steps.size; i++)
				{
					ChallengeStepConfig challengeStepConfig = challengeConfig.steps.array[i];
					for (int j = 0; j < challengeStepConfig.reward.Count; j++)
					{
						GameEntityChance probableRewardItem = challengeStepConfig.reward[j];
						if (probableRewardItem.entity == itemEntity)
						{
							type = challengeConfig.type;
							return true;
						}
					}
				}
			}

			type = ChallengeType.None;
			return false;
		}

		/// <summary>
		/// Returns the first UnixTime trigger's value as a game-time span. Other trigger kinds are
		/// ignored. It returns null when the config, its trigger list or any such trigger is
		/// missing.
		/// </summary>
		public TimeSpan? ChallengeStartDate(ChallengeConfig config)
		{
			if (config == null || config.gameTriggers == null)
			{
				return null;
			}

			for (int i = 0; i < config.gameTriggers.Count; i++)
			{
				GameTriggerEntity gameTrigger = config.gameTriggers[i];
				if (gameTrigger is GameTimeTriggerEntity timeTrigger && timeTrigger.type == GameTimeTriggerEntity.GameTimeTriggerType.UnixTime)
				{
					return GameTime.FromSeconds(timeTrigger.value);
				}
			}

			return null;
		}

		/// <summary>
		/// Seconds left in the challenge. Without a start trigger, this is the full configured
		/// duration. Otherwise it is start plus duration minus now, truncated and floored at zero.
		/// Example: start 1000 s, duration 600 s and now 1300 s give 300, while now 2000 s gives 0.
		/// </summary>
		public int ChallengeDuration(ChallengeConfig config)
		{
			TimeSpan? start = ChallengeStartDate(config);

			if (start == null)
			{
				return config.duration;
			}

			TimeSpan today = GameTime.UnixTime();
			TimeSpan finish = start.Value + TimeSpan.FromSeconds(config.duration);
			TimeSpan dif = finish - today;

			int duration = (int) dif.TotalSeconds;
			return duration < 0 ? 0 : duration;
		}

		/// <summary>
		/// Returns -1 when the task already has a skip timer and -2 when commerce creates no
		/// contract. Returns 0 after the contract is validated, saved, attached to the task and
		/// started.
		/// </summary>
		public int SkipTask(PlayerChallengeTask task, int duration)
		{
			if (task.SkipTimer != null)
			{
				return -1;
			}

			Player player = task.Challenge.Player;
			PlayerGameContract timer = player.Commerce.CreateGameContract(GameTime.FromSeconds(duration));

			if (timer != null)
			{
				player.Commerce.ValidateContract(timer);
				player.Commerce.SaveContract(timer);
				task.SkipTimer = timer;
				timer.Start();
				return 0;
			}

			return -2;
		}

		/// <summary>
		/// Returns -1 for a null task and -2 when the challenge's tools are not an
		/// IChallengeGenerator. Returns 1 when no acceptable quest came out of the tries, and 0
		/// when the task received a new quest.
		/// </summary>
		public int RegenerateTask(PlayerChallenge playerChallenge, PlayerChallengeTask task, int tries = 20, bool keepReward = true)
		{
			if (task == null)
			{
				return -1;
			}

			var generator = playerChallenge.Behaviour.Tools as IChallengeGenerator;
			if (generator == null)
			{
				return -2;
			}

			IQuestEntity oldQuestEntity = task.quest?.QuestEntity;
			// The old reward is copied before the task's quest is replaced, so the new quest can
			// inherit it.
			List<ProbableRewardItem> oldReward = keepReward && oldQuestEntity != null && !oldQuestEntity.Reward.IsNullOrEmpty()
				? new List<ProbableRewardItem>(oldQuestEntity.Reward)
				: null;

			var quests = DynamicArray<ContentQuestEntity>.Lazy.Get();
			// Each try asks for one quest. A rejected quest is cleared so the next try starts
			// empty, and an accepted one ends the loop while still in the buffer. When every try
			// is rejected the buffer ends empty and the result stays 1.
			for (int i = 0; i < tries; i++)
			{
				generator.GenerateQuests(playerChallenge, 1, quests);
				var questEntity = quests.size > 0 ? quests.Get(0) : null;
				if (questEntity == null)
				{
					continue;
				}

				if (QuestCanBeAdded(task.Challenge, questEntity))
				{
					break;
				}

				quests.Clear();
			}

			int result = 1;
			if (quests.size > 0)
			{
				var questData = new ContentPlayerQuest(quests.Get(0));
				questData.Initialize(playerChallenge.Player);
				task.quest = questData;

				// The old reward carries over only when the new quest entity is a QuestEntityBase.
				if (oldReward != null && questData.QuestEntity is QuestEntityBase entityBase)
				{
					entityBase.Reward = oldReward;
				}

				QuestService.Advance(InventoryAdvanceData.HaveItem(GameEntityCount.Void));
				result = 0;
			}

			DynamicArray<ContentQuestEntity>.Lazy.Return(ref quests);
			return result;
		}

		/// <summary>
		/// Rejects a quest in three cases: its first task is missing, or the progress Advance
		/// returns for the player already reaches MaxSteps (progress 5 against MaxSteps 5 is
		/// rejected), or it shares an objective entity or description with the first task of any
		/// active task's quest.
		/// </summary>
		public bool QuestCanBeAdded(PlayerChallenge challenge, ContentQuestEntity quest)
		{
			var questTask = quest.LazyTasks[0];
			if (questTask == null)
			{
				return false;
			}

			var objective = questTask.Objective;
			int progress = objective.Advance(null, challenge.Player);
			if (progress >= questTask.MaxSteps)
			{
				return false;
			}

			for (int j = 0; j < challenge.ActiveTasks.size; j++)
			{
				PlayerChallengeTask activeTask = challenge.ActiveTasks.array[j];
				var questData = activeTask.quest;
				if (questData == null)
				{
					continue;
				}

				if (questData.QuestEntity.Tasks[0] is not IQuestTaskEntity activeQuestTask)
				{
					continue;
				}

				if (objective.Entity == activeQuestTask.Objective.Entity)
				{
					return false;
				}

				if (quest.Description == questData.QuestEntity.Description)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Filters the config's tasks by the player's conditions, then draws up to count of them at
		/// random without repeats. Fewer come back when fewer pass the filter. The returned array
		/// comes from the Lazy pool and is not returned to it here.
		/// </summary>
		public DynamicArray<ChallengeTaskConfig> GetAvailableTaskConfigs(Player player, ChallengeConfig challengeConfig, int count)
		{
			var configs = DynamicArray<ChallengeTaskConfig>.Lazy.Get();
			for (int i = 0; i < challengeConfig.tasks.size; i++)
			{
				var taskConfig = challengeConfig.tasks.array[i];
				if (taskConfig.conditions.SatisfyAll(player))
				{
					configs.Add(taskConfig);
				}
			}

			var tasks = DynamicArray<ChallengeTaskConfig>.Lazy.Get();
			while (configs.size > 0 && tasks.size < count)
			{
				var taskConfig = configs.Random();
				tasks.Add(taskConfig);
				configs.Remove(taskConfig);
			}

			DynamicArray<ChallengeTaskConfig>.Lazy.Return(ref configs);
			return tasks;
		}

		/// <summary>
		/// duration is in seconds, so time is in hours, and per-hour configs multiply the drawn
		/// count by it. Money deposits scale by the square root of player level and round up to a
		/// multiple of 50: count 30 at level 16 gives 120, then 150. MaxSteps ends at least 1 after
		/// rounding up.
		/// </summary>
		public ContentQuestTaskEntity GenerateTaskEntity(int id, ChallengeTaskConfig taskConfig, float duration, Player player)
		{
			float time = duration / 3600f;

			// Сколько нужно выполнить обязательств
			RangeFloat countRange = taskConfig.count;
			float count = countRange.Lerp(Random.value);
			if (taskConfig.perHour)
			{
				count *= time;
			}

			ContentQuestTaskEntity taskEntity = new ContentQuestTaskEntity(id) {Objective = taskConfig.objective};
			if (taskConfig.objective is InventoryObjective inventoryObjective)
			{
				switch (inventoryObjective.Action)
				{
					case InventoryAction.DepositItem when inventoryObjective.Entity == GameEntity.Money:
						count *= Mathf.Sqrt(player.Level);
						count = Mathf.CeilToInt(count / 50f) * 50;
						break;

					case InventoryAction.ProduceCrop:
					case InventoryAction.ProduceItem:
					{
						// The objective becomes a random unlocked, non-tree producible item below
						// the player's level. The count becomes how many production runs fit in
						// the duration, capped at the range's min for tier 0 or below and at its
						// max otherwise. For example, 2 hours with a 600 s job gives 12, cut to a
						// max of 10.
						if (Random.value <= SPECIFIC_ITEM_CHANCE)
						{
							var availableCrops = DynamicArray<ItemEntity>.Lazy.Get();
							int resourceTypeID = inventoryObjective.Action == InventoryAction.ProduceCrop ? 2 : 3;
							AvailableItemsRequest request = new AvailableItemsRequest
							{
								player = player,
								maxLevel = player.Level - 1,
								resourceTypeId = resourceTypeID,
								checkRecept = true
							};

							CollectionItemTools.Mono.GetAvailableItems(request, availableCrops);

							var crop = availableCrops.GetRandom(it => it.ProduceJob != null && !it.ProduceJob.IsTreeJob);
							// When nothing qualifies, item 429 from game data is used. If that
							// lookup also fails, the original objective and count stay.
							if (crop == null)
							{
								crop = GameData.Items.GetByID(429);
							}

							if (crop != null)
							{
								int oneCrop = crop.ProduceDuration;
								count = time * 3600 / oneCrop;
								float max = crop.Tier <= 0 ? countRange.min : countRange.max;
								if (count > max)
								{
									count = max;
								}

								taskEntity.Objective = new InventoryObjective(crop, inventoryObjective.Action);
							}

							DynamicArray<ItemEntity>.Lazy.Return(ref availableCrops);
						}

						break;
					}

					// Picks an unlocked item of resource type 2 or 3, with the same fallback as
					// above. The count is the number of production runs that fit in the duration,
					// capped by tier: 20 for tier 0, 7, 5 and 3 for tiers 1 to 3, and 2 for any
					// other tier.
					case InventoryAction.HaveItem:
					{
						var availableItems = DynamicArray<ItemEntity>.Lazy.Get();
						AvailableItemsRequest request = new AvailableItemsRequest
						{
							player = player,
							maxLevel = player.Level - 1,
							checkRecept = true
						};

						CollectionItemTools.Mono.GetAvailableItems(request, availableItems);

						var item = availableItems.GetRandom(it => it.ResourceTypeID == 3 || it.ResourceTypeID == 2);
						if (item == null)
						{
							item = GameData.Items.GetByID(429);
						}

						if (item != null)
						{
							int oneItem = item.ProduceDuration;
							count = time * 3600 / oneItem;
							int max = item.Tier switch
							{
								0 => 20,
								1 => 7,
								2 => 5,
								3 => 3,
								_ => 2
							};

							if (count > max)
							{
								count = max;
							}

							taskEntity.Objective = InventoryObjective.HaveItem(item);
						}

						DynamicArray<ItemEntity>.Lazy.Return(ref availableItems);
						break;
					}
				}
			}

			taskEntity.MaxSteps = BRARIMEXMath.Max(1, Mathf.CeilToInt(count));
			return taskEntity;
		}

		/// <summary>
		/// Links task and quest both ways, and the task's ID serves as both the quest ID and the
		/// content action. The icon comes from the objective's entity when it has a positive ID and
		/// provides an icon; otherwise it comes from the task config.
		/// </summary>
		public ContentQuestEntity GenerateQuestEntity(ContentQuestTaskEntity task, ChallengeTaskConfig taskConfig, ChallengeConfig challengeConfig, Player player)
		{
			ContentQuestEntity entity = new ContentQuestEntity
			{
				ID = task.ID,
				ContentId = new ContentQuestID
				{
					id = challengeConfig.ID,
					action = task.ID,
					level = player.Level,
					questLine = 3,
				}
			};

			task.QuestEntity = entity;
			entity.LazyTasks.Add(task);
			entity.Name = string.Empty;
			entity.Description = task.Objective.GetSpecialTaskName();
			entity.IconPath = task.Objective.Entity.ID > 0 && task.Objective.Entity.AsObject() is IHaveIcon item ? item.GetIconPath() : taskConfig.icon;

			return entity;
		}

		/// <summary>
		/// Looks up a staff profession on the active player. With safe set, a missing one is
		/// created instead of returning null.
		/// </summary>
		public PlayerProf GetProf(int id, bool safe = false)
		{
			Player player = GameService.ActivePlayer;
			PlayerProf prof = player.Staff.GetProf(id);
			if (prof != null)
			{
				return prof;
			}

			return safe ? player.Staff.CreateProf(id) : null;
		}

		/// <summary>
		/// Checks Kakamora before OceanFest and returns the first that is active. Returns null when
		/// there is no player, no challenge collection, or neither challenge is active.
		/// </summary>
		public PlayerChallenge GetImportantChallange()
		{
			Player player = GameService.ActivePlayer;
			if (player == null)
			{
				return null;
			}

			PlayerChallenges challenges = player.Challenges;
			if (challenges == null)
			{
				return null;
			}

			var importtantChallenge = new[] { ChallengeType.Kakamora, ChallengeType.OceanFest };
			foreach (var type in importtantChallenge)
			{
				var challenge = challenges.GetChallenge(type);
				if (challenge != null && challenge.Status == ChallengeStatus.Active)
				{
					return challenge;
				}
			}

			return null;
		}
	}
}

/*
 * Builds Kakamora challenge quests and answers lookups about Kakamora reward collections and
 * chests. Quest generation asks the shared ChallengeTools for task configs. It scales each task's
 * duration and extra reward by the levels entry that matches the assigned prof's proficiency, then
 * appends the finished quests to the caller's buffer. The collection lookups scan every Kakamora
 * challenge's steps and treat each step's value as a collection ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BRARIMEX.Collections;
using Brineria;
using Brineria.Game.Trades;
using Brineria.Game.Quests;
using Brineria.Game.Jobs;

namespace Brineria.Game.Trades
{
	public class KakamoraChallengeTools : IChallangeTools, IChallengeGenerator
	{
		/// <summary>
		/// Created lazily by Mono on first access and shared after that.
		/// </summary>
		protected static KakamoraChallengeTools mono;

		public static KakamoraChallengeTools Mono
		{
			get { return mono ?? (mono = new KakamoraChallengeTools()); }
		}

		public void GenerateChallenge ( PlayerChallenge challenge, DynamicArray<ContentQuestEntity> buffer )
		{
			// Asks for three quests; fewer are added when fewer configs are available or when task
			// or quest generation returns null.
			GenerateQuests( challenge, 3, buffer );
		}

		public void GenerateQuests ( PlayerChallenge challenge, int count, DynamicArray<ContentQuestEntity> buffer )
		{
			ChallengeTools challengeTools = ChallengeTools.Mono;
			Player player = challenge.Player;

			DynamicArray<ChallengeTaskConfig> configs = challengeTools.GetAvailableTaskConfigs( player, challenge.Config, count );
			// The pooled config array is returned on both the early exit and the normal exit, so
			// any new exit path must return it as well.
			if(configs.size <= 0)
			{
				DynamicArray<ChallengeTaskConfig>.Lazy.Return( ref configs );
				return;
			}

			PlayerProf proficiency = challenge.Behaviour.GetAssignedProf( true );
			// Picks the levels entry for the assigned prof's proficiency level; when it is null,
			// tasks get a duration of 0 and no extra reward.
			ChallengeLevelsConfig authorityRank = GameBalanceTools.GetBoundedValue<ChallengeLevelsConfig>( challenge.Config.levels, proficiency.Proficiency.Level );

			for(int i=0; i<configs.size; i++)
			{
				ChallengeTaskConfig taskConfig = configs.array[i];

				int duration = authorityRank != null ? authorityRank.taskDuration : 0;
				// The config index i is passed even when earlier tasks were skipped, so each
				// generated task keeps the index of its config rather than a packed position.
				ContentQuestTaskEntity taskData = challengeTools.GenerateTaskEntity( i, taskConfig, duration, player );
				if(taskData == null)
					continue;

				ContentQuestEntity questData = challengeTools.GenerateQuestEntity( taskData, taskConfig, challenge.Config, player );
				if(questData != null)
				{
					// The rank's reward is added on top of each generated quest's own reward, not
					// shared out between the quests.
					if(authorityRank != null)
						questData.LazyReward.AddRange( authorityRank.reward );

					buffer.Add( questData );
				}

			}

			DynamicArray<ChallengeTaskConfig>.Lazy.Return( ref configs );
		}

		public ItemCollectionEntity GetRewardCollection ( ChallengeStepConfig stepConfig )
		{
			return GameData.Collections.GetByID(stepConfig.value);
		}

		public ChestEntity GetPosibleReward ( ChallengeStepConfig stepConfig )
		{
			DynamicArray<GameEntityChance> chances = stepConfig.reward;

			if(chances == null)
				return null;

			for (int i = 0; i < chances.size; i++)
			{
				GameEntityChance chance = chances.array[i];
				ItemEntity itemEntity;
				// Only the first chance whose entity is a chest item is used; later chests are
				// ignored, and null comes back when there is none.
				if(chance.entity.AsItem(out itemEntity) && itemEntity.IsChest)
				{
					return GameData.Chests.GetByKey2(chance.entity.ID);
				}
			}

			return null;
		}

		public bool IsKakamoraCollection ( ItemCollectionEntity itemCollectionEntity )
		{
			return GetKakamoraWithCollection (itemCollectionEntity) != null;
		}

		public ChallengeConfig GetKakamoraWithCollection ( ItemCollectionEntity itemCollectionEntity )
		{
			if(itemCollectionEntity == null)
				return null;

			// The first Kakamora challenge with any step whose collection is the same instance as
			// the argument wins, in the order GameData.Challenges enumerates.
			foreach (var challenge in GameData.Challenges)
			{
				if(challenge.type != ChallengeType.Kakamora)
					continue;

				DynamicArray<ChallengeStepConfig> stepsOfChallenge = challenge.steps;

				if(stepsOfChallenge == null)
					continue;

				for(int q=0; q<stepsOfChallenge.size; q++)
				{
					ChallengeStepConfig stepConfig = stepsOfChallenge.array[q];
					if(GetRewardCollection( stepConfig )==itemCollectionEntity)
						return challenge;
				}
			}

			return null;
		}
	}
}

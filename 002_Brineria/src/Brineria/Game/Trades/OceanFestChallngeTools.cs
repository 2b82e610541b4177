/*
 * Builds Ocean Fest challenge quests directly, without the shared ChallengeTools. Each quest holds
 * a single task whose objective is completing the trade job tied to the current step, plus that
 * step's reward chances as extra rewards. GetTrade maps a step to a job by offsetting its value.
 * GetUltimateReward reuses GetTrade and GetAdditionalReward to pick the entity shown as the last
 * step's final reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BRARIMEX.Collections;
using Brineria;
using Brineria.ResourceSystem;
using Brineria.Game.Trades;
using Brineria.Game.Quests;
using Brineria.Game.Jobs;

namespace Brineria.Game.Trades
{
	public class OceanFestChallngeTools : IChallangeTools, IChallengeGenerator
	{
		protected static OceanFestChallngeTools mono;

		public static OceanFestChallngeTools Mono
		{
			get { return mono ?? (mono = new OceanFestChallngeTools()); }
		}

		public void GenerateChallenge ( PlayerChallenge challenge, DynamicArray<ContentQuestEntity> buffer )
		{
			GenerateQuests( challenge, 1, buffer );
		}


		public void GenerateQuests ( PlayerChallenge challenge, int count, DynamicArray<ContentQuestEntity> buffer )
		{
			ChallengeConfig challengeConfig = challenge.Config;
			Player player = challenge.Player;

			ChallengeStepConfig stepConfig = challenge.StepConfig;
			// All count quests use the same step and so the same trade; only ID and action differ,
			// running from 0 to count-1.
			for(int i=0; i<count; i++)
			{
				JobEntity trade = GetTrade ( stepConfig );

				if(trade==null)
				{
					// A missing job is logged and skipped, so the buffer can receive fewer than
					// count quests.
					UnityEngine.Debug.LogError("Unknown trade in oceanfest config "+stepConfig.value);
					continue;
				}

				ContentQuestEntity quest = new ContentQuestEntity
				{
					ID = i,
					ContentId = new ContentQuestID
					{
						id = challengeConfig.ID,
						action = i,
						level = player.Level,
						questLine = 3,
					},
					Name = string.Empty,
					Description = string.Empty,
					IconPath = AssetUri.Empty,
				};

				ContentQuestTaskEntity task = new ContentQuestTaskEntity ( i, quest );
				task.Objective = JobObjective.CompleteTrade( trade );
				quest.LazyTasks.Add( task );

				
				GetAdditionalReward(stepConfig, quest.LazyReward);

				buffer.Add( quest );
			}
		}

		public JobEntity GetTrade ( ChallengeStepConfig stepConfig )
		{
			// Job IDs are the step value plus 10000; for example, a step value of 7 looks up job
			// 10007.
			return GameData.Jobs.GetByID( stepConfig.value + 10000 );
		}

		public void GetAdditionalReward ( ChallengeStepConfig stepConfig, IList<ProbableRewardItem> buffer )
		{
			var configReward = stepConfig.reward;
			// Appends to the buffer without clearing it first.
			for(int i = 0, count = configReward.size; i<count; i++)
			{
				GameEntityChance reward = configReward.array[i];
				buffer.Add(reward.ToProbableReward());
			}

		}

		public GameEntity GetUltimateReward ( ChallengeConfig config )
		{
			// Only the last step is considered.
			ChallengeStepConfig stepConfig = config.steps.Get(config.steps.size-1);
			if(stepConfig == null)
				return GameEntity.Void;

			JobEntity trade = GetTrade( stepConfig );
			if(trade == null)
				return GameEntity.Void;

			ProbableRewardItem ultimateReward = null;
			// A step whose job is missing yields Void above.
			for(int i=0; i<trade.reward.Count; i++)
			{
				var reward = trade.reward[i];
				// Keeps the last player-side reward whose entity type is not GENERIC, so later
				// entries override earlier ones.
				if(reward.delivery.IsPlayerActor && reward.delivery.item.entity.type != GameEntity.GENERIC)
					ultimateReward = reward;
			}

			if(ultimateReward != null)
				return ultimateReward.delivery.item.entity;

			// Step rewards are consulted only when the trade itself has no qualifying reward; the
			// pooled buffer is returned before the method exits.
			DynamicArray<ProbableRewardItem> buffer = DynamicArray<ProbableRewardItem>.Lazy.Get();
			GetAdditionalReward(stepConfig, buffer);

			for(int i=0; i<buffer.Count; i++)
			{
				var reward = buffer[i];
				if(reward.delivery.IsPlayerActor && reward.delivery.item.entity.type != GameEntity.GENERIC)
					ultimateReward = reward;
			}

			DynamicArray<ProbableRewardItem>.Lazy.Return(ref buffer);

			if(ultimateReward != null)
				return ultimateReward.delivery.item.entity;

			return GameEntity.Void;
		}
	}

}

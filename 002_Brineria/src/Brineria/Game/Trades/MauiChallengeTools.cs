/*
 * Builds Maui challenge quests from task configs supplied by the shared ChallengeTools and gives
 * every task the challenge's fixed duration. It then attaches one randomly drawn entry from the
 * current step's reward list to the quest that Peek returns from the buffer.
 */
using System;
using UnityEngine;
using BRARIMEX.Collections;
using Brineria;
using Brineria.Game.Trades;
using Brineria.Game.Quests;
using Brineria.Game.Jobs;

namespace Brineria.Game.Trades
{
	public class MauiChallengeTools : IChallangeTools, IChallengeGenerator
	{
		protected static MauiChallengeTools mono;

		public static MauiChallengeTools Mono
		{
			get { return mono ?? (mono = new MauiChallengeTools()); }
		}

		public void GenerateChallenge ( PlayerChallenge challenge, DynamicArray<ContentQuestEntity> buffer )
		{
			GenerateQuests( challenge, 3, buffer );
			// Peek reads the caller's buffer, which may already have held quests before this call.
			ContentQuestEntity lastQuest = buffer.Peek();
			if(lastQuest!=null)
			{
				ChallengeStepConfig challengeData = challenge.StepConfig;

				// One reward is drawn from the step's chances by GetRandomValue and added to that
				// single quest only.
				GameEntityChance reward = GameBalanceTools.GetRandomValue(challengeData.reward);
				lastQuest.LazyReward.Add(ProbableRewardItem.Player(reward.entity, reward.count, true));
			}

		}

		public void GenerateQuests ( PlayerChallenge challenge, int count, DynamicArray<ContentQuestEntity> buffer )
		{
			ChallengeTools challengeTools = ChallengeTools.Mono;
			Player player = challenge.Player;

			DynamicArray<ChallengeTaskConfig> configs = challengeTools.GetAvailableTaskConfigs( player, challenge.Config, count );
			if(configs.size <= 0)
			{
				// The pooled config array goes back to the pool on both exits.
				DynamicArray<ChallengeTaskConfig>.Lazy.Return( ref configs );
				return;
			}

			for(int i=0; i<configs.size; i++)
			{
				ChallengeTaskConfig taskConfig = configs.array[i];

				// Duration comes straight from the challenge config, with no proficiency-based
				// level lookup and no extra rank reward.
				ContentQuestTaskEntity taskData = challengeTools.GenerateTaskEntity( i, taskConfig, challenge.Config.duration, player );
				if(taskData == null)
					continue;

				ContentQuestEntity questData = challengeTools.GenerateQuestEntity( taskData, taskConfig, challenge.Config, player );
				if(questData != null)
				{
					buffer.Add( questData );
				}

			}

			DynamicArray<ChallengeTaskConfig>.Lazy.Return( ref configs );
		}
	}
}

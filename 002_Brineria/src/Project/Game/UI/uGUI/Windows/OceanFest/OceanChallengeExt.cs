/*
 * Extension helpers that read an ocean fest challenge's trade and per-step rewards into
 * caller-supplied DynamicArray buffers. They also pick, from a reward list, the generic entries
 * and the single main reward to display.
 */
namespace Project.Game.UI.uGUI.Windows.OceanFest
{
	using Brineria;
	using Brineria.Game;
	using Brineria.Game.Jobs;
	using Brineria.Game.Trades;
	using BRARIMEX.Collections;

	public static class OceanChallengeExt
	{
		public static JobEntity GetCurrentTrade(this PlayerChallenge challenge)
		{
			var oceanChallengeBehavior = challenge.Behaviour as OceanFestChallengeBehavior;
			// Null when the challenge's behaviour is not an OceanFestChallengeBehavior.
			return oceanChallengeBehavior != null ? oceanChallengeBehavior.GetTrade() : null;
		}

		public static DynamicArray<ProbableRewardItem> GetAllCurrentRewards(this PlayerChallenge challenge,
			DynamicArray<ProbableRewardItem> buffer)
		{
			return GetAllRewards(challenge, buffer, challenge.CurrentStep);
		}

		public static DynamicArray<ProbableRewardItem> GetAllRewards(this PlayerChallenge challenge,
			DynamicArray<ProbableRewardItem> buffer, int stepId)
		{
			// The buffer is appended to, not cleared: the step's additional rewards come first,
			// then each variant of the step's trade reward.
			ChallengeStepConfig stepConfig = challenge.Config.steps[stepId];
			OceanFestChallngeTools.Mono.GetAdditionalReward(stepConfig, buffer);

			JobEntity trade = OceanFestChallngeTools.Mono.GetTrade(stepConfig);

			foreach(ProbableRewardItem rewardVariant in trade.reward)
			{
				buffer.Add(rewardVariant);
			}

			return buffer;
		}

		public static DynamicArray<ProbableRewardItem> GetGenericRewards(this DynamicArray<ProbableRewardItem> rewards, DynamicArray<ProbableRewardItem> outBuffer)
		{
			foreach(ProbableRewardItem rewardVariant in rewards)
			{
				var entity = rewardVariant.Reward.entity;
				// Keeps only entries whose entity type is None and whose entity is not coins.
				if(entity.type == GameEntityType.None && entity != GameEntity.Coins)
				{
					outBuffer.Add(rewardVariant);
				}
			}

			return outBuffer;
		}

		public static ProbableRewardItem GetMainReward(this DynamicArray<ProbableRewardItem> rewards)
		{
			ProbableRewardItem coins = null;
			foreach(ProbableRewardItem rewardVariant in rewards)
			{
				var rewardEntity = rewardVariant.Reward;
				// The first entry with a typed entity wins outright; otherwise the last coins
				// entry seen; otherwise element 0, so the list must not be empty. For entries
				// untyped, coins, typed, the typed one is returned.
				if(rewardEntity.entity.type != GameEntityType.None)
				{
					return rewardVariant;
				}
				else if(rewardVariant.Reward.entity == GameEntity.Coins)
				{
					coins = rewardVariant;
				}
			}
			if(coins != null)
			{
				return coins;
			}

			return rewards[0];
		}
	}

}

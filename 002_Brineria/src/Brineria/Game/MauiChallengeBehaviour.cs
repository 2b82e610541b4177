namespace Brineria.Game
{
	/// <summary>
	/// The Maui challenge's rules: Progress counts the current step's advances, and a step shows
	/// its first reward.
	/// </summary>
	public abstract class MauiChallengeBehaviour : ChallengeBehaviour
	{
		public int Progress { get; set; }

		public static GameEntity GetRewardView(ChallengeStepConfig step)
		{
			if (step == null || step.reward == null || step.reward.size <= 0)
			{
				return GameEntity.Void;
			}

			return step.reward[0].entity;
		}
	}
}

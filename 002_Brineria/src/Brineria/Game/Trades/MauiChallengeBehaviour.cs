namespace Brineria.Game.Trades
{
	/// <summary>
	/// The Maui challenge's rules as its screens call them: the progress made in the current step,
	/// and the reward a step shows.
	/// </summary>
	public abstract class MauiChallengeBehaviour : ChallengeBehaviour
	{
		public abstract int Progress { get; }

		/// <summary>
		/// The step's first possible reward, or Undefined when it has none.
		/// </summary>
		public static GameEntity GetRewardView(ChallengeStepConfig step)
		{
			if (step == null || step.reward == null || step.reward.size <= 0)
				return GameEntity.Undefined;
			return step.reward.array[0].entity;
		}
	}
}

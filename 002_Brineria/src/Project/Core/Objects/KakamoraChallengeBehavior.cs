using Brineria.Game;

namespace Project.Core.Objects
{
	/// <summary>
	/// The rules of the Kakamora coconut challenge as its screens call them: the reward collection
	/// and possible chest, the token deal that opens a coconut, and collecting task and coconut
	/// rewards. Collect calls return a negative number on failure.
	/// </summary>
	public abstract class KakamoraChallengeBehavior : ChallengeBehaviour
	{
		public abstract ItemCollectionEntity GetRewardCollection();

		public abstract ChestEntity GetPosibleReward();

		public abstract ICommerceAgent GetTokenExchangeDeal();

		public abstract void CollectQuestReward(PlayerChallengeTask task);

		public abstract int CollectTokenExchangeReward(ICommerceAgent commerceAgent);
	}
}

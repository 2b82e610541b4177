using BRARIMEX.Collections;
using Brineria;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.Quests;
using Brineria.Game.Trades;
using Brineria.MVCS;

namespace Project.Core.Objects
{
	/// <summary>
	/// The rules of the Kakamora coconut challenge as its screens call them: the reward collection
	/// and possible chest, the token deal that opens a coconut, and collecting task and coconut
	/// rewards. Collect calls return a negative number on failure.
	/// </summary>
	public class KakamoraChallengeBehavior : ChallengeBehaviour
	{
		public override IChallangeTools Tools
		{
			get { return KakamoraChallengeTools.Mono; }
		}

		public ItemCollectionEntity GetRewardCollection()
		{
			return KakamoraChallengeTools.Mono.GetRewardCollection(Challenge.StepConfig);
		}

		public ChestEntity GetPosibleReward()
		{
			return KakamoraChallengeTools.Mono.GetPosibleReward(Challenge.StepConfig);
		}

		/// <summary>
		/// One token opens the step's coconut; its prize is drawn when the deal is made.
		/// </summary>
		public ICommerceAgent GetTokenExchangeDeal()
		{
			var deal = Deal.PriceOnly(new GameEntityCount(GameEntity.Item(GameConstants.KAKAMORA_TOKEN_ID), 1));
			var chest = GetPosibleReward();
			if (chest != null)
			{
				using (var prize = DynamicArray<GameEntityTransfer>.Get())
				{
					ChestTools.Mono.GetOutcome(chest, Challenge.Player.Level, Challenge.Player, prize);
					deal.Reward(prize);
				}
			}
			return deal;
		}

		/// <summary>
		/// Pays a finished task's reward and gives a new task in its place; when no other task can
		/// be given, the paid one is dropped.
		/// </summary>
		public void CollectQuestReward(PlayerChallengeTask task)
		{
			if (!task.IsComplete)
				return;
			using (var rewards = DynamicArray<GameEntityTransfer>.Get())
			{
				rewards.AddRange(task.quest.CalculateReward(Challenge.Player));
				for (int i = 0; i < rewards.size; i++)
					GameService.ActivePlayerService.Deposit(rewards.array[i], GameTransferGenesis.Reward, false);
				ChallengeTools.Mono.DispatchEarnItems(Challenge, rewards);
			}
			if (ChallengeTools.Mono.RegenerateTask(Challenge, task, 20, false) == 0)
			{
				PlayerChallengeEvent.TASK_START.Emit(new PlayerChallengeEvent(Challenge, task));
			}
			else
			{
				Challenge.ActiveTasks.Remove(task);
				ChallengeManager.Mono.Invalidate();
			}
		}

		public int CollectTokenExchangeReward(ICommerceAgent commerceAgent)
		{
			if (commerceAgent.CanWithdraw(Challenge.Player) < 0)
				return -1;
			if (commerceAgent.CanDeposit(Challenge.Player, true) < 0)
				return -2;
			using (var price = DynamicArray<GameEntityCount>.Get())
			using (var reward = DynamicArray<GameEntityTransfer>.Get())
			{
				commerceAgent.GetPrice(price);
				commerceAgent.GetReward(reward);
				GameService.ActivePlayerService.Withdraw(price);
				for (int i = 0; i < reward.size; i++)
					GameService.ActivePlayerService.Deposit(reward.array[i], GameTransferGenesis.Reward, false);
			}
			ChallengeTools.Mono.DispatchTrade(Challenge, commerceAgent);
			return 0;
		}

		public override PlayerProf GetAssignedProf(bool safe)
		{
			return ChallengeTools.Mono.GetProf(GameConstants.KAKAMORA_EVENT_PROF_ID, safe);
		}
	}
}

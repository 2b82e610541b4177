/*
 * Reads the Kakamora challenge state for its window. Invalidate resolves the active player, the
 * Kakamora challenge and its KakamoraChallengeBehavior, then refreshes the task data and the list
 * of possible extra rewards. Other members answer questions about the reward collection, the token
 * balance and the coconut opening price. Members that read Player, Challenge or Behavior require
 * an earlier Invalidate that succeeded.
 */
namespace Project.Game.UI.uGUI.Windows.Kakamora
{
	using Brineria.Game.UI.Windows.MauiChallenge;
	using Brineria.Game;
	using Project.Core.Objects;
	using BRARIMEX.Collections;
	using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;

	public class KakamoraViewModel
	{
		public Player Player { get; private set; }
		public PlayerChallenge Challenge { get; private set; }
		public KakamoraChallengeBehavior Behavior { get; private set; }
		
		public readonly DynamicArray<MauiChallengeTaskData> tasks = new DynamicArray<MauiChallengeTaskData>();
		public readonly DynamicArray<GameEntity> additionalRewards = new DynamicArray<GameEntity>();

		public Result Invalidate()
		{
			// The refresh steps run only when the player, challenge and behaviour all resolve and
			// the status is known.
			if (!IsValidEvent()) return Result.Fail;
			UpdateTasks();
			UpdateAdditionalRewards();
			return Result.Success;
		}
		
		public void UpdateTasks()
		{
			// tasks is not cleared here. RequireByIndex supplies the entry for each active task
			// index, and FillTaskView writes into it.
			for (var taskIndex = 0; taskIndex < Challenge.ActiveTasks.Count; taskIndex++)
			{
				var taskData = tasks.RequireByIndex(taskIndex);
				Challenge.FillTaskView(taskIndex, taskData);
			}
		}

		public void UpdateAdditionalRewards()
		{
			// Keeps only the entity of each visible reward and drops its count.
			additionalRewards.Clear();
			var reward = Behavior.GetPosibleReward();
			reward.visibleReward.Map(additionalRewards, count => count.entity);
		}
		
		public PlayerProf KakamoraProf => Player.Staff.GetProf(GameConstants.KAKAMORA_EVENT_PROF_ID);

		/// <summary>
		/// Returns the first price entry of the token exchange deal, or GameEntityCount.Void when
		/// the deal lists none.
		/// </summary>
		public GameEntityCount GetOpenCoconatPrice()
		{
			var prices = DynamicArray<GameEntityCount>.Lazy.Get();
			var openCoconutBuyDeal = Behavior.GetTokenExchangeDeal();
			openCoconutBuyDeal.GetPrice(prices);
			if (prices.Count > 0) return prices[0];
			return GameEntityCount.Void;
		}
		
		public int AvailableTokens => Player.GetCount(new GameEntity(5, 964));

		public bool IsReadyToCollectMainReward
		{
			get
			{
				// Ready when the reward collection's ID is among the player's full collections.
				// The pooled set is returned before the result.
				var collectionsOwned = HashSetPool<int>.Lazy.Get();
				CollectionItemTools.GetFullCollections(Player, collectionsOwned);

				var rareCollection = Behavior.GetRewardCollection();
				var isReadyToCollectCollection = collectionsOwned.Contains(rareCollection.ID);
				HashSetPool<int>.Lazy.Return(collectionsOwned);

				return isReadyToCollectCollection;
			}
		}

		/// <summary>
		/// Items still missing from the reward collection, summed over all entries. For example, if
		/// 3 items are required and 1 is owned, the result is 2. Owned copies beyond an entry's
		/// requirement are not counted.
		/// </summary>
		public int GetCollectionItemsLasts()
		{
			var needItemsToComplete = DynamicArray<GameEntityCount>.Lazy.Get();
			var rewardCollection = Behavior.GetRewardCollection();
			rewardCollection.GetPrice(needItemsToComplete);

			var itemsAvaible = 0;
			var itemsRequired = 0;
			foreach (var needItem in needItemsToComplete)
			{
				itemsRequired += needItem.count;
				itemsAvaible += System.Math.Min(needItem.entity.HaveCount(), needItem.count);
			}

			DynamicArray<GameEntityCount>.Lazy.Return(ref needItemsToComplete);

			return itemsRequired - itemsAvaible;
		}

		/// <summary>
		/// Assigns the properties step by step. If a check fails, the earlier properties keep their
		/// new values and the later ones keep the values from the previous call.
		/// </summary>
		bool IsValidEvent()
		{
			Player = Brineria.GameService.ActivePlayer;
			if(Player == null) return false;

			Challenge = Player.Challenges.Kakamora;
			if(Challenge == null) return false;

			Behavior = Challenge.Behaviour as KakamoraChallengeBehavior;
			if (Behavior == null) return false;

			// A challenge whose status is Unknown also counts as not valid.
			if (Challenge.Status == PlayerChallengeStatus.Unknown) return false;
			return true;
		}

		public bool IsRareItem(GameEntity entity)
		{
			var needItemsToComplete = DynamicArray<GameEntityCount>.Lazy.Get();
			Behavior.GetRewardCollection().GetPrice(needItemsToComplete);
			// An entity is rare if it appears in the reward collection's price list. Find returns
			// Void when no entry matches, so IsVoid means the entity is not listed.
			var isRareItem = !needItemsToComplete.Find(entityCount => entityCount.entity == entity,
				GameEntityCount.Void).IsVoid;
			DynamicArray<GameEntityCount>.Lazy.Return(ref needItemsToComplete);
			
			return isRareItem;
		}
	}
}

/*
 * Plans steps that would produce required entities and tracks how many contract queue slots each
 * player building has been given in the current plan. FindToFulfilRequirements creates one
 * fulfillment per requirement and looks up jobs that yield the entity. WorkWithRepsonse and
 * GetGameAction turn each lookup result into candidate steps, and FindBestFulfillmentSolutions
 * accepts candidates while RegisterOperation grants slots. usedSlots, the free-start set and
 * testerCommerceAgent persist across calls, so a caller that replans releases earlier steps with
 * UnregisterOperation first. The static helpers check whether a building may be built and paid for
 * with the active player's money.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria.Game.Jobs;
using Brineria.Game.Messages;
using Brineria.Game.UI.uGUI.Windows.Store;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace Brineria.Game.BehaveAutomation
{
	public class AutomationTools
	{
		/// <summary>
		/// Per-building count of queue slots granted in the current plan. RegisterOperation raises
		/// it and UnregisterOperation lowers it, never below zero.
		/// </summary>
		private Dictionary<PlayerBuilding, int> usedSlots;
		public TesterCommerceAgent testerCommerceAgent;
		/// <summary>
		/// Jobs already granted a free start in this plan. A job can be granted one only while it
		/// is absent from this set.
		/// </summary>
		protected HashSet<JobEntity> jobsThatAreAlreadyAllowed;

		public AutomationTools()
		{
			usedSlots = new Dictionary<PlayerBuilding, int>();
			jobsThatAreAlreadyAllowed = new HashSet<JobEntity>();
			testerCommerceAgent = new TesterCommerceAgent(GameService.ActivePlayer);
		}

		public void FindToFulfilRequirements(DynamicArray<GameEntityCount> requirements,
			DynamicArray<GameBehaviorActionInfo> buffer)
		{
			// fulfillments is filled index by index from requirements, so lackingResources[i] and
			// fulfillments[i] describe the same entity.
			var fulfillments = RequirementsFulfillment.Lazy.Get();

			fulfillments.Initialize(requirements);

			for (var i = 0; i < fulfillments.lackingResources.size; i++)
			{
				var gameEntityCount = fulfillments.lackingResources.array[i];
				var fulfillment = fulfillments.fulfillments.array[i];
				FillRequirementFulfillmentSolutions(gameEntityCount, fulfillment.possibleSolutions);
			}

			FindBestFulfillmentSolutions(fulfillments);

			// Only accepted steps reach the caller. The pooled object is returned afterwards, and
			// its OnReturn clears it.
			buffer.AddRange(fulfillments.fulfillments.SelectMany(x => x.selectedSolutions));
			RequirementsFulfillment.Lazy.Return(fulfillments);
		}

		/// <summary>
		/// Candidates are tried in comparer order, and each is kept only if it gets a slot. The
		/// scan for a requirement stops once it is solved. It also stops right after the first
		/// short step or open-building step, whether or not that step was accepted.
		/// </summary>
		public void FindBestFulfillmentSolutions(RequirementsFulfillment requirements)
		{
			for (var i = 0; i < requirements.fulfillments.size; i++)
			{
				var oneRequirementFulfillment = requirements.fulfillments.array[i];
				oneRequirementFulfillment.possibleSolutions.Sort(GameBehaviorActionInfoComparer.Default);

				for (var j = 0; j < oneRequirementFulfillment.possibleSolutions.size; j++)
				{
					var gameBehaviorActionInfo = oneRequirementFulfillment.possibleSolutions.array[j];
					if (RegisterOperation(gameBehaviorActionInfo))
					{
						oneRequirementFulfillment.PushSolution(gameBehaviorActionInfo);
					}

					if (oneRequirementFulfillment.Solved ||
						gameBehaviorActionInfo.type == GameBehaviorActionType.UnableToStartByResources ||
						gameBehaviorActionInfo.type == GameBehaviorActionType.OpenBuilding)
						break;
				}
			}
		}

		/// <summary>
		/// Build steps and steps without a player building are accepted without counting. Otherwise
		/// the first step on a building records one slot without reading MaxCapacity. Each later
		/// step is accepted only while the count is below contractQueue.MaxCapacity: with capacity
		/// 2, the second step raises the count to 2 and the third is refused.
		/// </summary>
		protected bool RegisterOperation(GameBehaviorActionInfo actionInfo)
		{
			if (actionInfo.type == GameBehaviorActionType.Build)
				return true;

			if (actionInfo.playerBuilding == null)
			{
				return true;
			}

			int currentCapacity;
			if (usedSlots.TryGetValue(actionInfo.playerBuilding, out currentCapacity))
			{
				var capacity = actionInfo.playerBuilding.contractQueue.MaxCapacity;
				if (capacity > currentCapacity)
				{
					usedSlots[actionInfo.playerBuilding] = currentCapacity + 1;
					return true;
				}

				return false;
			}

			usedSlots.Add(actionInfo.playerBuilding, 1);

			return true;
		}


		/// <summary>
		/// Always returns true. A building with no recorded slots is left untouched. Otherwise its
		/// count drops by one, floored at zero, and a start step also withdraws its job from the
		/// free-start set and from testerCommerceAgent, so a replan can start it again.
		/// </summary>
		public bool UnregisterOperation(GameBehaviorActionInfo actionInfo)
		{
			if (actionInfo.type == GameBehaviorActionType.Build)
				return true;

			if (actionInfo.playerBuilding == null)
			{
				return true;
			}

			int currentCapacity;

			if (usedSlots.TryGetValue(actionInfo.playerBuilding, out currentCapacity))
			{
				if (actionInfo.type == GameBehaviorActionType.StartContract)
				{
					jobsThatAreAlreadyAllowed.Remove(actionInfo.jobEntity);
					testerCommerceAgent.Remove(actionInfo.jobEntity);
				}

				var newValue = currentCapacity - 1;
				if (newValue <= 0)
				{
					newValue = 0;
				}

				usedSlots[actionInfo.playerBuilding] = newValue;
				return true;
			}

			return true;
		}

		public void FillRequirementFulfillmentSolutions(GameEntityCount gameEntityCount,
			IList<GameBehaviorActionInfo> buffer)
		{
			// The lookup asks for a single unit, so jobs yielding any amount of the entity match.
			// The full requested count is carried into the steps as actionPurpose.
			var count = new GameEntityCount(gameEntityCount.entity, 1);
			var entityTransfer = GameEntityTransfer.Player(count);

			var itemRequest = new ItemRequest();
			itemRequest.delivery = entityTransfer;
			itemRequest.findInJobs = true;
			itemRequest.mode = ItemMode.Collect;

			var buff = DynamicArray<ItemResponse>.Lazy.Get();

			CollectionItemTools.Mono.LookupItem(itemRequest, buff);

			for (int i = 0; i < buff.size; i++)
			{
				var itemResponse = buff.array[i];
				WorkWithRepsonse(gameEntityCount, buffer, itemResponse);
			}

			DynamicArray<ItemResponse>.Lazy.Return(ref buff);
		}


		/// <summary>
		/// Appends candidate steps for one lookup result: at most one build or short-of-money step,
		/// then one step per owned building for which GetGameAction succeeds.
		/// </summary>
		public void WorkWithRepsonse(GameEntityCount gameEntityCount, IList<GameBehaviorActionInfo> buffer,
			ItemResponse response)
		{
			var buildings = DynamicArray<BuildingEntity>.Lazy.Get();
			response.GetBuildings(buildings);

			var playerBuildings = DynamicArray<PlayerBuilding>.Lazy.Get();

			response.GetPlayerBuildings(playerBuildings);

			// Only when the player owns none of the matching buildings is a new one planned, using
			// the first candidate. The step that is short of resources carries the requirement as its actionPurpose.
			if (playerBuildings.size == 0 && buildings.size > 0)
			{
				var buildingEntity = buildings.array[0];

				var gameBehaviourActionInfo = GameBehaviorActionInfo.Build(buildingEntity);

				if (AllowedToBuild(gameBehaviourActionInfo))
				{
					// Receives the money shortfall if the player cannot pay for the building.
					var lackResource = new DynamicArray<GameEntityCount>();
					if (HaveResourcesToBuild(gameBehaviourActionInfo, lackResource))
					{
						buffer.Add(gameBehaviourActionInfo);
					}
					else
					{
						var lackInfo = GameBehaviorActionInfo.LackResources(buildingEntity, response.job, lackResource);
						lackInfo.actionPurpose = gameEntityCount;
						buffer.Add(lackInfo);
					}
				}
			}

			for (int i = 0; i < playerBuildings.size; i++)
			{
				var playerBuilding = playerBuildings.array[i];

				GameBehaviorActionInfo gameBehaviorActionInfo;

				var valid = GetGameAction(response.job, playerBuilding, out gameBehaviorActionInfo);

				if (valid)
				{
					gameBehaviorActionInfo.actionPurpose = gameEntityCount;
					buffer.Add(gameBehaviorActionInfo);
				}
			}

			DynamicArray<PlayerBuilding>.Lazy.Return(ref playerBuildings);
			DynamicArray<BuildingEntity>.Lazy.Return(ref buildings);
		}

		/// <summary>
		/// The checks run in order and the first match decides. Unmet job conditions return false.
		/// A construction contract gives an open step (time left 0) or a wait. A ready contract at
		/// the queue head gives a collect step, and a full queue gives a wait. A job outside its
		/// time of day gives a wait with the time until it. Otherwise the result is a start step or
		/// a short-of-resources step. Every path except the first returns true.
		/// </summary>
		public bool GetGameAction(JobEntity jobEntity, PlayerBuilding playerBuilding,
			out GameBehaviorActionInfo info)
		{
			info = new GameBehaviorActionInfo();


			var success = jobEntity.conditionEntities.SatisfyAll(GameService.ActivePlayer);

			if (!success)
			{
				return false;
			}

			if (playerBuilding.Contract != null && playerBuilding.Contract.IsConstructionContract())
			{
				if (playerBuilding.Contract.TimeLeft == 0)
				{
					info = GameBehaviorActionInfo.OpenBuilding(playerBuilding.Contract, playerBuilding, jobEntity);
					return true;
				}

				info = GameBehaviorActionInfo.WaitForConstructionToEnd(playerBuilding.Contract, playerBuilding,
					jobEntity);
				return true;
			}

			if (playerBuilding.contractQueue.HasReadyContract())
			{
				// Collecting the needed job's own contract is a different step from collecting
				// another job's contract to make room.
				var tmpJobEntity = playerBuilding.contractQueue.PeekContact.JobEntity;
				if (tmpJobEntity != null && tmpJobEntity == jobEntity)
				{
					info = GameBehaviorActionInfo.CollectNeededContract(playerBuilding.contractQueue.PeekContact);
					return true;
				}

				info = GameBehaviorActionInfo.CollectContractToStartNeeded(playerBuilding.contractQueue.PeekContact,
					playerBuilding, jobEntity);
				return true;
			}

			if (playerBuilding.contractQueue.IsFull)
			{
				var tmpJobEntity = playerBuilding.contractQueue.PeekContact.JobEntity;
				if (tmpJobEntity != null && tmpJobEntity == jobEntity)
				{
					info = GameBehaviorActionInfo.WaitForContractToCollect(playerBuilding.contractQueue.PeekContact);
					return true;
				}

				info = GameBehaviorActionInfo.WaitForContractToStartNeeded(playerBuilding.contractQueue.PeekContact,
					playerBuilding, jobEntity);
				return true;
			}

			var exist = jobEntity.CanExistByDayTime(GameService.ActivePlayer.City.LocalTimeOfDay);

			if (!exist)
			{
				// The int cast truncates the time until the job becomes available.
				var delta = (int) GameService.ActivePlayer.City.GetLocalTimeTo(jobEntity.timeOfDay);
				info = GameBehaviorActionInfo.WaitForContractToStart(playerBuilding, jobEntity, delta);
				return true;
			}

			var lackResource = new DynamicArray<GameEntityCount>();

			var canStart = CanStartWithoutPaying(jobEntity);
			// |= does not short-circuit, so testerCommerceAgent.TryAdd runs even when a free start
			// was already granted. When TryAdd fails, it is what fills lackResource.
			canStart |= testerCommerceAgent.TryAdd(jobEntity, lackResource);

			if (!canStart)
			{
				info = GameBehaviorActionInfo.LackResources(playerBuilding, jobEntity, lackResource);
				return true;
			}

			info = GameBehaviorActionInfo.StartContract(playerBuilding, jobEntity);
			return true;
		}

		/// <summary>
		/// HashSet.Add returns false for a job already present, so each job gets at most one free
		/// start until UnregisterOperation removes it. Because of &amp;&amp;, a job is added to the
		/// set only when free starts are allowed for it.
		/// </summary>
		protected bool CanStartWithoutPaying(JobEntity jobEntity)
		{
			return FieldToolManager.AllowStartJobWithoutPaying(jobEntity) && jobsThatAreAlreadyAllowed.Add(jobEntity);
		}


		public static bool AllowedToBuild(GameBehaviorActionInfo gameBehaviorActionInfo)
		{
			var buildingEntity = gameBehaviorActionInfo.buildingEntity;
			return AllowedToBuild(buildingEntity);
		}

		/// <summary>
		/// Refuses when the next building level needs a higher player level, or when the next price
		/// is zero or negative.
		/// </summary>
		public static bool AllowedToBuild(BuildingEntity buildingEntity)
		{
			var level = buildingEntity.LevelOfNextAvailable();
			if (level > GameService.ActivePlayer.Level)
			{
				return false;
			}

			var price = BuildingCalc.GetNextMoneyPrice(buildingEntity, GameService.ActivePlayer);
			if (price <= 0)
			{
				return false;
			}

			return true;
		}

		public static bool HaveResourcesToBuild(GameBehaviorActionInfo gameBehaviorActionInfo,
			DynamicArray<GameEntityCount> lack)
		{
			var buildingEntity = gameBehaviorActionInfo.buildingEntity;
			return HaveResourcesToBuild(buildingEntity, lack);
		}

		/// <summary>
		/// Example: price 500 and money 320 add Money 180 to lack and return false. A non-positive
		/// price returns false with nothing added.
		/// </summary>
		public static bool HaveResourcesToBuild(BuildingEntity buildingEntity,
			DynamicArray<GameEntityCount> lack)
		{
			var price = BuildingCalc.GetNextMoneyPrice(buildingEntity, GameService.ActivePlayer);
			if (price <= 0)
			{
				return false;
			}

			var have = GameService.ActivePlayer.Money >= price;
			if (!have)
			{
				lack.Add(new GameEntityCount(GameEntity.Money, price - GameService.ActivePlayer.Money));
				return false;
			}

			return true;
		}

		/// <summary>
		/// Same test as the overload above, without reporting the shortfall.
		/// </summary>
		public static bool HaveResourcesToBuild(
			BuildingEntity buildingEntity)
		{
			var price = BuildingCalc.GetNextMoneyPrice(buildingEntity, GameService.ActivePlayer);
			if (price <= 0)
			{
				return false;
			}

			var have = GameService.ActivePlayer.Money >= price;
			if (!have)
			{
				return false;
			}

			return true;
		}
	}
}

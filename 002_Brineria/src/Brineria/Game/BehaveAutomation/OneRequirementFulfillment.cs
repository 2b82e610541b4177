/*
 * Pooled bookkeeping that matches requirements to accepted steps. RequirementsFulfillment copies a
 * requirement list and takes one OneRequirementFulfillment from its pool per entry, at the same
 * index. Each of those holds the candidate steps for its entity, the steps accepted so far and the
 * reward counted toward the required amount. Both types clear their state in OnReturn, and their
 * Initialize methods add to that cleared state rather than resetting all of it.
 */
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;

namespace Brineria.Game.BehaveAutomation
{
	public class OneRequirementFulfillment : INativePoolObject
	{
		public static readonly NativeObjectPool<OneRequirementFulfillment> Lazy = new NativeObjectPool<OneRequirementFulfillment>();
		/// <summary>
		/// The requirement this object tracks; CountRequired reads its count.
		/// </summary>
		public GameEntityCount LackingResource { get; protected set; }

		public DynamicArray<GameBehaviorActionInfo> possibleSolutions;
		public DynamicArray<GameBehaviorActionInfo> selectedSolutions;

		public bool Solved { get; protected set; }

		public int CountRequired
		{
			get { return LackingResource.count; }
		}

		public int CountFulfilled { get; protected set; }

		static OneRequirementFulfillment()
		{
			Factory.Initialize<OneRequirementFulfillment>(() => new OneRequirementFulfillment());
		}

		public OneRequirementFulfillment()
		{
			possibleSolutions = new DynamicArray<GameBehaviorActionInfo>();
			selectedSolutions = new DynamicArray<GameBehaviorActionInfo>();
		}

		/// <summary>
		/// Solved and the arrays are not reset here. This relies on Clear having run when the
		/// object was returned to the pool.
		/// </summary>
		public void Initialize(GameEntityCount count)
		{
			LackingResource = count;
			CountFulfilled = 0;
		}

		/// <summary>
		/// Every accepted step is recorded. Contract steps add the job's reward count for the
		/// tracked entity: with Wood 10 required and a reward of 4, the third step reaches 12 and
		/// marks Solved. Build and short steps mark Solved at once, while open and
		/// construction-wait steps add nothing.
		/// </summary>
		public void PushSolution(GameBehaviorActionInfo gameBehaviorAction)
		{
			selectedSolutions.Add(gameBehaviorAction);

			switch (gameBehaviorAction.type)
			{
				case GameBehaviorActionType.CollectContract:
				case GameBehaviorActionType.WaitForContractEndToCollect:
				case GameBehaviorActionType.StartContract:
				case GameBehaviorActionType.CollectContractToStartNeeded:
				case GameBehaviorActionType.WaitToStartContract:
				case GameBehaviorActionType.WaitForContractEndToStartNeeded:
					CountFulfilled += gameBehaviorAction.jobEntity.GetRewardCount(LackingResource.entity);
					if (CountFulfilled >= LackingResource.count)
					{
						Solved = true;
					}

					break;
				case GameBehaviorActionType.Build:
					Solved = true;
					break;
				case GameBehaviorActionType.UnableToStartByResources:
					Solved = true;
					break;
			}
		}


		public void OnAcquire()
		{
		}

		public void OnReturn()
		{
			Clear();
		}

		
		/// <summary>
		/// Clear is called from OnReturn, so a pooled instance does not keep Solved and its arrays from
		/// its last use.
		/// </summary>
		protected void Clear()
		{
			Solved = false;
			possibleSolutions.TryClear();
			selectedSolutions.TryClear();
			LackingResource = new GameEntityCount();
			CountFulfilled = 0;
		}
	}

	public class RequirementsFulfillment : INativePoolObject
	{
		public static readonly NativeObjectPool<RequirementsFulfillment> Lazy = new NativeObjectPool<RequirementsFulfillment>();
		public DynamicArray<GameEntityCount> lackingResources;
		public DynamicArray<OneRequirementFulfillment> fulfillments;

		static RequirementsFulfillment()
		{
			Factory.Initialize<RequirementsFulfillment>(() => new RequirementsFulfillment());
		}

		public RequirementsFulfillment()
		{
			lackingResources = new DynamicArray<GameEntityCount>();
			neededJobs = new DynamicArray<GameBehaviorActionInfo>();
			fulfillments = new DynamicArray<OneRequirementFulfillment>();
		}

		/// <summary>
		/// Appends rather than replaces, so it expects a cleared instance from the pool. Each entry
		/// gets its own pooled OneRequirementFulfillment at the matching index.
		/// </summary>
		public void Initialize(DynamicArray<GameEntityCount> lackingResources)
		{
			this.lackingResources.AddRange(lackingResources);

			for (int i = 0; i < lackingResources.size; i++)
			{
				var lacking = lackingResources.array[i];
				var fulfillment = OneRequirementFulfillment.Lazy.Get();
				fulfillment.Initialize(lacking);
				fulfillments.Add(fulfillment);
			}
		}


		public DynamicArray<GameBehaviorActionInfo> neededJobs;

		public void OnAcquire()
		{
		}

		public void OnReturn()
		{
			Clear();
		}

		protected void Clear()
		{
			lackingResources.TryClear();
			fulfillments.TryClear();
			neededJobs.TryClear();
		}
	}
}

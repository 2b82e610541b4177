/*
 * Switches a building's boat to fishing when a fishing contract starts. Initialization reads the
 * contract's progress and requires the building's transport to exist with a view already spawned,
 * failing otherwise. While the flow runs, it holds an entry at priority -1000 in the window system
 * queue. The try/finally completes that entry once the fishing behavior has been applied, or when
 * a step throws.
 */
namespace Brineria.Game.AI
{
	using System.Collections;
	using CityBuilder.Buildings.Data;
	using Brineria.Game.Waypoints;
	using Brineria.Game.AI.Managers;
	using Brineria.Game.AI.Runtime;
	using Brineria.UI;
	using Brineria.Collections;
	using Promises;

	public class FlowFishingContractStart : FlowFocusObject
	{

		public FlowFishingContractStart(PlayerBuilding playerBuilding)
			: base(playerBuilding)
		{ }

		protected GameQueueObject queueObject;
		protected float progress;
		protected BuildingWaypoints buildingWaypoints;
		private RuntimeTransport ship;
		protected PlayerContract contract;

		public override  string GetName()
		{
			return  Names.FlowFishingContractStart;
		}

		protected override  IPromise DoInitialize()
		{
			return  TryInitialize()
				.AsPromise()
				.Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
		}

		protected IEnumerator TryInitialize()
		{
			contract = playerBuilding.Contract;
			progress = contract.GetProgress();

			buildingWaypoints = WaypointManager.Mono.GetBuildingWaypoints(placingBuilding);

			ship = NpcManager.Mono.GetRuntimeTransport(x => x.model.PlayerBuilding == playerBuilding);
			if (ship == null)
			{
				Fail("UNABLE_TO_FIND_BUILDING_TRANSPORT");
				yield break;
			}

			if (!ship.HasView)
			{
				Fail("TRANSPORT_HAS_NO_VIEW");
				yield break;
			}
		}

		protected override  void DoStart()
		{
			FlowProcess = ExecuteFlow().AsCancelable();
		}

		IEnumerator ExecuteFlow()
		{
			// Func does nothing; the entry stays queued until CompleteQueueObject completes it.
			queueObject = new GameQueueObject { Context = this, Priority = -1000, Func = x => {} };
			WindowSystem.Mono.Queue.Enqueue(queueObject);

			try
			{
				FlowState = FlowState.Running;

				// Stepped here rather than yielded, so an exception in a step leaves through the
				// finally below; the coroutine runner drops a yielded enumerator that throws.
				var steps = DoExecuteFlow();
				while (steps.MoveNext())
					yield return steps.Current;

				FlowState = FlowState.Finished;
			}
			finally
			{
				// In an iterator, the finally also runs if the enumerator is disposed while
				// suspended inside the try, so the queue entry is completed on that path too.
				CompleteQueueObject();
			}
			yield break;
		}

		IEnumerator DoExecuteFlow()
		{
			var fishingBehaviorDescription = new FishingBehaviorDescription(ship);
			var retVal = new Behavior();
			var fishingBehavior = new FishingBehavior();
			retVal.agent = fishingBehavior;
			// The tree is instantiated around the same FishingBehavior instance that is set as
			// agent, so both refer to one object.
			retVal.behaviorTree = BLBrineriaBehaviorCollection.InstantiateTree(BLBrineriaBehaviorCollection.TreeType.FishingBehavior, fishingBehavior);
			fishingBehaviorDescription.behavior = retVal;

			// The agent is initialized with the ship before its description is queued and applied
			// to the controller.
			fishingBehavior.Initialize(ship, null);
			ship.BehaviorController.SetNextBehavior(fishingBehaviorDescription);
			ship.BehaviorController.ApplyNextBehavior();

			yield return null;
		}

		private void CompleteQueueObject()
		{
			// Clearing the field makes a second call a no-op, so the entry is completed at most
			// once.
			if (queueObject == null) return;
			queueObject.Complete();
			queueObject = null;
		}
	}
}

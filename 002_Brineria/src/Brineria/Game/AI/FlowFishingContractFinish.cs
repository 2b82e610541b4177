/*
 * Puts a building's fishing boat back into the world at the end of a fishing contract.
 * Initialization waits a frame, refreshes NPC runtimes from the model and finds the transport
 * bound to this building. It spawns the transport's view if it has none, and fails if either step
 * fails. The flow then gives the boat an idling behavior with wandering travel, places it at a
 * start position, plays its idle animation and fades it in.
 */
namespace Brineria.Game.AI
{
	using System.Collections;
	using CityBuilder.Buildings.Data;
	using Brineria.Game.Waypoints;
	using Brineria.Game.AI.Managers;
	using Brineria.Game.AI.Runtime;
	using Promises;

	public class FlowFishingContractFinish : FlowFocusObject
	{
		public FlowFishingContractFinish(PlayerBuilding playerBuilding)
			: base(playerBuilding)
		{
		}

		protected BuildingWaypoints buildingWaypoints;
		private RuntimeTransport ship;
		protected PlayerContract contract;


		public override  string GetName()
		{
			return  Names.FlowFishingContractFinish;
		}

		protected override  IPromise DoInitialize()
		{
			return  TryInitialize()
				.AsPromise()
				.Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
		}

		protected IEnumerator TryInitialize()
		{
			// Defers the lookups by one frame before touching the managers.
			yield return null;

			buildingWaypoints = WaypointManager.Mono.GetBuildingWaypoints(placingBuilding);
			// Refreshed first so the transport search below sees runtimes that match the current
			// model.
			NpcManager.Mono.UpdateRuntimeFromModel();
			ship = NpcManager.Mono.GetRuntimeTransport(x => x.model.PlayerBuilding == playerBuilding);
			if (ship == null)
			{
				Fail("UNABLE_TO_FIND_BUILDING_TRANSPORT");
				yield break;
			}

			if (!ship.HasView)
			{
				int result = ship.TrySpawnView();
				// A negative result from TrySpawnView counts as failure; zero and above count as
				// spawned.
				if (result < 0)
				{
					Fail("UNABLE_TO_SPAWN_TRANSPORT_VIEW");
					yield break;
				}
			}
			yield break;
		}

		protected override  void DoStart()
		{
			FlowProcess = ExecuteFlow().AsCancelable();
		}

		IEnumerator ExecuteFlow()
		{
			FlowState = FlowState.Running;

			AutonomousBehaviorDescription description = new AutonomousBehaviorDescription(ship);
			description.behaviorSettings = AutonomyFactory.Behavior.IdlingBoat();
			description.travelSettings = AutonomyFactory.Traveling.WanderingProfessional();
			description.behavior = AutonomyBehaviorFactory.GetBehavior(description, ship);

			description.SetBehavior(description.behavior);

			ship.BehaviorController.SetNextBehavior(description);
			// The start position is set from the description after it is queued and before it is
			// applied.
			npcCityManager.SetStartPosition(ship, description);
			ship.BehaviorController.ApplyNextBehavior();

			ship.animationPlayer.Play("idle", "idle").AsPromise();

			// Alpha is first set to 0 with a zero second argument and then faded to 1, so the boat
			// appears gradually.
			AlphaComponent.Require(ship.GameObject).FadeTo(0f, 0f);
			AlphaComponent.Require(ship.GameObject).FadeTo(1f, 1f);

			FlowState = FlowState.Finished;
			yield break;
		}
	}
}

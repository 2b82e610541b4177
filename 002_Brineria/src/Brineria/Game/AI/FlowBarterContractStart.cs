/*
 * Focus flow that sends a building's visible transport off on its barter contract. Initialization
 * needs the building's waypoints, a boat-layer waypoint tagged as contract destination and a
 * transport that has a view. Running it hands the transport a contract-driven behaviour, drives
 * its nav mesh agent toward that waypoint, then fades and despawns it partway there; getting focus
 * opens the contract window for the building.
 */
using System.Collections;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria.Collections;
using Brineria.UI;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Waypoints;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Extensions;
using Brineria.Game.UI;
using Promises;
using UnityEngine;
using BuildingEntity = Brineria.Game.BuildingEntity;
using BRARIMEX;

namespace Brineria.Game.AI
{
	public class FlowBarterContractStart : FlowFocusObject
	{
		protected GameQueueObject queueObject;
		protected float progress;
		protected BuildingWaypoints buildingWaypoints;
		private RuntimeTransport ship;
		protected PlayerContract contract;
		protected Waypoint wp;

		public FlowBarterContractStart(PlayerBuilding playerBuilding) : base(playerBuilding)
		{

		}

		public override string GetName()
		{
			return Names.FlowBarterContractStart;
		}

		protected override IPromise DoInitialize()
		{
			return TryInitialize().AsPromise().Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
		}

		protected IEnumerator TryInitialize()
		{
			contract = playerBuilding.Contract;
			progress = contract.GetProgress();
			// Waypoints are read synchronously here, so a building whose waypoints are not
			// available fails at once.
			buildingWaypoints = WaypointManager.Mono.GetBuildingWaypoints(placingBuilding);
			if (buildingWaypoints == null)
			{
				Fail("BUILDING_DONT_HAVE_WAYPOINTS");
				yield break;
			}
			wp = buildingWaypoints.GetWaypoint(WaypointsLayerCode.Boat, x => x.HasTag(GameTags.CONTRACT_DESTINATION));
			if (wp == null)
			{
				Fail("UNABLE_TO_FIND_CONTRACT_WAYPOINT");
				yield break;
			}
			ship = Brineria.Game.AI.Managers.NpcManager.Mono.GetRuntimeTransport(x => x.model.PlayerBuilding == playerBuilding);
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

		protected override void DoStart()
		{
			FlowProcess = ExecuteFlow().AsCancelable();
		}

		private IEnumerator ExecuteFlow()
		{
			queueObject = new GameQueueObject
			{
				Context = this,
				Priority = -1000,
				Func = a => { }
			};
			Brineria.UI.WindowSystem.Mono.Queue.Enqueue(queueObject);
			FlowState = FlowState.Running;
			// The sailing coroutine is started as a promise and not awaited, so the flow is marked
			// finished and its queue entry completed in the same step while the boat keeps moving.
			DoExecuteFlow().AsPromise();
			FlowState = FlowState.Finished;
			CompleteQueueObject();
			yield break;
		}

		private IEnumerator DoExecuteFlow()
		{
			var fakeFlowBeg = new FakeFlowBehaviorDescription(contract);
			ship.BehaviorController.SetNextBehavior(fakeFlowBeg);
			ship.BehaviorController.ApplyNextBehavior();
			ship.navMeshAgent.enabled = true;
			// Speed comes from the outfit's walk speed.
			ship.navMeshAgent.speed = ship.npcViewSettings.outfitEntity.walkSpeed;
			ship.navMeshAgent.SetDestination(wp.position);
			// remainingDistance is only meaningful once the path has been computed.
			while (ship.navMeshAgent.pathPending)
			{
				yield return null;
			}
			var distance = (ship.GameObject.transform.position - wp.position).magnitude;
			// Fading starts when the remaining path is at most 40% of the starting straight-line
			// distance: from 50 units away, at 20 units or less.
			var needed = 0.4f * distance;
			while (ship.navMeshAgent.remainingDistance > needed)
			{
				yield return null;
			}
			// Despawning is passed as the fade's callback rather than called directly.
			AlphaComponent.Require(ship.GameObject).FadeTo(0f, 1f, () => ship.TryDespawnView());
		}

		protected override void DoGetFocus()
		{
			base.DoGetFocus();
			var window = WindowService.ContractWindow;
			window.Data.Construction = placingBuilding.PlayerBuildingEntity;
			// The window is attached under the focus context key before opening, tying it to this
			// flow's focus.
			FocusService.Mono.UI.Attach(FocusService.ContextWindowKey, window);
			window.Open(true);
		}

		private void CompleteQueueObject()
		{
			if (queueObject == null)
			{
				return;
			}
			queueObject.Complete();
			queueObject = null;
		}
	}
}

/*
 * Focus flow that brings a building's transport back into view when its barter contract finishes.
 * Initialization waits for the building's waypoints, then needs a spawn waypoint on the boat layer
 * and a transport bound to the building with no view yet, failing with a reason code otherwise.
 * Running it spawns the view, gives it idle-boat behaviour with wandering travel, places it at its
 * start and fades it in while a queue object is held.
 */
using System;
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
	public class FlowBarterContractFinish : FlowFocusObject
	{
		protected GameQueueObject queueObject;
		protected float progress;
		protected BuildingWaypoints buildingWaypoints;
		private RuntimeTransport ship;
		protected PlayerContract contract;
		protected Waypoint wp;

		public FlowBarterContractFinish(PlayerBuilding playerBuilding) : base(playerBuilding)
		{

		}

		public override string GetName()
		{
			return Names.FlowBarterContractFinish;
		}

		protected override IPromise DoInitialize()
		{
			return TryInitialize().AsPromise().Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
		}

		protected IEnumerator TryInitialize()
		{
			contract = playerBuilding.Contract;
			progress = contract.GetProgress();
			// Waypoints arrive through a promise, so the coroutine waits on it and the Tap
			// callback stores the result before the null check.
			yield return BRARIMEX.Promise.Yield(WaypointManager.Mono.GetWaypoints(placingBuilding).Tap(x => buildingWaypoints = x));
			if (buildingWaypoints == null)
			{
				Fail("BUILDING_WAYPOINTS_NOT_READY");
				yield break;
			}
			wp = buildingWaypoints.GetWaypoint(WaypointsLayerCode.Boat, x => x.IsSpawn);
			if (wp == null)
			{
				Fail("UNABLE_TO_FIND_SPAWN_WAYPOINT");
				yield break;
			}
			ship = Brineria.Game.AI.Managers.NpcManager.Mono.GetRuntimeTransport(x => x.model.PlayerBuilding == playerBuilding);
			if (ship == null)
			{
				Fail("UNABLE_TO_FIND_BUILDING_TRANSPORT");
				yield break;
			}
			// A transport already shown is rejected, since this flow spawns the view itself.
			if (ship.HasView)
			{
				Fail("TRANSPORT_ALREADY_HAS_VIEW");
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
			yield return DoExecuteFlow();
			FlowState = FlowState.Finished;
			CompleteQueueObject();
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

		private IEnumerator DoExecuteFlow()
		{
			var trySpawnView = ship.TrySpawnView();
			// A negative result means no view was spawned; the flow then finishes without setting
			// any behaviour.
			if (trySpawnView < 0)
			{
				yield break;
			}
			var description = new AutonomousBehaviorDescription(ship);
			description.behaviorSettings = AutonomyFactory.Behavior.IdlingBoat();
			description.travelSettings = AutonomyFactory.Traveling.WanderingProfessional();
			description.behavior = AutonomyBehaviorFactory.GetBehavior(description, ship);
			description.SetBehavior(description.behavior);
			ship.BehaviorController.SetNextBehavior(description);
			// The next behaviour is set, the start position chosen from it, and only then applied,
			// so the boat begins where that behaviour expects.
			npcCityManager.SetStartPosition(ship, description);
			ship.BehaviorController.ApplyNextBehavior();
			// Alpha is forced to zero first so the following fade starts from invisible.
			AlphaComponent.Require(ship.GameObject).FadeTo(0f, 0f);
			AlphaComponent.Require(ship.GameObject).FadeTo(1f, 1f);
			yield return null;
		}
	}
}

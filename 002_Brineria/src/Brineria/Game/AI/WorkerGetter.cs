/*
 * Finds a worker for a building and reports it through a promise. The Get coroutine first reuses a
 * runtime worker already occupying the building; otherwise it acquires a free staff worker, spawns
 * its view and plays its disappearing animation. The public methods then assign the building and
 * resolve, or reject with the unable-to-get-worker message when Get produced no worker.
 */
using System.Collections;
using Promises;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI;
using Brineria.Game.Waypoints;
using Brineria.UI.uGUI;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using CityBuilder.Buildings.Data;

namespace Brineria.Game.AI
{
	public class WorkerGetter
	{
		public const string UNABLE_TO_GET_WORKER = "Unable to get worker";

		public RuntimeWorker worker;

		protected IPlacingBuilding placingBuilding;
		protected PlayerBuilding playerBuilding;

		/// <summary>
		/// True only when Get found a worker already assigned to this building.
		/// </summary>
		public bool alreadyThere;
		
		public IPromise<RuntimeWorker> GetWorkerForBuilding(PlayerBuilding playerBuilding)
		{
			this.playerBuilding = playerBuilding;

			var promise = new Deferred<RuntimeWorker>();

			Get().AsPromise().Done(() =>
			{
				if(worker == null)
				{
					promise.Reject("Unable to get worker");
					return;
				}

				worker.DespawningProcess.TryCancel();
				worker.model.OccupiedBuilding = playerBuilding;
				promise.Resolve(worker);
			});

			return promise;
		}

		public IPromise<RuntimeWorker> GetWorkerForBuildingAndArrive(PlayerBuilding playerBuilding, System.Func<Vector3?> lookAt)
		{
			this.playerBuilding = playerBuilding;
			placingBuilding = UIBuildingControl.ByEntity(playerBuilding).BuildingObject;
			
			var promise = new Deferred<RuntimeWorker>();
			
			Get().AsPromise().Done(() =>
			                       {
				if(worker == null)
				{
					promise.Reject("Unable to get worker");
					return;
				}

				if(worker.HasView)
				{
					worker.DespawningProcess.TryCancel();
					// With a view, the worker is shown again at the building's interaction
					// waypoint, with lookAt passed along. The promise resolves when that waypoint
					// chain is done.
					AITools.WorkerInteractionWaypoint(playerBuilding).Tap((wp) =>
					{
						// A worker already occupying this building, which is the alreadyThere
						// case, is not shown again.
						if(worker.model.OccupiedBuilding == playerBuilding)
							return;
						
						worker.model.OccupiedBuilding = playerBuilding;
						AITools.HumanAppears(worker.humanoid, () => wp.position, lookAt);
					}).Done(() =>
					{
						promise.Resolve(worker);
					});
				}
				else
				{
					worker.model.OccupiedBuilding = playerBuilding;
					promise.Resolve(worker);
				}
			});			
			
			return promise;
		}

		/// <summary>
		/// Leaves worker null on each path that finds none, and the callers turn that into a
		/// rejection. A worker acquired from staff whose view fails to spawn stays non-null and is
		/// resolved.
		/// </summary>
		protected IEnumerator Get()
		{
			var npcManager = Services.Get<NpcManager>();
			
			// Compares against playerBuilding, so that field must be set before Get runs, as both
			// public methods do.
			worker = npcManager.GetWorker(item => item.model.OccupiedBuilding == playerBuilding);
			
			alreadyThere = false;
			if(worker != null)
			{
				alreadyThere = true;
				yield break;
			}
			
			var player = GameService.ActivePlayer;
			var freeWorker = player.Staff.AcquireFreeWorker();
			if(freeWorker == null)
			{
				yield break;
			}

			// Refreshes the runtime workers from the model so the newly acquired worker can be
			// looked up.
			npcManager.UpdateRuntimeFromModel();
			worker = npcManager.GetWorker(freeWorker);
			if(worker == null)
			{
				yield break;
			}
			
			worker.TrySpawnView();
			if(!worker.HasView)
			{
				yield break;
			}

			worker.SetFlow(null);
			
			var workerOccupiedCurrent = worker.model.OccupiedBuilding;

			var humanoid = worker.humanoid;

			if(humanoid.Bubble != null) 
			{
				humanoid.Bubble.Close(true, x => x.Dispose());
			}

			if(workerOccupiedCurrent != null)
			{				
				var uiBuildingControl = UIBuildingControl.ByEntity(workerOccupiedCurrent);
				if(uiBuildingControl != null)
				{
					// Turns the worker to the horizontal rotation of its current building before
					// it disappears.
					humanoid.SetHorizontalEulerRot(uiBuildingControl.BuildingWrapper.RootGameObject.transform.eulerAngles);
				}
			}
			
			yield return humanoid.HumanDisappears();
		}
	}
}

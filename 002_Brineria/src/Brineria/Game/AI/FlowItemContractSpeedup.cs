/*
 * Plays a short hand-over scene for a building with a contract: a worker is fetched and walked to
 * the professional's interaction waypoint, then passes a "dollar3d" object. It passes it toward
 * the building when the professional works indoors, or to the professional, who then plays its
 * outdoor work animation. Afterwards the worker is freed, any active FlowItemContractStart is
 * allowed to finish, and the flow is marked finished but waits until the contract view is ready
 * before collecting money. Focus switches the finder to the work-execution layout and adds UI,
 * clock and repulsion blockers, which losing focus removes.
 */
using System;
using System.Collections;
using CityBuilder.Buildings.Data;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.UI.uGUI;
using Brineria.UI;
using Promises;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.AI
{
	public class FlowItemContractSpeedup : FlowFocusObject
	{
		public NPCHumanoid workerView;
		public NPCHumanoid professionalView;
		/// <summary>
		/// Cached at initialization; Flow uses it to pick between the two hand-over branches.
		/// </summary>
		protected bool requiresOutdoorProfessional;

		private RuntimeProfessional professional;

		public FlowItemContractSpeedup(PlayerBuilding playerBuilding) : base(playerBuilding)
		{
		}

		public override string GetName()
		{
			return "FlowItemContractSpeedup";
		}

		protected override IPromise DoInitialize()
		{
			return TryInitialize()
				.AsPromise()
				.Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
		}

		protected IEnumerator TryInitialize()
		{
			requiresOutdoorProfessional = AITools.RequiresStaticProfessional(playerBuilding);

			// The contract is initialized before the waypoint lookup, so this happens even if
			// initialization then fails.
			ContractService.InitContract(playerBuilding);
			yield return
				AITools.WorkerInteractionWaypoint(playerBuilding).Then(waypoint => workerWaypoint = waypoint);
			yield return
				AITools.ProfessionalInteractionWaypoint(playerBuilding)
					.Then(waypoint => professionalWaypoint = waypoint);

			// Only the worker waypoint is required in every case; the professional and entrance
			// waypoints are checked only for professionals that are not static.
			if (workerWaypoint == null)
			{
				Fail(FAILED_WAYPOINT_INITIALIZATION);
				yield break;
			}

			if (!AITools.RequiresStaticProfessional(playerBuilding))
			{
				yield return
					AITools.MainEntranceWaypoint(playerBuilding).Then(waypoint => entranceWaypoint = waypoint);

				if (professionalWaypoint == null || entranceWaypoint == null)
				{
					Fail(FAILED_WAYPOINT_INITIALIZATION);
					yield break;
				}
			}
		}

		protected override void DoStart()
		{
			base.DoStart();
			FlowProcess = Flow().AsCancelable();
		}

		protected IEnumerator Flow()
		{
			FlowState = FlowState.Running;
			var contract = playerBuilding.Contract;

			workerView = null;
			var workerGetter = new WorkerGetter();
			RuntimeWorker worker = null;
			// The worker is walked to the professional's interaction waypoint rather than its own.
			yield return BRARIMEX.Promise.Yield(workerGetter.GetWorkerForBuildingAndArrive(playerBuilding, () => professionalWaypoint.position)
				.Tap(x => worker = x));

			if (worker == null)
			{
				Fail(UNABLE_TO_GET_WORKER);
				yield break;
			}

			worker.TrySpawnView();
			if (!worker.HasView)
			{
				Fail(UNABLE_TO_GET_WORKER);
				yield break;
			}

			workerView = worker.humanoid;
			if (workerView == null)
			{
				Fail(UNABLE_TO_GET_WORKER);
				yield break;
			}

			worker.SetFlow(this);
			workerView.Bubble.Close(true, x => x.Dispose());

			var placing = UIBuildingControl.ByEntity(playerBuilding).BuildingObject;
			// If the building's current focus flow is a FlowItemContractStart, its look-at is
			// disposed so it no longer steers the worker.
			var currentFlow = placing.FlowFocusObject as FlowItemContractStart;
			currentFlow? .LookAtDisposable.TryDispose();

			professional = npcManager.GetProfessionalForBuilding(playerBuilding);
			if (professional == null)
			{
				Fail(UNABLE_TO_GET_PROFESSIONAL);
				yield break;
			}
			professional.TrySpawnView();

			professionalView = professional.humanoid;
			if (professionalView == null)
			{
				Fail(UNABLE_TO_GET_PROFESSIONAL);
				yield break;
			}

			professional.SetFlow(this);
			// professionalView is non-null here, so this branch runs exactly when the professional
			// is not outdoor. The worker faces a point 5 units above the building centre and
			// passes the object there, and the icon click fires 1.3 seconds in while the pass is
			// still running.
			if (!requiresOutdoorProfessional || requiresOutdoorProfessional && professionalView == null)
			{
				Func<Vector3?> targetTransform =
					() => placing.BuildingMovementResult.CenterPoint + Vector3.up*5;
				yield return AITools.HorizontalLookAt(workerView, targetTransform, 0.3f);

				var passObjectPromise = AITools.PassObject(workerView, targetTransform, "dollar3d").AsPromise();
				yield return new WaitForSeconds(1.3f);
				placing.BuildingIconManager.OnClickRoutine().AsPromise();
				yield return passObjectPromise;
			}
			else
			{
				yield return
					AITools.HorizontalLookAt(workerView, () => professionalView.transform.position, 0.3f);
				AITools.HorizontalLookAt(professionalView, () => workerView.transform.position, 0.3f);

				yield return AITools.PassObject(workerView, professionalView, "dollar3d");
				AITools.SetHorizontalEulerRot(professionalView, professionalWaypoint.rotation.eulerAngles);
				// Forces the next outdoorwork clip to one tagged with this building's ID.
				professional.animationPlayer.ForceNext("outdoorwork", x => x.tag == playerBuilding.BuildingID.ToString());
				professionalView.PlayAnimation("outdoorwork", "idle");
			}
			worker.model.Status = OccupationStatus.Free;

			var workerStartsContract = placing.FlowFocusObject as FlowItemContractStart;
			if (workerStartsContract != null)
			{
				workerStartsContract.CanFinish = true;
			}
			// The flow counts as finished before the loop below, which polls once per frame until
			// the contract view is ready.
			FlowState = FlowState.Finished;

			while (!contract.view.IsReadyView)
			{
				yield return null;
			}
			placing.BuildingIconManager.CollectMoney(false);
		}

		protected override void DoGetFocus()
		{
			base.DoGetFocus();

			// Opening the finder in the work-execution layout replaces the find-items context
			// window closed next.
			var finder = WindowService.FinderController;
			finder.Layout = uGUIFinderController.LayoutType.WorkExecution;
			finder.Open(true);

			AITools.CloseFindItemsContextWindow();
			CreateBlockUI();
			CreateBlockClocks();
			CreateRepulsionArea();
		}

		protected override void DoLoseFocus()
		{
			base.DoLoseFocus();
			if (!SoftFocusLose)
			{
				AITools.OpenFindItemsContextWindow();
			}
			RemoveBlockUI();
			RemoveBlockClocks();
			RemoveRepulsionArea();
		}
	}
}

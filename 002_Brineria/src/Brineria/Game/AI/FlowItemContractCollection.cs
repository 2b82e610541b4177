/*
 * Plays out the hand-over of a building's contract production item between a worker and a
 * professional, then credits the player with one unit of that item. A worker is fetched and
 * brought to the building. A professional is taken either in place or teleported to a spawn or
 * entrance waypoint and run in. After the pass, both NPCs turn and cheer, the worker is freed, and
 * a non-static professional runs out and despawns. A need-item bubble may then appear, and the
 * contract queue is dequeued. flowProgress marks the phase for DoGetFocus, and flowLogicFinished
 * lets DoLoseFocus decide whether the worker disappears or stays for a follow-up flow.
 */
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Collections;
using Brineria.Data;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Promises;
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Unity;
using BRARIMEX.Utility;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using S = Brineria.GameService;
using UI = UnityEngine.UI;
using View = Brineria.Game.UI.View;
using Brineria.Game;

namespace Brineria.Game.AI
{
	public class FlowItemContractCollection : FlowFocusObject
	{
		public NPCHumanoid workerView;

		public NPCHumanoid professionalView;

		public FlowProgress flowProgress;

		/// <summary>
		/// Captured once in the constructor and passed to PassItem; the deposit later re-reads the
		/// contract instead of using this field.
		/// </summary>
		public ItemEntity item;

		private RuntimeWorker worker;

		/// <summary>
		/// Set only at the very end of Flow; DoLoseFocus checks it before sending the worker away.
		/// </summary>
		protected bool flowLogicFinished;

		private RuntimeProfessional professional;

		public FlowItemContractCollection(PlayerBuilding playerBuilding)
			: base(playerBuilding)
		{
			// Requires playerBuilding.Contract to be non-null at construction, otherwise this
			// dereference throws NullReferenceException.
			item = playerBuilding.Contract.ProductionItem;
		}

		public override string GetName()
		{
			return "FlowItemContractCollection";
		}

		protected override IPromise DoInitialize()
		{
			return TryInitialize().AsPromise().Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
		}

		/// <summary>
		/// The worker waypoint is required in every case. The professional waypoint and the spawn
		/// entrance are required only when the professional is not static.
		/// </summary>
		protected IEnumerator TryInitialize()
		{
			yield return AITools.WorkerInteractionWaypoint(playerBuilding).Then((Waypoint waypoint) => workerWaypoint = waypoint);
			yield return AITools.ProfessionalInteractionWaypoint(playerBuilding).Then((Waypoint waypoint) => professionalWaypoint = waypoint);
			if (workerWaypoint == null)
			{
				Fail(FAILED_WAYPOINT_INITIALIZATION);
				yield break;
			}
			if (AITools.RequiresStaticProfessional(playerBuilding))
			{
				yield break;
			}
			yield return AITools.ProfessionalSpawnWaypoint(playerBuilding).Then((Waypoint waypoint) => entranceWaypoint = waypoint);
			if (professionalWaypoint == null || entranceWaypoint == null)
			{
				Fail(FAILED_WAYPOINT_INITIALIZATION);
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
			flowProgress = FlowProgress.GetNpcs;
			WorkerGetter workerGetter = new WorkerGetter();
			// Waits for the worker to be found and to arrive at the professional waypoint; Tap
			// stores the result, and a null result fails the flow below.
			yield return BRARIMEX.Promise.Yield(workerGetter.GetWorkerForBuildingAndArrive(playerBuilding, () => professionalWaypoint.position).Tap(delegate(RuntimeWorker x)
			{
				worker = x;
			}));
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
			// Marked Busy here and set back to Free only after a successful hand-over.
			worker.model.Status = OccupationStatus.Busy;
			// With visuals stopped, the camera focus and follow lock are skipped entirely.
			if (!VisualsStopped)
			{
				IEnumerator functor = FocusBuildingWaypoints(playerBuilding);
				LockFollow(45f);
				yield return functor;
			}
			// Both branches fetch and attach the professional the same way; only the non-static
			// branch also brings the professional in from outside.
			if (AITools.RequiresStaticProfessional(playerBuilding))
			{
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
			}
			else
			{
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
				// Prefers spawnWaypoint when it is set and falls back to the entrance waypoint.
				yield return AITools.HardTeleport(professionalView, spawnWaypoint ?? entranceWaypoint, delegate
				{
					return camera.transform.position;
				});
				professionalView.PlayAnimation("run");
				// The fade runs from 0 to 1 here; the exit later reverses it from 1 to 0.
				AlphaComponent.Fade(professionalView.TryGameObject(), 0f, 1f, 1f);
				yield return professional.engine.RunToWaypointNew(professionalWaypoint);
				professionalView.PlayAnimation("idle");
				// Not awaited, so the professional's turn overlaps the worker's turn below.
				AITools.HorizontalLookAt(professionalView, () => workerWaypoint.position);
			}
			yield return AITools.HorizontalLookAt(workerView, () => professionalWaypoint.position);
			flowProgress = FlowProgress.PassItems;
			yield return AITools.PassItem(professionalView, workerView, item);
			// Deposits one unit of the contract's production item as a Contract transfer, and is
			// skipped if the contract or its item is gone by now.
			if (playerBuilding.Contract != null && playerBuilding.Contract.ProductionItem != null)
			{
				DropContent dropContent = new DropContent();
				dropContent.Type = DropType.Item;
				dropContent.ItemID = playerBuilding.Contract.ProductionItem.ID;
				dropContent.Count = 1;
				GameEntityTransfer content = dropContent;
				GameService.Active.PlayerService.Deposit(content, GameTransferGenesis.Contract, false);
			}
			// Only a non-static professional turns to the camera, but both NPCs play "yeah" in the
			// next parallel batch.
			parallel.Add(AITools.HorizontalLookAt(workerView, () => camera.transform.position));
			if (!AITools.RequiresStaticProfessional(playerBuilding))
			{
				parallel.Add(AITools.HorizontalLookAt(professionalView, () => camera.transform.position));
			}
			yield return parallel.WaitForAll();
			parallel.Add(professionalView.PlayAnimation("yeah"));
			parallel.Add(workerView.PlayAnimation("yeah"));
			yield return parallel.WaitForAll();
			flowProgress = FlowProgress.Finish;
			FlowState = FlowState.Finished;
			worker.model.Status = OccupationStatus.Free;
			workerView.OccupiedBuilding = null;
			if (!AITools.RequiresStaticProfessional(playerBuilding))
			{
				professionalView.PlayAnimation("run");
				AlphaComponent.Fade(professionalView.TryGameObject(), 1f, 0f, 1f);
				// The exit run is not awaited; the view is despawned in Tap once the run resolves.
				professional.engine.RunToWaypointNew(entranceWaypoint).Tap(delegate(NPCHumanoid prof)
				{
					professional.TryDespawnView();
				});
			}
			BuildingOpeningFlow flow = BuildingOpeningFlowService.Mono;
			// A missing opening flow is only logged, and the flow still goes on to dequeue the
			// contract.
			if (flow.playerBuildingEntity == null)
			{
				Debug.LogError("Building we are currently searching items for is NULL");
			}
			else
			{
				// Waits one frame before reading the opening flow's item collection.
				yield return null;
				ItemCollectionEntity col = flow.ItemCollectionEntity;
				if (col != null)
				{
					// A bubble is shown only when there is a next item to find; its click sends
					// that item and the collection to FindWorkerItem.
					ItemCount toFind = FinderWindow.Mono.GetNextToFind(S.Active.Player, col);
					if (toFind != null)
					{
						uGUICreatureContextBubble bubble = null;
						yield return BRARIMEX.Promise.Yield(AITools.NeedItemBubble(workerView, playerBuilding, new ItemCount[] { toFind }).Tap((uGUICreatureContextBubble w) => bubble = w));
						bubble.Data.OnClick = delegate(ItemCount s)
						{
							ProfsWindowTools.Mono.FindWorkerItem(col, s);
						};
						workerView.PlayAnimation("needitem");
					}
				}
			}
			// Removes the contract whose item was just handed over from the building's queue.
			playerBuilding.contractQueue.Dequeue();
			UIBuildingControl control = placingBuilding.BuildingIconManager;
			if (control != null)
			{
				control.SetDirtyHover();
			}
			if (!VisualsStopped)
			{
				AITools.OpenFlowFinderWindow();
			}
			flowLogicFinished = true;
		}

		protected override void DoGetFocus()
		{
			base.DoGetFocus();
			if (flowProgress == FlowProgress.Finish)
			{
				WindowService.FinderController.Layout = uGUIFinderController.LayoutType.ProfCollection;
			}
			// The waypoint focus is started as a promise and not awaited, so the follow lock and
			// blockers are applied at once.
			FocusBuildingWaypoints(playerBuilding).AsPromise();
			LockFollow(45f);
			CreateBlockUI();
			CreateBlockClocks();
			CreateRepulsionArea();
			AITools.CloseFindItemsContextWindow();
		}

		protected override void DoLoseFocus()
		{
			base.DoLoseFocus();
			Unfollow(false);
			// A soft focus loss leaves the find-items context window closed.
			if (!SoftFocusLose)
			{
				AITools.OpenFindItemsContextWindow();
			}
			if (flowLogicFinished)
			{
				bool followUpAssigned = false;
				// The worker disappears and the flow is finished only when no follow-up hiring or
				// offer flow is assigned to this construction. Otherwise the worker stays for the
				// next flow.
				followUpAssigned |= uiConstructionFocus.AssignedOrInitializing("FlowHiringProfessional");
				followUpAssigned |= uiConstructionFocus.AssignedOrInitializing("FlowItemContractOffer");
				if (!followUpAssigned)
				{
					AITools.HumanDisappears(workerView).Done(delegate(NPCHumanoid x)
					{
						worker.TryDespawnView();
					});
					FlowState = FlowState.Finished;
				}
			}
			// The UI block, clock block and repulsion area are removed on every focus loss,
			// finished or not.
			RemoveBlockUI();
			RemoveBlockClocks();
			RemoveRepulsionArea();
		}

		public enum FlowProgress
		{
			None,
			GetNpcs,
			PassItems,
			Finish
		}
	}
}

/*
 * Runs a staged scene in which a worker is fetched for a building and a professional appears
 * beside it, then the worker waits with an item-need bubble while the contract window is open. The
 * professional is either teleported onto its waypoint or walks in from a spawn or entrance
 * waypoint. DoInitialize resolves the waypoints first and rejects if a required one is missing;
 * DoStart then runs Flow as a cancelable coroutine. The progress field records how far Flow has
 * got, so DoGetFocus can restore the matching camera and windows. Losing focus either ends the
 * offer at once or starts a delayed worker despawn that FlowItemContractStarted can cut short, and
 * OnFail cancels the offer and removes the worker.
 */
using System;
using System.Collections;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using UnityEngine;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.UI.uGUI;
using Brineria.UI;
using Promises;
using BRARIMEX;

namespace Brineria.Game.AI
{
	public class FlowItemContractOffer : FlowFocusObject
	{
		/// <summary>
		/// Stages in the order Flow advances through them; DoGetFocus switches on the current value
		/// to decide how much of the scene to rebuild.
		/// </summary>
		public enum Progress
		{
			None,
			GetWorker,
			TransitionToBuilding,
			NpcAppearing,
			Greetings,
			MeetThe,
			OfferToStartContract
		}

		/// <summary>
		/// Set in DoLoseFocus when the worker starts its delayed despawn; DoGetFocus cancels and
		/// clears it, so regaining focus keeps the scene alive.
		/// </summary>
		protected ICancelablePromise despawningCancelable;
		/// <summary>
		/// Set by FlowItemContractStarted; once true the despawn wait ends at once and
		/// CancelOffering is skipped, leaving both NPCs in place.
		/// </summary>
		protected bool proceedToNextFlow;

		private RuntimeProfessional professional;
		public NPCHumanoid workerView;
		public NPCHumanoid professionalView;

		public Progress progress;
		/// <summary>
		/// Sent as the only entry of the need-item bubble shown at the end of Flow.
		/// </summary>
		public ItemCount itemCount;

		/// <summary>
		/// Follow process started during the indoor appearance; it is cancelled once the
		/// professional is within 10 units of the worker's head.
		/// </summary>
		protected ICancelablePromise profFollowsWorker;
		protected RuntimeWorker worker;

		public FlowItemContractOffer(PlayerBuilding player) : base(player)
		{
		}

		public override string GetName()
		{
			return "FlowItemContractOffer";
		}

		protected override IPromise DoInitialize()
		{
			// TryInitialize only records a Fail and stops, so the check afterwards turns a
			// recorded failure into a rejection carrying FailureReason.
			return TryInitialize()
				.AsPromise()
				.Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
		}

		/// <summary>
		/// The worker and professional waypoints are always required. The spawn waypoint is only
		/// required when the professional walks in, not when it stands outside. A missing waypoint
		/// marks the flow failed, and DoInitialize turns that into a rejected promise.
		/// </summary>
		protected IEnumerator TryInitialize()
		{
			yield return
				AITools.WorkerInteractionWaypoint(playerBuilding).Then(waypoint => workerWaypoint = waypoint);
			yield return
				AITools.ProfessionalInteractionWaypoint(playerBuilding)
					.Then(waypoint => professionalWaypoint = waypoint);

			if (workerWaypoint == null || professionalWaypoint == null)
			{
				Fail(FAILED_WAYPOINT_INITIALIZATION);
				yield break;
			}

			if (!AITools.RequiresStaticProfessional(playerBuilding))
			{
				yield return
					AITools.ProfessionalSpawnWaypoint(playerBuilding).Then(waypoint => spawnWaypoint = waypoint);

				// The main entrance is looked up only as a fallback when the building has no spawn
				// waypoint.
				if (spawnWaypoint == null)
				{
					yield return
						AITools.MainEntranceWaypoint(playerBuilding).Then(waypoint => entranceWaypoint = waypoint);
				}

				if (professionalWaypoint == null || (spawnWaypoint ?? entranceWaypoint) == null)
				{
					Fail(FAILED_WAYPOINT_INITIALIZATION);
					yield break;
				}
			}
		}

		protected override void DoStart()
		{
			base.DoStart();
			// Flow is wrapped as a cancelable promise and kept in FlowProcess.
			FlowProcess = PromiseHelpers.AsCancelable(Flow());
		}

		/// <summary>
		/// Outdoor path: the professional is placed straight on its interaction waypoint, turns
		/// toward the worker over 0.3 and plays meet_greet before idling.
		/// </summary>
		protected IEnumerator ProfessionalAppearsOutdoor()
		{
			yield return
				AITools.HardTeleport(professionalView, professionalWaypoint,
					() => camera.transform.position);
			yield return
				AITools.HorizontalLookAt(professionalView, () => workerWaypoint.position, 0.3f);
			yield return
				professionalView.PlayAnimation("meet_greet", "idle");
		}

		protected IEnumerator ProfessionalAppearsIndoor()
		{
			// The spawn waypoint takes precedence; TryInitialize guarantees that this or the
			// entrance is non-null whenever this path runs.
			var spawnOrIndoor = spawnWaypoint ?? entranceWaypoint;
			yield return AITools.HardTeleport(professionalView,
					spawnOrIndoor,
					() => camera.transform.position);
			professionalView.transform.rotation = spawnOrIndoor.rotation;
			professionalView.PlayAnimation("run", "idle");
			// The professional fades from alpha 0 to 1 while it runs to its interaction waypoint.
			AlphaComponent.Fade(professionalView.gameObject, 0f, 1f, 1f);
			yield return professional.engine.RunToWaypointNew(professionalWaypoint, true, true);
			professionalView.PlayAnimation("idle", "idle");

			yield return AITools.HorizontalLookAt(professionalView, () => workerWaypoint.position, 0.3f);
			// Waits until the professional is within 16 units of the worker's head bone; a
			// destroyed professional view ends the wait at once, so the flow does not stall.
			yield return
				PromiseHelpers.WhenFunc(
					() =>
					{
						if (professionalView == null || professionalView.transform == null)
						{
							return true;
						}
						var head = workerView.view.outfitter.GetBoneByPosition(PeopleItemPosition.Head);
						var magnitude = Vector3.Magnitude(professionalView.transform.position - head.transform.position);
						var range = magnitude <= 16;
						return range;
					});
			// The professional then follows the worker until it is within 10 units. For example,
			// at a distance of 14 the first wait has passed but following continues.
			profFollowsWorker = AITools.FollowTarget(professionalView, workerView);
			yield return
				PromiseHelpers.WhenFunc(
					() =>
					{
						if (professionalView == null || professionalView.transform == null)
						{
							return true;
						}
						var head = workerView.view.outfitter.GetBoneByPosition(PeopleItemPosition.Head);
						var magnitude = Vector3.Magnitude(professionalView.transform.position - head.transform.position);
						var range = magnitude <= 10;
						return range;
					});
			profFollowsWorker.TryCancel();
		}

		public IEnumerator Flow()
		{
			FlowState = FlowState.Running;
			// Building interactions stay blocked until the offer stage, where they are released.
			placingBuilding.InteractionsBlocked = true;
			// Clears up to two queued contracts before a new offer starts.
			FinishContract(playerBuilding);
			progress = Progress.GetWorker;
			var getter = new WorkerGetter();
			worker = null;
			// Tap captures the worker; it stays null if none was found, which the check below
			// turns into a failure.
			yield return
				BRARIMEX.Promise.Yield(getter.GetWorkerForBuilding(playerBuilding)
					.Tap(x => worker = x));

			if (worker == null)
			{
				Fail(UNABLE_TO_GET_WORKER);
				yield break;
			}

			// A missing worker, a view that failed to spawn and a null humanoid all fail with the
			// same reason.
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

			// The worker is bound to this flow and held Busy until the offer stage sets it back to
			// Free.
			worker.SetFlow(this);
			workerView.OccupiedBuilding = placingBuilding;
			worker.model.Status = OccupationStatus.Busy;
			progress = Progress.TransitionToBuilding;

			// With visuals stopped, the camera move and the blockers are skipped, but the logic
			// still runs.
			if (!VisualsStopped)
			{
				var focusBuildingWaypoints = FocusBuildingWaypoints(playerBuilding);
				LockFollow(45f);
				yield return focusBuildingWaypoints;
				CreateDisposables();
			}

			progress = Progress.NpcAppearing;
			// If the worker was not already at the building, its walk-in is queued to run in
			// parallel with the professional's appearance; both are awaited together below.
			if (!getter.alreadyThere)
			{
				parallel.Add(new PromiseIEnumerator(
					() =>
						AITools.HumanAppears(
							workerView, () => workerWaypoint.position,
							() => professionalWaypoint.position)));
			}

			profFollowsWorker = null;

			professional = npcManager.GetProfessionalForBuilding(playerBuilding);
			if (professional == null)
			{
				Fail(UNABLE_TO_GET_PROFESSIONAL);
				yield break;
			}
			professional.TrySpawnView();
			if (!professional.HasView)
			{
				Debug.LogError("Can't instantiate view for professional.");
				Fail(UNABLE_TO_GET_PROFESSIONAL);
				yield break;
			}
			professional.SetFlow(this);
			professional.humanoid.view.CanBeRepulsed = false;

			// An unqualified professional is logged and forced to qualified so the scene can go
			// on.
			if (!professional.model.IsQualified)
			{
				Debug.LogErrorFormat("Prof is not qualified {0}", professional);
				professional.model.IsQualified = true;
			}

			professionalView = professional.humanoid;

			IEnumerator workerAppearance = null;
			var profMecanimPlayer = MecanimAnimationPlayer.Get(professionalView.gameObject);
			// Requires the next meet_the clip to carry this building's name as a tag; a null
			// result later makes the flow fall back to the plain greet.
			var meetThe =
				profMecanimPlayer.ForceNextStrict(
					"meet_the",
						info => info.HasTag(buildingEntity.Name));

			yield return RuntimePeopleItemPool.Mono.WarmUpItems(meetThe);
			if (AITools.RequiresStaticProfessional(playerBuilding))
			{
				workerAppearance = ProfessionalAppearsOutdoor();
			}
			else
			{
				workerAppearance = ProfessionalAppearsIndoor();
			}

			parallel.Add(workerAppearance);
			yield return parallel.WaitForAll();

			// Either view may have been destroyed while the parallel appearances ran.
			if (workerView == null)
			{
				Fail(UNABLE_TO_GET_WORKER);
				yield break;
			}
			if (professionalView == null)
			{
				Fail(UNABLE_TO_GET_PROFESSIONAL);
				yield break;
			}

			AITools.HorizontalLookAt(workerView,
				() => professionalView.gameObject.transform.position, 0.3f);
			var intro = GameService.ActivePlayer.Intro;
			// The meet_the introduction plays at most once per building name, recorded in the
			// active player's intro state. Later visits, or a missing clip, play greet without
			// waiting for it.
			if (intro.GetScenePlayed(buildingEntity.Name) ||
			    meetThe == null)
			{
				Debug.Log("meet_the for "+buildingEntity.Name+" already was played");
				professionalView.PlayAnimation("greet", "idle");
				
			}
			else
			{
				workerView.PlayAnimation("surprise", "idle");
				yield return professionalView.PlayAnimation("meet_the", "idle");
				intro.SetScenePlayed(buildingEntity.Name, true);
			}

			progress = Progress.OfferToStartContract;
			worker.model.Status = OccupationStatus.Free;
			placingBuilding.InteractionsBlocked = false;

			if (!VisualsStopped)
			{
				yield return AITools.OpenIntentContractWindow(playerBuilding);
			}
			// From here Flow waits on the player.
			FlowState = FlowState.WaitingForUserInput;

			yield return AITools.NeedItemBubble(workerView, playerBuilding, new[] {itemCount});
			workerView.PlayAnimation("needitem", "idle");
		}

		public void FlowItemContractStarted()
		{
			proceedToNextFlow = true;
		}

		/// <summary>
		/// Closes the worker's bubble and the finder and blurs the building's focuser. An indoor
		/// professional with a known entrance fades out while running there and despawns on
		/// arrival; otherwise the professional is left idling.
		/// </summary>
		protected void CancelOffering()
		{
			if (workerView != null && workerView.Bubble != null)
			{
				workerView.Bubble.Close(true, z => z.Dispose());
			}

			if (WindowService.FinderController != null)
			{
				WindowService.FinderController.Close(true);
			}

			if (placingBuilding.Focuser() != null && placingBuilding.Focuser().IsFocused)
			{
				placingBuilding.BuildingIconManager.Focuser.Blur();
			}

			if (professionalView != null)
			{
				if (!AITools.RequiresStaticProfessional(playerBuilding) && entranceWaypoint != null)
				{
					professionalView.PlayAnimation("run", "idle");
					AlphaComponent.Fade(professionalView.gameObject, 1f, 0f, 1f);
					professionalView.Engine.RunToWaypointNew(entranceWaypoint, true, true)
						.Tap(prof => professional.TryDespawnView());
				}
				else
				{
					professionalView.PlayAnimation("idle", "idle");
				}
			}
		}

		/// <summary>
		/// Cancels any pending despawn of this flow and of the worker, then restores the view by
		/// progress. Before a worker exists nothing is done. During the approach stages the camera
		/// moves and the follow is locked. At the offer stage the blockers and contract window also
		/// return once the camera has arrived.
		/// </summary>
		protected override void DoGetFocus()
		{
			base.DoGetFocus();
			despawningCancelable.TryCancel();
			despawningCancelable = null;
			worker?.DespawningProcess.TryCancel();
			Debug.Log("Have focus on workerinitiatescontract");
			Unfollow(false);
			AITools.CloseFindItemsContextWindow();
			switch (progress)
			{
				case Progress.None:
				case Progress.GetWorker:
					break;

				case Progress.TransitionToBuilding:
				case Progress.NpcAppearing:
				case Progress.Greetings:
					FocusBuildingWaypoints(playerBuilding).AsPromise();
					LockFollow(45f);
					break;

				case Progress.OfferToStartContract:
					FocusBuildingWaypoints(playerBuilding).AsPromise().Done(() =>
					{
						CreateDisposables();
						AITools.OpenIntentContractWindow(playerBuilding);
					});
					LockFollow(45f);
					break;

				default:
					FocusBuildingWaypoints(playerBuilding).AsPromise();
					LockFollow(45f);
					break;
			}
		}

		protected override void DoLoseFocus()
		{
			// With visuals stopped, focus loss leaves everything as it is.
			if (VisualsStopped)
			{
				return;
			}
			base.DoLoseFocus();

			Unfollow(false);
			if (!SoftFocusLose)
			{
				AITools.OpenFindItemsContextWindow();
				if (WindowService.FinderController != null)
				{
					WindowService.FinderController.Close(true);
				}
			}

			// Unless FlowItemContractStart is assigned or initializing, the offer is abandoned. It
			// ends at once if there is no worker view; otherwise it ends when the delayed despawn
			// completes or FlowItemContractStarted is called.
			if (!uiConstructionFocus.AssignedOrInitializing("FlowItemContractStart"))
			{
				if (workerView == null)
				{
					FlowState = FlowState.Finished;
					CancelOffering();
				}
				else
				{
					var despawning = worker.StartDelayedDespawning(60f);
					despawningCancelable = PromiseHelpers
						.WhenFuncCancelable(() => proceedToNextFlow || !Promise.IsPending(despawning));
					despawningCancelable.Done(() =>
					{
						Unfollow(false);
						FlowState = FlowState.Finished;
						if (!proceedToNextFlow)
						{
							CancelOffering();
						}
					});
				}
			}

			// The blockers are removed on every handled focus loss; DoGetFocus recreates them at
			// the offer stage.
			DisposeDisposables();
		}

		protected void CreateDisposables()
		{
			CreateRepulsionArea();
			CreateBlockClocks();
		}

		protected void DisposeDisposables()
		{
			RemoveRepulsionArea();
			RemoveBlockClocks();
		}

		/// <summary>
		/// Dequeues a ready contract and then any contract still queued, stopping the contract
		/// animation each time, so at most two entries leave the queue.
		/// </summary>
		protected void FinishContract(PlayerBuilding playerBuildingEntity)
		{
			if (playerBuildingEntity.HasReadyContract())
			{
				playerBuildingEntity.contractQueue.Dequeue();
				placingWrapper.StopContractAnimation();
			}

			if (playerBuildingEntity.HasContract())
			{
				playerBuildingEntity.contractQueue.Dequeue();
				placingWrapper.StopContractAnimation();
			}
		}

		/// <summary>
		/// Only the worker and professional failures need cleanup here; waypoint failures arise in
		/// TryInitialize, before Flow spawns anyone.
		/// </summary>
		protected override void OnFail()
		{
			base.OnFail();

			if (FailureReason == UNABLE_TO_GET_PROFESSIONAL ||
			    FailureReason == UNABLE_TO_GET_WORKER)
			{
				CancelOffering();
				if (workerView != null)
				{
					AITools.HumanDisappears(workerView).Done(x => worker.TryDespawnView());
				}
			}
		}
	}
}

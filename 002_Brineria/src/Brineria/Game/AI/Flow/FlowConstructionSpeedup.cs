/*
 * Runs a scripted sequence that finishes a building contract at once. Initialization checks the
 * contract and resolves two waypoints, and DoStart then picks one of two coroutines based on the
 * contract's build operation. Each coroutine blocks building interactions and brings a speeduper
 * to the professional waypoint. It throws coins at the construction workers, speeds up their work
 * animation, points the camera at saved construction bounds, finishes the contract in one second,
 * then removes the workers and releases everything. flowProgress is shared with DoGetFocus, so
 * regaining focus mid-flow picks the camera behaviour for the current stage. playerContract must
 * be set before DoInitialize runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Waypoints;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using BRARIMEX.Utility;
using UnityEngine;

namespace Brineria.Game.AI.Flow
{
    public class FlowConstructionSpeedup : FlowFocusObject
    {
        /// <summary>
        /// Reasons written to FailureReason when TryInitialize bails out; the contract checks there
        /// run in a fixed order, so only the first failing check is reported.
        /// </summary>
        public const string CONTRACT_ALREADY_BOOSTED = "CONTRACT_ALREADY_BOOSTED";
        public const string ZERO_TIMELEFT_CONTRACT = "ZERO_TIMELEFT_CONTRACT";
        public const string CONTRACT_NOT_SET = "CONTRACT_NOT_SET";
        public const string UNABLE_TO_DETERMINE_BUILD_OPERATION = "UNABLE_TO_DETERMINE_BUILD_OPERATION";

        #region Types

        /// <summary>
        /// Stage marker read by DoGetFocus; only RemoveConstruction switches the camera to the
        /// saved construction bounds instead of the building-and-worker view.
        /// </summary>
        public enum FlowProgress
        {
            None,
            ThrowCoins,
            RemoveConstruction,
            Finish
        }

        #endregion

        #region Fields

        protected FlowProgress flowProgress;

        /// <summary>
        /// Humanoid that SpeedupLastFloor animates. On a flow building it comes from the
        /// opening-flow professional while speeduper stays null, so the two can differ.
        /// </summary>
        protected NPCHumanoid speeduperView;

        /// <summary>
        /// Snapshot of the building's construction workers, taken once the speeduper is in place
        /// and iterated both for speeding up and for removal.
        /// </summary>
        protected List<RuntimeNpc> constructionWorkers;
        /// <summary>
        /// Filled by SaveBounds and substituted into the placing wrapper's live bounds whenever the
        /// camera is aimed at the construction.
        /// </summary>
        protected Bounds constructionBounds;
        protected NpcViewManager npcViewManager;

        /// <summary>
        /// Set by the caller before initialization; null makes TryInitialize fail with
        /// CONTRACT_NOT_SET.
        /// </summary>
        public PlayerContract playerContract;

        protected RuntimeNpc speeduper;
        /// <summary>
        /// Only set to true at the very end of TryInitialize, after every check and both waypoints
        /// have passed.
        /// </summary>
        protected bool initializationSuccess;
        /// <summary>
        /// Chosen in TryInitialize and read by DoStart to choose between SpeedupFloor and
        /// SpeedupLastFloor.
        /// </summary>
        private BuildContractOperation contractType;

        #endregion

        #region Constructor and Init

        public FlowConstructionSpeedup(PlayerBuilding playerBuilding) : base(playerBuilding)
        {
            // Resolved once through the service locator when the flow is constructed.
            npcViewManager = BRARIMEX.ServiceLocation.Services.Get<NpcViewManager>();
        }

        public override string GetName()
        {
            return "FlowConstructionSpeedup";
        }

        protected override IPromise DoInitialize()
        {
            // TryInitialize ends normally even when it bails out early, so initializationSuccess
            // is checked afterwards to tell success from failure.
            return TryInitialize().AsPromise().Then(() =>
                PromiseHelpers.StatementCheck(() => initializationSuccess, string.Empty));
        }

        #endregion

        #region Flow

        protected override void DoStart()
        {
            base.DoStart();

            // NoBaseConstruction uses SpeedupFloor; OpenBaseConstruction and Upgrade use
            // SpeedupLastFloor. None never gets here because initialization rejects it.
            if (contractType == BuildContractOperation.NoBaseConstruction)
            {
                FlowProcess = SpeedupFloor().AsCancelable();
            }
            else
            {
                FlowProcess = SpeedupLastFloor().AsCancelable();
            }
        }

        protected override bool NeedFollow => true;

        protected void SaveBounds()
        {
            // The bounds height is the minimum-floors height plus 6, so a 10-unit building gives
            // 16-unit bounds.
            float buildingHeight =
                placingBuilding.PlacingWrapper.constructionProcessor.MinfloorsBuildingHeight;
            buildingHeight += 6f;
            // The center is raised by half the height, so the bounds start at the movement
            // result's center point; with height 16 the center sits 8 units up.
            var calculatedCenter = placingBuilding.BuildingMovementResult.CenterPoint + Vector3.up * (buildingHeight / 2f);
            // Horizontal extent follows the grid footprint: a 3-by-2 building is 3*CellSize wide
            // and 2*CellSize deep.
            var boundsSize = new Vector3(buildingEntity.SizeX * GridManager.CellSize, buildingHeight,
                buildingEntity.SizeY * GridManager.CellSize);
            constructionBounds = new Bounds(calculatedCenter, boundsSize);
        }

        protected IEnumerator TryInitialize()
        {
            if (playerContract == null)
            {
                FailureReason = CONTRACT_NOT_SET;

                yield break;
            }

            // None is rejected with a failure reason. Unknown enum values throw instead of failing
            // quietly.
            contractType = ContractService.DetermineBuildOperation(playerContract.Construction);
            switch (contractType)
            {
                case BuildContractOperation.None:
                    FailureReason = UNABLE_TO_DETERMINE_BUILD_OPERATION;
                    yield break;
                case BuildContractOperation.NoBaseConstruction:
                    break;
                case BuildContractOperation.OpenBaseConstruction:
                    break;
                case BuildContractOperation.Upgrade:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Boosted contracts are rejected before completed ones, so a contract that is both
            // reports CONTRACT_ALREADY_BOOSTED.
            if (playerContract.FinishedByBoosting)
            {
                FailureReason = CONTRACT_ALREADY_BOOSTED;

                yield break;
            }

            if (playerContract.IsComplete())
            {
                FailureReason = ZERO_TIMELEFT_CONTRACT;

                yield break;
            }

            // Waits for the waypoint promise, and Tap stores the result in the inherited field; a
            // null result is caught by the check below.
            yield return BRARIMEX.Promise.Yield(placingBuilding.DefaultWorkerPosition().Tap(x =>
            {
                workerWaypoint = x;
            }));

            if (workerWaypoint == null)
            {
                FailureReason = FAILED_WAYPOINT_INITIALIZATION;
                yield break;
            }

            yield return BRARIMEX.Promise.Yield(placingBuilding.DefaultProfessionalPosition().Tap(x =>
            {
                professionalWaypoint = x;
            }));

            if (professionalWaypoint == null)
            {
                FailureReason = FAILED_WAYPOINT_INITIALIZATION;
                yield break;
            }

            initializationSuccess = true;
        }

        /// <summary>
        /// Stores bounds, takes focus, and gets a speeduper. It then throws coins, speeds up the
        /// work animation, finishes the contract, and tears everything down, finishing with the
        /// building's coin open effect.
        /// </summary>
        public IEnumerator SpeedupLastFloor()
        {
            FlowState = FlowState.Running;
            placingBuilding.InteractionsBlocked = true;
            if (placingBuilding.BuildingIconManager != null)
            {
                placingBuilding.BuildingIconManager.HideHoverWhileInFocus = true;
            }

            SaveBounds();
            if (!VisualsStopped)
                DoGetFocus();

            // Cleared so that, on flow buildings where no RuntimeNpc is fetched, the release step
            // further down does not free an npc left over from an earlier run.
            speeduper = null;

            if (BuildingOpeningFlowService.IsFlowBuilding(buildingEntity))
            {
                // Flow buildings reuse the opening-flow professional's humanoid, so no worker is
                // requested or spawned.
                var professional = BuildingOpeningFlowService.Mono.professional;
                speeduperView = professional.humanoid;
            }
            else
            {
                WorkerGetter getter = new WorkerGetter();
                yield return BRARIMEX.Promise.Yield(getter
                    .GetWorkerForBuildingAndArrive(playerBuilding, () => professionalWaypoint.position )
                    .Tap(it => speeduper = it));

                if (speeduper == null)
                {
                    Fail(WorkerGetter.UNABLE_TO_GET_WORKER);
                    yield break;
                }

                // A view is needed because the humanoid is animated right after; failing to spawn
                // one fails the flow just like getting no worker.
                speeduper.TrySpawnView();
                if (!speeduper.HasView)
                {
                    Fail(WorkerGetter.UNABLE_TO_GET_WORKER);
                    yield break;
                }

                speeduper.SetFlow(this);
                speeduperView = speeduper.humanoid;

            }

            // Keeps the speeduper from being pushed away while it stands at the waypoint.
            speeduperView.view.CanBeRepulsed = false;
            speeduperView.PlayAnimation("idle", "idle");
            constructionWorkers = placingBuilding.GetConstructionWorkers().ToList();
            // Saves each worker's facing before the coin throw and restores it by index
            // afterwards, so the workers end up facing the way they did before.
            var arrows = constructionWorkers.Select(x => x.GameObject.transform.eulerAngles).ToList();
            flowProgress = FlowProgress.ThrowCoins;
            // With no construction workers the coin throw is skipped, but the wait and contract
            // finishing still run.
            if (!constructionWorkers.IsNullOrEmpty())
            {
                yield return AITools.ThrowCoinsToWorkers(playerBuilding, speeduperView).AsProxy();
                for (int i = 0; i < arrows.Count; i++)
                {
                    AITools.SetHorizontalEulerRot(constructionWorkers[i].humanoid, arrows[i]);
                }
            }

            yield return new WaitForSeconds(0.5f);

            var handles = new List<IDisposable>();
            flowProgress = FlowProgress.RemoveConstruction;
            // Null entries are skipped. Each worker's animation runs three times faster, and the
            // handle is kept so the speedup can be undone after the contract completes.
            for (var i = constructionWorkers.Count - 1; i >= 0; i--)
            {
                if (constructionWorkers[i] == null)
                    continue;

                var worker = constructionWorkers[i];
                var speedup = AITools.SpeedupAnimation(worker.humanoid, 3f);
                handles.Add(speedup);

                AnimationPlaybackInfo workAnimationPlaybackInfo =
                    MecanimAnimationPlayer.Get(worker.GameObject).GetLast("work");
                worker.animationPlayer.ForceNext("work", info => info == workAnimationPlaybackInfo);
                worker.humanoid.PlayAnimation("work", "idle");
            }

            flowProgress = FlowProgress.RemoveConstruction;
            // Bounds are replaced only while the camera focus is computed, then cleared;
            // DoGetFocus does the same during the RemoveConstruction stage.
            LiveValue.UseConstant(placingBuilding.PlacingWrapper.objectWithBounds.Live, constructionBounds);
            placingBuilding.BuildingIconManager.UpdateHoverPoint();
            
            if (!VisualsStopped)
                FocusToConstraction();
            
            LiveValue.UseNone(placingBuilding.PlacingWrapper.objectWithBounds.Live);

            // Waits while the contract is finished over one second.
            yield return AITools.FinishContractInSeconds(playerBuilding, 1f).AsProxy();

            // Disposing the handles undoes the threefold animation speedup.
            handles.ForEach(x => x.TryDispose());

            foreach (var worker in constructionWorkers)
            {
                if (worker == null)
                    continue;
                    
                GameObject gameObject = worker.GameObject;
                var animationPlayer = MecanimAnimationPlayer.Get(gameObject);
                var appearAnimation = animationPlayer.GetLast("appear");
                // "disappear" is forced only after the last "appear" playback. If that fails, the
                // worker's flow animation events are disabled, it fades to zero alpha over 0.5 s,
                // and it is despawned after the same 0.5 s.
                var disappearAnimation = animationPlayer.ForceNextStrict("disappear", info => AnimationPlaybackInfo.Predicate(info, appearAnimation));
                if(disappearAnimation==null)
                {
                    var flowEvents = gameObject.GetComponent<FlowAnimationEvents>();
                    flowEvents.TryEnable(false);
                    AlphaComponent.Begin(gameObject, 0f, 0.5f);
                    GetValue(0.5f,worker);
                    continue;
                }

                // Otherwise the view is despawned once the disappear animation completes.
                worker.humanoid.PlayAnimation("disappear", "idle").Tap(x =>
                {
                    x.RuntimeNpc.TryDespawnView();
                });
            }

            if (speeduperView != null)
            {
                // The speeduper leaves only when the building has no flow-required item and is not
                // a flow building; otherwise it is left standing.
                var canRemoveSpeeduper = true;
                canRemoveSpeeduper &= !BuildingOpeningFlowService.HasFlowRequiredItem(buildingEntity);
                canRemoveSpeeduper &= !BuildingOpeningFlowService.IsFlowBuilding(buildingEntity);

                if (canRemoveSpeeduper)
                {
                    // Only a fetched RuntimeNpc has an occupation status to reset; the
                    // opening-flow professional's humanoid has none here.
                    if (speeduper != null)
                    {
                        SetStatus(speeduper, OccupationStatus.Free);
                    }
                    
                    // Turns the speeduper to the building's rotation before it disappears, then
                    // despawns its view.
                    AITools.SetHorizontalEulerRot(speeduperView,
                        placingWrapper.RootGameObject.transform.eulerAngles);
                    AITools.HumanDisappears(speeduperView).Done(worker => worker.RuntimeNpc.TryDespawnView());
                }
            }

            RemoveBlockClocks();
            RemoveRepulsionArea();
            RemoveBlockUI();
            placingBuilding.BuildingIconManager.LaunchOpenEffect(false, CurrencyType.Coins);
            // State is set to Finished before Unfollow and before interactions are unblocked.
            FlowState = FlowState.Finished;
            flowProgress = FlowProgress.Finish;

            Unfollow();
            placingBuilding.InteractionsBlocked = false;
            if (placingBuilding.BuildingIconManager != null)
            {
                placingBuilding.BuildingIconManager.HideHoverWhileInFocus = false;
            }
        }

        /// <summary>
        /// Same sequence as SpeedupLastFloor, but it drives speeduper directly without spawning a
        /// view or calling SetFlow. It also clears the worker list and skips the open effect.
        /// </summary>
        public IEnumerator SpeedupFloor()
        {
            FlowState = FlowState.Running;
            placingBuilding.InteractionsBlocked = true;
            if (placingBuilding.BuildingIconManager != null)
            {
                placingBuilding.BuildingIconManager.HideHoverWhileInFocus = true;
            }

            SaveBounds();
            if (!VisualsStopped)
                DoGetFocus();

            if (BuildingOpeningFlowService.IsFlowBuilding(buildingEntity))
            {
                var professional = BuildingOpeningFlowService.Mono.professional;
                // Here the opening-flow professional is assigned to speeduper itself, so the
                // release check below must exclude flow buildings explicitly.
                speeduper = professional;
            }
            else
            {
                WorkerGetter getter = new WorkerGetter();
                yield return BRARIMEX.Promise.Yield(getter
                    .GetWorkerForBuildingAndArrive(playerBuilding, () => professionalWaypoint.position )
                    .Tap(it => speeduper = it));

                if (speeduper == null)
                {
                    Fail(WorkerGetter.UNABLE_TO_GET_WORKER);
                    yield break;
                }
            }

            speeduper.humanoid.PlayAnimation("idle", "idle");
            constructionWorkers = placingBuilding.GetConstructionWorkers().ToList();
            var arrows = constructionWorkers.Select(x => x.GameObject.transform.eulerAngles).ToList();
            flowProgress = FlowProgress.ThrowCoins;
            if (!constructionWorkers.IsNullOrEmpty())
            {
                yield return AITools.ThrowCoinsToWorkers(playerBuilding, speeduper.humanoid).AsProxy();
                for (int i = 0; i < arrows.Count; i++)
                {
                    AITools.SetHorizontalEulerRot(constructionWorkers[i].humanoid, arrows[i]);
                }
            }

            yield return new WaitForSeconds(0.5f);

            var handles = new List<IDisposable>();
            flowProgress = FlowProgress.RemoveConstruction;
            for (var i = constructionWorkers.Count - 1; i >= 0; i--)
            {
                if (constructionWorkers[i] == null)
                    continue;

                var worker = constructionWorkers[i];
                var speedup = AITools.SpeedupAnimation(worker.humanoid, 3f);
                handles.Add(speedup);

                AnimationPlaybackInfo workAnimationPlaybackInfo =
                    MecanimAnimationPlayer.Get(worker.GameObject).GetLast("work");
                worker.animationPlayer.ForceNext("work", info => info == workAnimationPlaybackInfo);
                worker.humanoid.PlayAnimation("work", "idle");
            }

            flowProgress = FlowProgress.RemoveConstruction;
            LiveValue.UseConstant(placingBuilding.PlacingWrapper.objectWithBounds.Live, constructionBounds);
            placingBuilding.BuildingIconManager.UpdateHoverPoint();
            
            if (!VisualsStopped)
                FocusToConstraction();

            LiveValue.UseNone(placingBuilding.PlacingWrapper.objectWithBounds.Live);

            yield return AITools.FinishContractInSeconds(playerBuilding, 1f).AsProxy();

            handles.ForEach(x => x.TryDispose());

            foreach (var worker in constructionWorkers)
            {
                if (worker == null)
                    continue;

                GameObject gameObject = worker.GameObject;
                var animationPlayer = MecanimAnimationPlayer.Get(gameObject);
                var appearAnimation = animationPlayer.GetLast("appear");
                var disappearAnimation = animationPlayer.ForceNextStrict("disappear", info => AnimationPlaybackInfo.Predicate(info, appearAnimation));
                if(disappearAnimation==null)
                {
                    var flowEvents = gameObject.GetComponent<FlowAnimationEvents>();
                    flowEvents.TryEnable(false);
                    AlphaComponent.Begin(gameObject, 0f, 0.5f);
                    GetValue(0.5f,worker);
                    continue;
                }

                worker.humanoid.PlayAnimation("disappear", "idle").Done(() =>
                {
                    worker.TryDespawnView();
                });
            }

            // The removal callbacks captured their own worker references, so clearing the list
            // does not affect pending despawns.
            constructionWorkers.Clear();

            // Frees and removes the fetched worker only; the opening-flow professional stays.
            if (speeduper != null && !BuildingOpeningFlowService.IsFlowBuilding(buildingEntity))
            {
                SetStatus(speeduper, OccupationStatus.Free);
                AITools.SetHorizontalEulerRot(speeduper.humanoid,
                    placingWrapper.RootGameObject.transform.eulerAngles);
                AITools.HumanDisappears(speeduper.humanoid).Done(worker => worker.RuntimeNpc.TryDespawnView());
            }

            RemoveBlockClocks();
            RemoveRepulsionArea();
            RemoveBlockUI();
            FlowState = FlowState.Finished;
            flowProgress = FlowProgress.Finish;

            Unfollow();
            placingBuilding.InteractionsBlocked = false;
            if (placingBuilding.BuildingIconManager != null)
            {
                placingBuilding.BuildingIconManager.HideHoverWhileInFocus = false;
            }
        }

        /// <summary>
        /// Waits disappearTime seconds, then despawns the worker's view; it is called with the same
        /// 0.5 s as the alpha fade.
        /// </summary>
        private static void GetValue(float disappearTime, RuntimeNpc constructionWorker)
        {
            disappearTime.Delay().Done(() =>
            {
                constructionWorker.TryDespawnView();
            });
        }
        
        /// <summary>
        /// Writes the status to whichever model the npc has, worker or professional; any other npc
        /// type is left unchanged.
        /// </summary>
        protected void SetStatus(RuntimeNpc runtimeNpc, OccupationStatus status)
        {
            RuntimeWorker worker = runtimeNpc as RuntimeWorker;
            if (worker != null)
            {
                worker.model.Status = status;
            }

            RuntimeProfessional professional = runtimeNpc as RuntimeProfessional;
            if (professional != null)
            {
                professional.model.OccupationStatus = status;
            }
        }
        
        ///////////
        //CAMERA///
        ///////////

        private void FocusToConstraction()
        {
            // Stops following before aiming the camera; ViewTo is only called when
            // FocusToConstructionByZonePointView returns a non-negative result.
            Unfollow(false);
            var point = CameraPointViewByLiveBounds.Get(NeedFollow);
            if (CameraService.FocusToConstructionByZonePointView(point, placingBuilding, 30f, -30f, 1f, 1f) >= 0)
                ViewTo(point);
        }

        protected override void DoGetFocus()
        {
            base.DoGetFocus();

            // In the Default state the flow has not started yet, so only the base focus runs.
            if (FlowState == FlowState.Default)
                return;

            if (flowProgress == FlowProgress.RemoveConstruction)
            {
                LiveValue.UseConstant(placingBuilding.PlacingWrapper.objectWithBounds.Live, constructionBounds);

                FocusToConstraction();
                
                LiveValue.UseNone(placingBuilding.PlacingWrapper.objectWithBounds.Live);
            }
            else
            {
                // Outside the RemoveConstruction stage, the zone UI ticket is held until the
                // camera reaches the building-and-worker view, then block clocks are created and
                // the ticket is disposed.
                Tickets.Ticket zoneTicket = WindowService.UnderConstructionWindow.TryZoneUI().TryForceActivation().TryCreate(this);
                var liveBounds = CameraPointViewByLivePoints.Get(NeedFollow);
                AITools.FocusBuildingAndWorkerPointView(liveBounds, placingBuilding,
                    
                    10f, 0f, 1f, 1f).AsPromise().Done(() =>
                {
                    ViewTo(liveBounds).Done(() =>
                    {
                        CreateBlockClocks();
                        zoneTicket.TryDispose();
                    });
                });

            }
            
            // The repulsion area and clocks are also created right away, whichever branch ran.
            CreateRepulsionArea();
            CreateBlockClocks();
        }

        protected override void DoLoseFocus()
        {
            base.DoLoseFocus();

            // Releases interaction blocking and hover hiding on focus loss, along with the helper
            // objects created in DoGetFocus.
            if (placingBuilding != null)
            {
                placingBuilding.InteractionsBlocked = false;
                if (placingBuilding.BuildingIconManager != null)
                {
                    placingBuilding.BuildingIconManager.HideHoverWhileInFocus = false;
                }
            }

            Unfollow();
            RemoveRepulsionArea();
            RemoveBlockClocks();
            RemoveBlockUI();
        }

        #endregion
    }
}

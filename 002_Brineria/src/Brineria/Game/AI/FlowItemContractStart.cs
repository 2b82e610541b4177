/*
 * Runs a focus flow that starts a building contract. DoInitialize runs TryInitialize to resolve
 * the worker, professional and entrance waypoints, and DoStart then runs Flow as a cancelable
 * coroutine. Flow fetches a worker and the building's professional and spawns their views. The
 * professional then either runs into the entrance, which triggers the building's contract
 * animation, or stays at its waypoint doing outdoor work. Flow then opens the contract window and
 * waits. flowProgress records how far Flow has got, and DoGetFocus reads it to choose between
 * refocusing the camera and reopening the contract UI.
 */
using System;
using System.Collections;
using Brineria.Game.AI;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.UI.uGUI;
using Brineria.Game.Waypoints;
using Promises;
using BRARIMEX;
using UnityEngine;
using UnityEngine.Assertions;

namespace Brineria.Game.AI
{
    public class FlowItemContractStart : FlowFocusObject
    {
        /// <summary>
        /// Flow sets these stages in declared order, GettingWorker through WorkerAsksForSpeedup;
        /// None is the default until Flow starts.
        /// </summary>
        public enum FlowProgress
        {
            None,
            GettingWorker,
            Okay,
            ProfReturnsToWork,
            WorkerAsksForSpeedup
        }

        /// <summary>
        /// DoGetFocus compares this with WorkerAsksForSpeedup, so setting it out of order changes
        /// what a later focus does.
        /// </summary>
        public FlowItemContractStart.FlowProgress flowProgress;

        protected NPCHumanoid workerView;

        protected NPCHumanoid professionalView;

        private bool _canFinish;

        private Runtime.RuntimeProfessional professional;

        /// <summary>
        /// Created when the worker starts tracking the camera with its head; DoLoseFocus disposes
        /// it through TryDispose, so it may still be unset there.
        /// </summary>
        public System.IDisposable LookAtDisposable { get; set; }

        /// <summary>
        /// Flow's final loop polls this every frame, so the flow cannot reach Finished until
        /// something sets it to true.
        /// </summary>
        public bool CanFinish { get { return _canFinish; } set { _canFinish = value; } }

        public FlowItemContractStart(PlayerBuilding playerBuilding)
            : base(playerBuilding)
        {
        }

        public override string GetName()
        {
            return "FlowItemContractStart";
        }

        /// <summary>
        /// Any Fail call during TryInitialize shows up as a rejected promise that carries
        /// FailureReason, instead of a resolved one.
        /// </summary>
        protected override Promises.IPromise DoInitialize()
        {
            return this.TryInitialize().AsPromise().Then(delegate
            {
                return PromiseHelpers.StatementCheck(() => !Failed, this.FailureReason);
            });
        }

        protected IEnumerator Flow()
        {
            this.FlowState = FlowState.Running;

            this.flowProgress = FlowProgress.GettingWorker;
            // Interactions stay blocked through the scripted part and are released only at the
            // speedup stage.
            placingBuilding.InteractionsBlocked = true;

            CreateBlockUI();

            var workerGetter = new WorkerGetter();
            Runtime.RuntimeWorker worker = null;
            // Tap copies the resolved worker into the local variable before the coroutine resumes;
            // a null worker fails the flow.
            yield return workerGetter.GetWorkerForBuildingAndArrive(playerBuilding, () => camera.transform.position).Tap(x => worker = x).Yield();
            if (worker == null)
            {
                this.Fail(UNABLE_TO_GET_WORKER);
                yield break;
            }

            // Spawning can fail without returning anything, so HasView is checked separately from
            // the null worker check.
            worker.TrySpawnView();
            if (!worker.HasView)
            {
                this.Fail(UNABLE_TO_GET_WORKER);
                yield break;
            }

            this.workerView = worker.humanoid;
            // This can destroy itself mid-way if the game gets shutdown
            if (this.workerView == null)
            {
                this.Fail(UNABLE_TO_GET_WORKER);
                yield break;
            }

            // Binds the worker to this flow, marks it Busy and cancels any pending despawn, so it
            // stays in the scene until the speedup stage.
            worker.SetFlow(this);
            this.workerView.Bubble.Close(true, o => o.TryDispose());
            worker.model.Status = OccupationStatus.Busy;

            worker.DespawningProcess.TryCancel();
            this.workerView.PlayAnimation("idle");

            this.professional = this.npcManager.GetProfessionalForBuilding(playerBuilding);
            if (this.professional == null)
            {
                this.Fail(UNABLE_TO_GET_PROFESSIONAL);
                yield break;
            }
            this.professional.TrySpawnView();
            if (!this.professional.HasView)
            {
                this.Fail(UNABLE_TO_GET_PROFESSIONAL);
                yield break;
            }
            this.professionalView = this.professional.humanoid;
            this.professional.SetFlow(this);
            this.flowProgress = FlowProgress.Okay;
            MecanimAnimationPlayer.Get(professionalView.gameObject);
            // The camera is only moved after this animation call has completed.
            yield return this.professionalView.PlayAnimation("okay", "idle", -1f, true);

            // Camera framing is skipped for minibusinesses; a negative result from the focus call
            // means no view is applied.
            if (!AITools.IsMinibusiness(buildingEntity))
            {
                var view = CameraPointViewByLiveBounds.Get(NeedFollow);
                if (CameraService.FocusToConstructionByZonePointView(
                        view,
                        placingBuilding,
                        10f,
                        10f,
                        0.5f,
                        1f) >= 0)
                {
                    this.ViewTo(view);
                }
            }

            this.flowProgress = FlowProgress.ProfReturnsToWork;

            // Only a non-static professional with a resolved entrance runs inside. The fade starts
            // after 0.5 s, lasts 0.5 s, and the view is despawned on arrival.
            if (!AITools.RequiresStaticProfessional(playerBuilding) && this.entranceWaypoint != null)
            {
                this.professionalView.PlayAnimation("run");
                PromiseHelpers.Delay(0.5f).Done(
                    () => AlphaComponent.Fade(
                        professionalView.gameObject,
                        1f,
                        0f,
                        0.5f
                    )
                );
                yield return this.professionalView.Engine.RunToWaypointNew(this.entranceWaypoint)
                    .Tap(humanoid => this.professional.TryDespawnView()).Yield();

                this.placingBuilding.PlacingWrapper.PlayContractAnimation();
            }
            else
            {
                var buildingName = this.buildingEntity.Name;
                var introEntity = GameService.ActivePlayer.Intro;
                var played = introEntity.GetScenePlayed(buildingName);
                // The face close-up plays once per building name, or every time in the tutorial.
                // It is marked played before the await, so an interrupted scene is not repeated.
                if (!played || HUDWindow.Mono.IsTutorial)
                {
                    if (!this.VisualsStopped)
                    {
                        Debug.Log("Focusing on NPC Face, focus on this NPC was not yet played");
                        introEntity.SetScenePlayed(buildingName, true);
                        var follow = this.NeedFollow ? new CameraPointViewByLivePoints() : CameraPointViewByLivePoints.Lazy;
                        // A negative result from FocusOnBuildingWithNpc turns into a rejected
                        // promise, and Flow still yields on it.
                        var promise = AITools.FocusOnBuildingWithNpc(follow, placingBuilding, this.professional, worker, 20f, -30f, 1f, 1f) < 0
                            ? (Promises.IPromise)BRARIMEX.Defer.Reject()
                            : this.ViewTo(follow);
                        this.LockFollow(45f);
                        yield return promise;
                    }
                }

                if (this.professionalWaypoint != null)
                {
                    AITools.SetHorizontalEulerRot(professionalView, this.professionalWaypoint.rotation.eulerAngles);
                }
                // Forces the next outdoorwork clip to be the one tagged with this building's ID
                // before playing it.
                this.professional.animationPlayer
                    .ForceNext("outdoorwork", x => x.tag == this.playerBuilding.BuildingID.ToString());
                this.professionalView.PlayAnimation("outdoorwork");
            }

            yield return AITools.HorizontalLookAt(
                this.workerView,
                () => camera.transform.position
            );

            if (!VisualsStopped)
            {
                // The contract window opens only while visuals are running; otherwise camera
                // control is handed back.
                yield return this.OpenUI().AsProxy();
            }
            else
            {
                // repossess camera control
                this.Unfollow();
            }

            yield return AITools.SpeedupContractClock(this.workerView, this.playerBuilding);

            this.workerView.PlayAnimation("needitem");
            // From here the worker waits for the player; the block UI and interaction lock are
            // released first, so the building stays usable during the wait.
            this.FlowState = FlowState.WaitingForUserInput;
            this.flowProgress = FlowProgress.WorkerAsksForSpeedup;

            this.RemoveBlockUI();
            this.placingBuilding.InteractionsBlocked = false;
            while (!this.CanFinish || this.workerView == null)
            {
                yield return null;
            }

            this.LookAtDisposable = AITools.HeadTrackTarget(this.workerView.gameObject, () => this.camera.transform.position);
            this.Unfollow();
            this.FlowState = FlowState.Finished;
        }

        /// <summary>
        /// The worker waypoint is always required. Static-professional buildings stop here without
        /// the professional and entrance waypoints, which matches Flow's branch on
        /// entranceWaypoint.
        /// </summary>
        protected IEnumerator TryInitialize()
        {
            yield return AITools.WorkerInteractionWaypoint(playerBuilding).Then(waypoint => this.workerWaypoint = waypoint);
            yield return AITools.ProfessionalInteractionWaypoint(this.playerBuilding).Then(waypoint => this.professionalWaypoint = waypoint);
            if (this.workerWaypoint == null)
            {
                this.Fail(FAILED_WAYPOINT_INITIALIZATION);
                yield break;
            }

            if (AITools.RequiresStaticProfessional(this.playerBuilding))
            {
                yield break;
            }

            yield return AITools.MainEntranceWaypoint(playerBuilding).Then(waypoint => this.entranceWaypoint = waypoint);
            if (this.professionalWaypoint == null || this.entranceWaypoint == null)
            {
                this.Fail(FAILED_WAYPOINT_INITIALIZATION);
                yield break;
            }
        }

        protected override void DoStart()
        {
            base.DoStart();
            // FlowProcess holds the cancelable coroutine, so cancelling it stops Flow at its
            // current yield.
            this.FlowProcess = this.Flow().AsCancelable();
        }

        protected void CreateDisposables()
        {
            CreateRepulsionArea();
            CreateBlockClocks();
        }

        protected IEnumerator OpenUI()
        {
            yield return AITools.OpenIntentContractWindow(playerBuilding);
        }

        /// <summary>
        /// Returning to the finder window stands in for closing the contract UI; the method
        /// completes at once.
        /// </summary>
        protected IEnumerator CloseUI()
        {
            AITools.OpenFlowFinderWindow();
            yield break;
        }

        protected void DisposeDisposables()
        {
            RemoveRepulsionArea();
            RemoveBlockClocks();
        }

        /// <summary>
        /// Before the speedup stage, a focus reframes the building's waypoints and creates the
        /// repulsion area and block clocks once that promise is done. At the speedup stage, it
        /// instead releases the camera, restarts head tracking and reopens the contract window.
        /// </summary>
        protected override void DoGetFocus()
        {
            base.DoGetFocus();

            if (this.flowProgress != FlowProgress.WorkerAsksForSpeedup)
            {
                FocusBuildingWaypoints(playerBuilding).AsPromise().Done(CreateDisposables);
                this.LockFollow(45f);
            }

            AITools.CloseFindItemsContextWindow();

            if (this.flowProgress == FlowProgress.WorkerAsksForSpeedup)
            {
                this.Unfollow();
                this.LookAtDisposable = AITools.HeadTrackTarget(this.workerView.gameObject, () => this.camera.transform.position);
                this.OpenUI().AsPromise();
            }
        }

        /// <summary>
        /// Losing focus always removes the repulsion area and clocks.
        /// </summary>
        protected override void DoLoseFocus()
        {
            base.DoLoseFocus();

            DisposeDisposables();
            if (!SoftFocusLose)
            {
                AITools.OpenFindItemsContextWindow();
            }

            // The contract UI is kept when focus passes to a FlowItemContractSpeedup that is
            // assigned or initializing.
            if ((uiConstructionFocus == null) || !uiConstructionFocus.AssignedOrInitializing("FlowItemContractSpeedup"))
            {
                this.CloseUI().AsPromise();
            }

            LookAtDisposable.TryDispose();
            Unfollow();
        }
    }
}

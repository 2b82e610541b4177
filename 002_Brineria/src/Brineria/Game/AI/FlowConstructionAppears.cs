/*
 * Runs the scripted arrival of a worker at a newly placed construction site, as a focus flow tied
 * to one player building. DoInitialize runs TryInitialize to find two waypoints and fails the flow
 * if either is missing. DoStart then launches Flow, which picks the first-time intro arrival or
 * the normal arrival from a player intro flag. Each arrival path gets a worker for the building,
 * spawns its view, marks it busy, plays greeting animations, starts the construction speed-up
 * clock and may open the contract window. Gaining or losing focus adds or removes the repulsion
 * area, block clocks, camera head tracking and window state, and Stop repeats that cleanup and
 * marks the flow finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Buildings.Data;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using Cytera;
using Promises;
using Promise = BRARIMEX.Promise;
using Brineria.Game.Waypoints;
using Brineria.Game.AI.Runtime;
using BRARIMEX.Utility;

namespace Brineria.Game.AI {
    public class FlowConstructionAppears : FlowFocusObject {
        protected NPCHumanoid workerView = null;
        
        /// <summary>
        /// Records how far Flow has got; DoGetFocus reopens the contract window and camera head
        /// tracking only once this reaches WorkerAsksForSpeedup.
        /// </summary>
        public enum FlowProgress {
            None,
            SpawningWorker,
            WorkerAsksForSpeedup
        }
        
        public FlowConstructionAppears.FlowProgress flowProgress;
        protected Waypoint fakeProfessionalWaypoint = null;
        /// <summary>
        /// Captured from PlayerBaseView.IsLoading in the constructor; when true,
        /// NormalWorkerArrival skips opening the contract window, while FirstWorkerArrival does not
        /// check it.
        /// </summary>
        protected bool isLoading = false;
        protected bool isFirstConstruction = false;
        public bool canShowConstructionWindow = false;
        /// <summary>
        /// Set only by NormalWorkerArrival; FirstWorkerArrival keeps its worker in a local variable
        /// instead.
        /// </summary>
        private RuntimeWorker worker;
        
        public IDisposable LookAtDisposable {
            get;
            set;
        }
        
        /// <summary>
        /// FirstWorkerArrival polls this every frame, and DoGetFocus sets it, so the intro worker
        /// waits until the building first gains focus.
        /// </summary>
        public bool CanWorkerAppear {
            get;
            set;
        }
        
        protected override bool NeedFollow {
            get {
                return true;
            }
        }
        
        /// <summary>
        /// True when there is no contract or the contract reports complete.
        /// </summary>
        public bool ContractElapsed {
            get {
                PlayerContract contract = this.playerBuilding.Contract;
                return contract == null || contract.IsComplete();
            }
        }
        
        public FlowConstructionAppears(PlayerBuilding playerBuilding) : 
                base(playerBuilding) {
            this.isLoading = PlayerBaseView.IsLoading;
        }
        
        public override string GetName() {
            return "FlowBuildingConstructionAppears";
        }
        
        /// <summary>
        /// Turns the initialization coroutine into a promise, then runs a statement check that
        /// Failed is still unset, passing FailureReason, so a failed waypoint lookup is reported
        /// through the returned promise.
        /// </summary>
        protected override Promises.IPromise DoInitialize() {
            return this.TryInitialize().AsPromise().Then(delegate {
                return PromiseHelpers.StatementCheck(delegate {
                    return !this.Failed;
                }, this.FailureReason);
            });
        }
        
        protected override void DoStart() {
            base.DoStart();
            // The promise from Flow is created but not kept or awaited here.
            this.Flow().AsPromise();
        }
        
        protected IEnumerator TryInitialize() {
            yield return Brineria.Game.AI.AITools.WorkerInteractionWaypoint(this.playerBuilding).Then(delegate(Waypoint waypoint) {
                return this.workerWaypoint = waypoint;
            });
            yield return Promise.Yield(this.placingBuilding.DefaultProfessionalPosition().Tap(delegate(Waypoint x) {
                this.fakeProfessionalWaypoint = x;
            }));
            // Both waypoints are needed because the arrival code reads their positions through
            // delegates later on.
            if ((null == this.workerWaypoint) || (null == this.fakeProfessionalWaypoint)) {
                this.Fail(FAILED_WAYPOINT_INITIALIZATION);
                yield break;
            }
        }
        
        protected IEnumerator Flow() {
            this.flowProgress = FlowConstructionAppears.FlowProgress.SpawningWorker;
            // The building stays blocked until the worker asks for a speed-up; both arrival paths
            // unblock it at that point.
            this.placingBuilding.InteractionsBlocked = true;
            // A player who has not yet seen a construction takes the intro path.
            this.isFirstConstruction = !GameService.Active.Player.Intro.firstConstructionSeen;
            if (this.isFirstConstruction) {
                yield return this.FirstWorkerArrival().AsProxy();
            }
            else {
                yield return this.NormalWorkerArrival().AsProxy();
            }
            yield break;
        }
        
        protected IEnumerator NormalWorkerArrival() {
            WorkerGetter workerGetter = new WorkerGetter();
            this.worker = null;
            // Promise.Yield lets the coroutine wait on the lookup, and Tap stores the result in
            // the field before the null check below.
            yield return Promise.Yield(workerGetter.GetWorkerForBuilding(this.playerBuilding).Tap(delegate(RuntimeWorker x) {
                this.worker = x;
            }));
            if (null == this.worker) {
                this.Fail(Brineria.Game.AI.FlowConstructionAppears.UNABLE_TO_GET_WORKER);
                yield break;
            }
            this.worker.TrySpawnView();
            // A worker without a spawned view cannot be animated, so this is treated the same as
            // having no worker.
            if (!this.worker.HasView) {
                this.Fail(Brineria.Game.AI.FlowConstructionAppears.UNABLE_TO_GET_WORKER);
                yield break;
            }
            this.workerView = this.worker.humanoid;
            // Only this path registers the flow on the worker.
            this.worker.SetFlow(this);
            this.worker.model.Status = OccupationStatus.Busy;
            this.workerView.OccupiedBuilding = this.placingBuilding;
            this.workerView.transform.eulerAngles = this.placingBuilding.EulerRotation;
            // Positions are passed as delegates, so the waypoints are read when HumanAppears uses
            // them, not at this call.
            yield return Brineria.Game.AI.AITools.HumanAppears(this.workerView, () => this.workerWaypoint.position, () => this.fakeProfessionalWaypoint.position);
            this.LookAtDisposable = this.LookAtCamera();
            // The greeting is awaited, so the speed-up clock starts only after it finishes.
            yield return this.workerView.PlayAnimation("meet_greet", "idle", -1, false, true);
            Brineria.Game.AI.AITools.SpeedupConstructionClock(this.playerBuilding.Contract, this.workerView, this.playerBuilding);
            // This animation is not awaited; the flow moves straight on to the speed-up state.
            this.workerView.PlayAnimation("needitem", "idle", -1, false, null);
            this.flowProgress = FlowConstructionAppears.FlowProgress.WorkerAsksForSpeedup;
            this.uiConstructionFocus.blockConstructionContext = false;
            this.placingBuilding.InteractionsBlocked = false;
            // The window opens only when the game is not loading, the window is not already shown
            // and the flow's visuals have not been stopped.
            if (!this.isLoading && !WindowService.ContractWindow.Visible && !this.VisualsStopped) {
                WindowService.ContractWindow.Data.Construction = this.playerBuilding;
                UIExtensions.Open(WindowService.ContractWindow, true);
            }
            yield break;
        }
        
        protected IEnumerator FirstWorkerArrival() {
            // Waits one frame per loop until focus arrives or the contract completes on its own.
            while (!this.CanWorkerAppear && !this.ContractElapsed) {
                yield return null;
            }
            // If the contract finished while waiting, the flow ends without a worker, and the
            // intro flag stays unset for the next construction.
            if (this.ContractElapsed) {
                this.FlowState = Brineria.Game.AI.FlowState.Finished;
                yield break;
            }
            // The flag is set before the worker lookup, so the intro counts as seen even if the
            // lookup below fails.
            GameService.Active.Player.Intro.firstConstructionSeen = true;
            WorkerGetter workerGetter = new WorkerGetter();
            RuntimeWorker worker = null;
            yield return Promise.Yield(workerGetter.GetWorkerForBuilding(this.playerBuilding).Tap(delegate(RuntimeWorker x) {
                worker = x;
            }));
            if (null == worker) {
                this.Fail(Brineria.Game.AI.FlowConstructionAppears.UNABLE_TO_GET_WORKER);
                yield break;
            }
            worker.TrySpawnView();
            if (!worker.HasView) {
                this.Fail(Brineria.Game.AI.FlowConstructionAppears.UNABLE_TO_GET_WORKER);
                yield break;
            }
            this.workerView = worker.humanoid;
            worker.model.Status = OccupationStatus.Busy;
            this.workerView.OccupiedBuilding = this.placingBuilding;
            this.workerView.transform.eulerAngles = this.placingBuilding.EulerRotation;
            // The look target is computed lazily from the worker waypoint and the building
            // rotation each time it is read.
            Func<Vector3?> lookAt = delegate {
                return (Vector3?)(this.workerWaypoint.position + (this.placingBuilding.EulerRotation * 1f));
            };
            // The intro worker is placed at the waypoint with a special appear animation instead
            // of the HumanAppears call used on the normal path.
            yield return this.FirstWorkerAppearance(this.workerView, () => this.workerWaypoint.position, lookAt);
            this.LookAtDisposable = this.LookAtCamera();
            yield return this.workerView.PlayAnimation("meet_greet", "idle", -1, false, true);
            // Here the state changes before the clock starts, the reverse of the normal path.
            this.flowProgress = FlowConstructionAppears.FlowProgress.WorkerAsksForSpeedup;
            Brineria.Game.AI.AITools.SpeedupConstructionClock(this.playerBuilding.Contract, this.workerView, this.playerBuilding);
            this.workerView.PlayAnimation("needitem", "idle", -1, false, true);
            this.uiConstructionFocus.blockConstructionContext = false;
            this.placingBuilding.InteractionsBlocked = false;
            // Unlike the normal path, this check ignores isLoading.
            if (!WindowService.ContractWindow.Visible && !this.VisualsStopped) {
                WindowService.ContractWindow.Data.Construction = this.playerBuilding;
                UIExtensions.Open(WindowService.ContractWindow, true);
            }
            yield break;
        }
        
        protected override void DoGetFocus() {
            base.DoGetFocus();
            this.CreateRepulsionArea();
            this.CanWorkerAppear = true;
            // With the contract done, only the camera moves; otherwise a zone ticket keeps the
            // under-construction window's zone active until both camera moves finish, then block
            // clocks are created and the ticket released.
            if (this.ContractElapsed) {
                CameraControl.Mono.FocusToConstructionFaceByZone(this.placingBuilding, 30f, -30f, 1f, 1f);
            }
            else {
                Tickets.Ticket zoneTicket = Brineria.UI.uGUI.RectZoneExtensions.TryZoneUI(WindowService.UnderConstructionWindow).TryForceActivation().TryCreate(this);
                CameraPointViewByLivePoints liveBounds = CameraPointViewByLivePoints.Get(this.NeedFollow);
                Brineria.Game.AI.AITools.FocusBuildingAndWorkerPointView(liveBounds, this.placingBuilding, 10f, 0f, 1f, 1f).AsPromise().Done(delegate {
                    this.ViewTo(liveBounds).Done(delegate {
                        this.CreateBlockClocks();
                        zoneTicket.TryDispose();
                    });
                });
            }
            // On refocus after the worker already asked for a speed-up, the window and head
            // tracking are restored.
            if ((this.flowProgress == FlowConstructionAppears.FlowProgress.WorkerAsksForSpeedup)) {
                WindowService.ContractWindow.Data.Construction = this.playerBuilding;
                UIExtensions.Open(WindowService.ContractWindow, true);
                this.LookAtDisposable = this.LookAtCamera();
            }
        }
        
        /// <summary>
        /// Returns null when there is no worker view; otherwise turns the worker to the building
        /// rotation, disposes any earlier tracker, and tracks the camera position through a
        /// delegate so it follows camera movement.
        /// </summary>
        protected IDisposable LookAtCamera() {
            if (((null == this.workerView) || (null == this.workerView.transform))) {
                return null;
            }
            Brineria.Game.AI.AITools.SetHorizontalEulerRot(this.workerView, this.placingBuilding.EulerRotation).AsPromise();
            this.LookAtDisposable.TryDispose();
            // The field is set here, so callers that assign the return value store the same object
            // again.
            this.LookAtDisposable = Brineria.Game.AI.AITools.HeadTrackTarget(this.workerView.gameObject, () => this.camera.transform.position);
            return this.LookAtDisposable;
        }
        
        /// <summary>
        /// Closes and disposes the worker's bubble, positions the worker, optionally starts a
        /// horizontal look toward the target over 0.3, and waits for the first-appear animation.
        /// </summary>
        protected IEnumerator FirstWorkerAppearance(NPCHumanoid human, Func<Vector3> position, Func<Vector3?> lookAtTarget) {
            human.Bubble.Close(true, delegate(uGUIObject x) {
                x.TryDispose();
            });
            AlphaComponent.Begin(human.gameObject, 0f, 0f, null, false);
            human.transform.position = position();
            if (null != lookAtTarget) {
                Brineria.Game.AI.AITools.HorizontalLookAt(human, lookAtTarget, 0.3f);
            }
            yield return human.PlayAnimation("first_appear", "idle", -1, false, null);
            yield break;
        }
        
        protected void ResetRotation() {
            // Turns the worker back to the building's rotation over 0.3 without awaiting the
            // result.
            TransformExtensionMethods.SetHorizontalEuler(UnityTools.TryTransform(this.workerView), this.placingBuilding.EulerRotation, 0.3f).AsPromise();
        }
        
        /// <summary>
        /// Releases everything focus set up and ends the flow, regardless of which arrival stage
        /// was reached.
        /// </summary>
        public override void Stop() {
            base.Stop();
            this.RemoveRepulsionArea();
            this.RemoveBlockClocks();
            this.LookAtDisposable.TryDispose();
            this.Unfollow(false);
            this.FlowState = Brineria.Game.AI.FlowState.Finished;
        }
        
        protected override void DoLoseFocus() {
            base.DoLoseFocus();
            this.Unfollow(false);
            this.RemoveRepulsionArea();
            this.RemoveBlockClocks();
            HighlightService.HighlightOff(this.playerBuilding);
            // A soft focus loss leaves the contract window open; any other loss closes it.
            if (!this.SoftFocusLose) {
                UIExtensions.Close(WindowService.ContractWindow, true);
            }
            this.LookAtDisposable.TryDispose();
            // Head tracking is disposed first so the reset rotation is not overridden by the
            // camera tracker.
            this.ResetRotation();
        }
    }
}

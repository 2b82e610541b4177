/*
 * Runs the scene in which the building's assigned professional appears at the construction site
 * and then waits for the player to speed up construction. Initialization takes the professional
 * from the opening flow service, spawns its view and resolves a waypoint, calling Fail at the
 * first missing piece. DoInitialize turns any of those failures into a rejected promise. Start
 * runs the cancelable Flow coroutine, which focuses the camera, plays the appearance, notifies the
 * helipad flow, starts camera head tracking and leaves the flow waiting for user input. Focus
 * changes either re-run the camera focus or drop it together with head tracking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI;
using Brineria.IO;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;

namespace Brineria.Game.AI.Flow
{
    public class FlowProfessionalBuildingConstructionAppears : FlowFocusObject
    {
        /// <summary>
        /// Tracks the current stage; DoGetFocus checks it and reopens the construction buttons only
        /// once the professional is waiting for the speedup.
        /// </summary>
        public FlowOperations flowOperations;
        protected Brineria.Game.AI.Runtime.RuntimeProfessional professional;
        protected NPCHumanoid professionalView;

        /// <summary>
        /// The flow starts in FlowState.None; Flow later moves it to Running and then to
        /// WaitingForUserInput.
        /// </summary>
        public FlowProfessionalBuildingConstructionAppears(PlayerBuilding playerBuilding) : base(playerBuilding)
        {
            FlowState = Brineria.Game.AI.FlowState.None;
        }

        public enum FlowOperations
        {
            None,
            ProfessionalAppearing,
            WaitingForSpeedup
        }

        /// <summary>
        /// Head-tracking handle from LookAtCamera; it is disposed on focus loss and before a new
        /// one is created.
        /// </summary>
        public System.IDisposable LookAtDisposable { get; set; }

        public override string GetName()
        {
            return "FlowProfessionalBuildingConstructionAppears";
        }

        protected override IPromise DoInitialize()
        {
            // TryInitialize runs to completion first, and the promise then rejects with
            // FailureReason if any step called Fail.
            return Promises.PromiseHelpers.AsPromise(TryInitialize()).Then(() =>
            {
                return Promises.PromiseHelpers.StatementCheck(() => { return !Failed; }, FailureReason);
            });
        }

        protected IEnumerator TryInitialize()
        {
            professional = BuildingOpeningFlowService.Mono.professional;
            if (professional == null)
            {
                Fail(UNABLE_TO_GET_PROFESSIONAL);
                yield break;
            }

            professional.model.AssignedPlayerBuilding = playerBuilding;
            professional.model.IsFake = false;
            // The professional is bound to this building and marked not fake before its view
            // spawns. A null humanoid after spawning counts as the same failure as a missing
            // professional.
            professional.TrySpawnView();
            professionalView = professional.humanoid;
            if (professionalView == null)
            {
                Fail(UNABLE_TO_GET_PROFESSIONAL);
                yield break;
            }

            // Registers this flow on the professional and disables repulsion on its view before it
            // moves to the waypoint.
            professional.SetFlow(this);
            professionalView.view.CanBeRepulsed = false;
            //Get building waypoint for prof
            yield return BRARIMEX.Promise.Yield(placingBuilding.DefaultProfessionalPosition()
                .Tap(x => { professionalWaypoint = x; }));
            // The Tap callback fills the waypoint; if the promise yields none, the flow fails with
            // FAILED_WAYPOINT_INITIALIZATION.
            if (professionalWaypoint == null)
            {
                Fail(FAILED_WAYPOINT_INITIALIZATION);
                yield break;
            }
        }

        protected override void DoStart()
        {
            base.DoStart();
            // The coroutine is kept as a cancelable promise in FlowProcess, so it can be cancelled
            // through that field.
            FlowProcess = Promises.PromiseHelpers.AsCancelable(Flow());
        }

        protected IEnumerator Flow()
        {
            FlowState = Brineria.Game.AI.FlowState.Running;
            flowOperations = FlowOperations.ProfessionalAppearing;
            // Interactions with the building stay blocked from here until the greeting, speedup
            // clock and context buttons are set up at the end of Flow.
            placingBuilding.InteractionsBlocked = true;
            // Both clips are warmed up in the people item pool before the camera moves and before
            // either is played below.
            var forcedAppear = professional.animationPlayer.ForcedPlaybackInfo("appear");
            var forceMeetGreet = professional.animationPlayer.ForcedPlaybackInfo("meet_greet");
            var forceList = new List<AnimationPlaybackInfo> { forcedAppear, forceMeetGreet };
            yield return RuntimePeopleItemPool.Mono.WarmUpItems(forceList);

            // The camera focus finishes before the professional appears at the waypoint.
            yield return GetFocusCoroutine().AsProxy();
            yield return ProfessionalAppears();

            // After the jump down, the opening flow service is told, and the helipad's
            // FlowProfessionalArrives, if there is one, is allowed to finish.
            BuildingOpeningFlowService.ProfJumpedFromRoof();
            ProfJumpedDownNotification();
            LookAtDisposable = LookAtCamera();
            // Waits for meet_greet, which hands over to idle, before the speedup clock and the
            // needitem animation start.
            yield return professionalView.PlayAnimation("meet_greet", "idle", -1f, false, true);
            AITools.SpeedupConstructionClock(playerBuilding.Contract, professionalView, playerBuilding);
            professionalView.PlayAnimation("needitem");
            professionalView.OccupiedBuilding = placingBuilding;
            // Context buttons open here only while visuals run; DoGetFocus reopens them later once
            // the stage is WaitingForSpeedup.
            if (!VisualsStopped)
            {
                playerBuilding.OpenConstructionContextButtons();
            }

            placingBuilding.InteractionsBlocked = false;
            flowOperations = FlowOperations.WaitingForSpeedup;
            FlowState = Brineria.Game.AI.FlowState.WaitingForUserInput;
        }


        public IEnumerator ProfessionalAppears()
        {
            // The facing is computed once from the waypoint, while the position is passed as a
            // getter that HumanAppears reads itself.
            var lookAt = placingBuilding.FrontRotation(professionalWaypoint.position);
            yield return professionalView.HumanAppears(() => professionalWaypoint.position,
                () => { return lookAt; });
        }

        public void ProfJumpedDownNotification()
        {
            // Returns quietly when there is no helipad building or when its focus flow is not a
            // FlowProfessionalArrives.
            var building = BuildingManager.GetHelipadBuilding();
            if (building == null)
            {
                return;
            }

            var flow = building.FlowFocusObject as FlowProfessionalArrives;
            if (flow != null)
            {
                flow.CanFinish = true;
            }
        }

        protected System.IDisposable LookAtCamera()
        {
            // Returns null and starts no tracking if the view or its transform is missing.
            if (professionalView == null || professionalView.transform == null)
            {
                return null;
            }

            // Starts the turn toward the building's rotation without waiting for it. It then
            // replaces any earlier head track with one that reads the camera position each time it
            // is queried.
            Promises.PromiseHelpers.AsPromise(professionalView
                .SetHorizontalEulerRot(placingBuilding.EulerRotation));
            LookAtDisposable.TryDispose();

            LookAtDisposable = professionalView.gameObject.HeadTrackTarget(() =>
            {
                return camera.transform.position;
            });
            return LookAtDisposable;
        }

        protected override void DoGetFocus()
        {
            base.DoGetFocus();
            UnityEngine.Debug.Log("got focus in prof building");
            Promises.PromiseHelpers.AsPromise(GetFocusCoroutine());

            // While waiting for the speedup, the focus coroutine is started again and the
            // construction buttons reopen.
            if (flowOperations == FlowOperations.WaitingForSpeedup)
            {
                Promises.PromiseHelpers.AsPromise(GetFocusCoroutine());
                playerBuilding.OpenConstructionContextButtons();
            }
        }

        protected override void DoLoseFocus()
        {
            base.DoLoseFocus();
            Unfollow(false);
            UnityEngine.Debug.Log("Lost focus in prof building");
            // In the shown code, only Flow creates the head track, through LookAtCamera; regaining
            // focus does not recreate it.
            LookAtDisposable.TryDispose();
        }

        protected IEnumerator GetFocusCoroutine()
        {
            // The under-construction zone UI ticket is held only while the camera moves and is
            // disposed afterwards.
            var zoneTicket = WindowService.UnderConstructionWindow.TryZoneUI().TryForceActivation()
                .TryCreate(this);
            var view = CameraPointViewByLivePoints.Get(NeedFollow);
            yield return Promises.PromiseHelpers.AsPromise(
                    AITools.FocusBuildingAndProfPointView(view, placingBuilding, 10f, 0f, 1f, 1f))
                .Then(() => ViewTo(view));
            zoneTicket.TryDispose();

            // The repulsion area and block clocks are created after every focus pass, including
            // the one Flow runs.
            CreateRepulsionArea();
            CreateBlockClocks();
        }
    }
}

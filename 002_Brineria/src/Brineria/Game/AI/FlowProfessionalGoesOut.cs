/*
 * Runs the scene in which the professional and a worker meet at the building before a waiting flow
 * takes over. Initialization first checks that the building's first required item is the award of
 * some collection. It then resolves the professional and worker waypoints, the professional and a
 * worker, and their spawned views, failing with a named reason at the first gap. Flow focuses the
 * building, lets the worker appear while the professional turns toward it, follows it and greets
 * once close. It then clears head tracking, frees the worker, turns both to the camera and hands
 * over to a new FlowProfWaitingForItems. Focus changes add and remove the repulsion area and the
 * UI block as a pair.
 */
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.UI;
using System.Collections;
using Brineria.Game.AI.Runtime;
using System.Collections.Generic;
using BRARIMEX;
using Promises;
using System;
using Brineria.Game.Waypoints;
using BRARIMEX.Extensions;

namespace Brineria.Game.AI
{
	public class FlowProfessionalGoesOut : FlowFocusObject
    {
        public FlowProfessionalGoesOut(PlayerBuilding playerBuilding) : base(playerBuilding) { }
        /// <summary>
        /// Failure reason used when no collection has the building's first required item as its
        /// award.
        /// </summary>
        public const string BUILDING_NEEDS_NO_PROF = "BUILDING_NEEDS_NO_PROF";

        protected Brineria.Game.UI.IFinderWindow finderWindow;

        protected Brineria.Game.AI.Runtime.RuntimeProfessional professional;
        public NPCHumanoid professionalView;

        private Brineria.Game.AI.Runtime.RuntimeWorker worker;
        public NPCHumanoid workerView;

        public override string GetName() => "FLOW_PROF_GOES_OUT";

        protected override IPromise DoInitialize()
        {
            // Failures from TryInitialize surface as a rejected promise that carries
            // FailureReason.
            return Promises.PromiseHelpers.AsPromise(TryInitialize()).Then(() => {
                return Promises.PromiseHelpers.StatementCheck(() => { return !Failed; }, FailureReason);
            });
        }

        protected IEnumerator TryInitialize()
        {
            // Only the first required item is checked, so RequireItems needs at least one entry
            // for this index to succeed.
            var require = buildingEntity.RequireItems[0];
            var collection = GameData.Collections.Find(x => x.Award.ItemID == require.ItemID);
            if (collection == null)
            {
                Fail(BUILDING_NEEDS_NO_PROF);
                yield break;
            }
            
            //Get building waypoint for prof
            yield return AITools.ProfessionalInteractionWaypoint(playerBuilding).ThenPerformAction(profWp => {
                professionalWaypoint = profWp;
            });
            if (professionalWaypoint == null)
            {
                Fail(FAILED_WAYPOINT_INITIALIZATION);
                yield break;
            }


            yield return AITools.WorkerInteractionWaypoint(playerBuilding).Then(wp => workerWaypoint = wp);
            if (workerWaypoint == null)
            {
                Fail(FAILED_WAYPOINT_INITIALIZATION);
                yield break;
            }

            professional = BuildingOpeningFlowService.Mono.professional;
            if (professional == null)
            {
                Fail(UNABLE_TO_GET_PROFESSIONAL);
                yield break;
            }
            professional.TrySpawnView();
            // Both HasView and a non-null humanoid are required after spawning; if either is
            // missing, the flow fails with UNABLE_TO_GET_PROFESSIONAL.
            professional.model.AssignedPlayerBuilding = playerBuilding;
            if (!professional.HasView)
            {
                Fail(UNABLE_TO_GET_PROFESSIONAL);
                yield break;
            }
            professionalView = professional.humanoid;
            if (professionalView == null)
            {
                Fail(UNABLE_TO_GET_PROFESSIONAL);
                yield break;
            }
            professional.SetFlow(this);

            // get worker
           
            var workerGetter = new WorkerGetter();
            // WorkerGetter resolves a worker for this building asynchronously, and Tap captures
            // the result; a null result fails with UNABLE_TO_GET_WORKER.
            yield return BRARIMEX.Promise.Yield(workerGetter.GetWorkerForBuilding(playerBuilding).Tap(x => { worker = x; }));
            if (worker == null)
            {
                Fail(UNABLE_TO_GET_WORKER);
                yield break;
            }
            worker.TrySpawnView();
            worker.SetFlow(this);
            workerView = worker.humanoid;
            if (workerView == null || !worker.HasView)
            {
                Fail(UNABLE_TO_GET_WORKER);
                yield break;
            }
        }

        protected override void DoStart()
        {
            base.DoStart();
            FlowProcess = Promises.PromiseHelpers.AsCancelable(Flow());
        }

        protected IEnumerator Flow()
        {
            FlowState = Brineria.Game.AI.FlowState.Running;
            // Repulsion on the professional's view is turned off before it moves toward the
            // worker.
            professionalView.view.CanBeRepulsed = false;
            BuildingOpeningFlowService.ProfessionalStartsSearch(placingBuilding);

            // First focus to the building waypoint
            yield return FocusBuildingWaypoints(playerBuilding);

            // Both goes to the waypoint 
            parallel.Add(new PromiseIEnumerator(() => 
            {
                // Worker branch: it appears using the worker waypoint getter plus the professional
                // waypoint getter, then plays meet_greet; any rejection in this branch is only
                // logged.
                return AITools.HumanAppears(workerView, () => workerWaypoint.position, 
                () => professionalWaypoint.position)
                .Then(w => w.PlayAnimation("meet_greet"))
                .Catch(UnityEngine.Debug.Log);
            }));



            // prof follows worker
            ICancelablePromise profFollowsWorker = null;
            // Professional branch: it turns toward the worker over 0.3 seconds, starts
            // FollowTarget, waits for closeness, pauses one second, plays meet_greet and then
            // cancels the follow.
            parallel.Add(new PromiseIEnumerator(() =>
            {                
                return   Promises.PromiseHelpers.AsPromise(AITools.HorizontalLookAt(
                       professionalView,
                       () => workerView.transform.position, 0.3f))
                   .ThenPerformAction(() => {
                       PromiseHelpers.WhenFunc(() => {
                           var w = workerView.view.outfitter.GetBoneByPosition(PeopleItemPosition.Head);
                           // Distance is the plain Vector3 length from the professional's position
                           // to the worker's head bone; for example, a gap of 10 units passes this
                           // 16 check but not the 9 check below.
                           var distance = UnityEngine.Vector3.Magnitude(
                               professionalView.transform.position - w.transform.position);
                           return distance <= 16f;
                       });
                   })
                   .ThenPerformAction(() => {
                       profFollowsWorker =
                           AITools.FollowTarget(professionalView, workerView);
                   })
                   .Then(() => PromiseHelpers.WhenFunc(() =>
                   {
                       var w = workerView.view.outfitter.GetBoneByPosition(PeopleItemPosition.Head);
                       var distance = UnityEngine.Vector3.Magnitude(
                           professionalView.transform.position -
                           w.transform.position);
                       // The follow continues until the gap to the head bone is at most 9 units.
                       return distance <= 9f;
                   }, 4f))
                   .Then(() => PromiseHelpers.Delay(1f))
                   .Then(() => professionalView.PlayAnimation("meet_greet"))
                   .ThenPerformAction(() =>
                   {
                       // profFollowsWorker is set only after FollowTarget has run, so the null
                       // check skips cancelling a follow that never started.
                       if (profFollowsWorker!=null)
                       {
                           profFollowsWorker.Cancel();
                       }
                   });
               
            }));


            // Both branches must finish before the shared group is cleared for reuse below.
            yield return parallel.WaitForAll();
            parallel.Clear();

            // delete head tracking blabla
            List<System.IDisposable> disposables = new List<IDisposable>
            {
                professionalView.DisableTracking(),
                workerView.DisableTracking()
            };
            // Each handle returned by DisableTracking is disposed at once, then the list is
            // cleared.
            disposables.ForEach(item => item.TryDispose());
            disposables.Clear();

            // The worker is set back to Free once both greetings are done.
            worker.model.Status = OccupationStatus.Free;

            // The turn to the camera is skipped when visuals are stopped; the handover below runs
            // either way.
            if (!VisualsStopped)
            {

                // prof and worker look at camera in 0.3f.

                parallel.Add(workerView.HorizontalLookAt(() => cameraTransform.position, 0.3f));
                parallel.Add(professionalView.HorizontalLookAt(() => cameraTransform.position, 0.3f));
                
                yield return parallel.GroupRunner();
                parallel.Clear();
            }


            // This flow is marked Finished before a FlowProfWaitingForItems is built on the
            // opening flow service and assigned to the building.
            FlowState = Brineria.Game.AI.FlowState.Finished;
            var flow = BuildingOpeningFlowService.Mono;
            // professional goes back with worker
            FlowProfWaitingForItems profNearBuildingFlow = new FlowProfWaitingForItems(flow);
            profNearBuildingFlow.AssignToBuilding(true);

            // This is set after AssignToBuilding, so it applies to whichever flow the placing
            // building holds at that moment.
            placingBuilding.FlowFocusObject.FlowState = Brineria.Game.AI.FlowState.Running;


        }

        protected override void DoGetFocus()
        {
            base.DoGetFocus();
            // The repulsion area and UI block exist only while this flow has focus; DoLoseFocus
            // removes both.
            CreateRepulsionArea();
            CreateBlockUI();
        }

        protected override void DoLoseFocus()
        {
            base.DoLoseFocus();
            RemoveRepulsionArea();
            RemoveBlockUI();
        }

        protected IEnumerator ShowFinderWindow()
        {
            // Opens the flow finder window and keeps the result in finderWindow once the promise
            // resolves.
            yield return BRARIMEX.Promise.Yield(AITools.OpenFlowFinderWindow().Tap(x => finderWindow = x));
        }
    }
}

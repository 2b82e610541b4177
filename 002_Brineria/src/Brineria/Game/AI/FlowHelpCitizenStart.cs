/*
 * Runs a tutorial step in which the player drags a sad citizen onto a pedestrian waypoint of the
 * building being placed. TryInitialize spawns the citizen ten units from the worker waypoint.
 * DoStart registers the step with the automation system and runs ExecuteFlow as a cancelable
 * process. ExecuteFlow locks the camera, tightens the NpcDragManager statics, shows a guiding
 * finger and a blinking highlight, and repeats until the citizen's behavior belongs to a
 * FlowHelpCitizenContractOffer. The flowProgress field links the parts: automation availability
 * reads it, and the cleanup uses it to decide whether the statics and camera lock still need
 * restoring.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brineria.Collections;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Components;
using Brineria.Game.Jobs;
using Brineria.Game.UI.uGUI;
using Brineria.Game.Waypoints;
using Brineria.UI;
using Brineria.Automation;
using Promises;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using UnityEngine;

namespace Brineria.Game.AI
{
    public class FlowHelpCitizenStart : FlowFocusObject, IAutomationUnit, IAutomationBehavior
    {
        /// <summary>
        /// Progress moves forward in declaration order: None until ExecuteFlow finishes setup, then
        /// WaitingForDrag, then Dragging once a drag is seen, then FinishedDrag after the
        /// hand-over.
        /// </summary>
        public enum FlowProgress
        {
            None,
            WaitingForDrag,
            Dragging,
            FinishedDrag
        }

        public RuntimeNpc runtimeNpc;
        private GameQueueObject queueObject;
        public FlowHelpCitizenStart.FlowProgress flowProgress = FlowHelpCitizenStart.FlowProgress.None;
        Waypoint wayPoint;
        ICancelablePromise blinkDecor;
        Vector3 returnPosition;
        /// <summary>
        /// Holds the NpcDragManager.MAX_COLLISION_DISTANCE value from before the flow tightened it,
        /// so that both exit paths can restore it.
        /// </summary>
        float maxColDistance;

        public FlowHelpCitizenStart(PlayerBuilding playerBuilding) : base(playerBuilding)
        {
        }

        /// <summary>
        /// Both automation interfaces report availability only while the flow waits for the first
        /// drag, after the camera lock and waypoint choice are in place.
        /// </summary>
        bool IAutomationUnit.IsAvailable
        {
            get
            {
                return flowProgress == FlowProgress.WaitingForDrag;
            }
        }

        bool IAutomationBehavior.IsAvailable
        {
            get
            {
                return flowProgress == FlowProgress.WaitingForDrag;
            }
        }
        public override string GetName()
        {
            return "FlowHelpCitizenStart";
        }

        /// <summary>
        /// Runs TryInitialize as a promise, then passes the Failed flag and FailureReason to
        /// StatementCheck, so a failed setup still ends the promise chain through that check.
        /// </summary>
        protected override IPromise DoInitialize()
        {
            return PromiseHelpers.AsPromise(this.TryInitialize()).Then(() =>
            {
                return PromiseHelpers.StatementCheck(() => 
                {
                    return !Failed;
                }, FailureReason);
            });
        }

        protected IEnumerator TryInitialize()
        {
            yield return AITools.WorkerInteractionWaypoint(playerBuilding).Then((Waypoint waypoint) => workerWaypoint = waypoint);
            CameraControl.Mono.Touch.RemoveRedefine(RotateByLeftMouse.Default);

            // Takes a citizen that has no view yet, so TrySpawnView below creates a fresh one for
            // this step.
            runtimeNpc = npcManager.GetCitizen((RuntimeCitizen x) => !x.HasView);

            runtimeNpc.Gender = UnityEngine.Random.value > 0.5f ? NpcGender.Female : NpcGender.Male;
            runtimeNpc.Mood = Mood.Sad;
            runtimeNpc.TrySpawnView();
            runtimeNpc.SetFlow(this);
            runtimeNpc.peopleView.CanBeRepulsed = false;

            // Places the citizen 10 units against the placed object's right axis from the worker
            // waypoint. For example, with right = (1,0,0) and the waypoint at (5,0,5), the citizen
            // stands at (-5,0,5). This spot is also given to each drag behavior as its return
            // position.
            returnPosition = workerWaypoint.position - placingWrapper.RootGameObject.transform.right * 10f;
            runtimeNpc.GameObject.transform.position = returnPosition;
            runtimeNpc.npcViewSettings.ShowMoodIcon(runtimeNpc.Mood);
            AITools.HorizontalLookAt(runtimeNpc.humanoid, () => CameraControl.Mono.transform.position, 0.3f);
            yield break;
        }

        protected override void DoStart()
        {
            AutomationSystem.SubmitUnit(this, -228);
            this.FlowProcess = PromiseHelpers.AsCancelable(ExecuteFlow());
            // Runs on completion or cancellation. Statics and the camera lock are restored only in
            // WaitingForDrag or Dragging. At None nothing has changed yet, and at FinishedDrag
            // ExecuteFlow has already restored them.
            this.FlowProcess.Always(() => {
				AutomationSystem.RemoveUnit(this);
				queueObject.TryComplete();
				if (flowProgress == FlowProgress.WaitingForDrag || flowProgress == FlowProgress.Dragging)
				{
					NpcDragManager.MAX_COLLISION_DISTANCE = maxColDistance;
					NpcDragManager.HIGHLIGHT_RADIUS = NpcDragManager.GetDefaultHightlightRadius();
					CameraControl.Mono.Blocker.SetBlock(CameraBlockFlags.All, false);
				}
			});
        }

        IEnumerator ExecuteFlow()
        {
            this.FlowState = FlowState.Running;

            // Enqueues an entry with an empty Func that stays in the window queue until Complete
            // at the end of ExecuteFlow or TryComplete in the cleanup.
            queueObject = new GameQueueObject
            {
                Context = this,
                Priority = -1000,
                Func = delegate(GameQueueObject a)
                {
                }
            };

            WindowSystem.Mono.Queue.Enqueue(queueObject);

            yield return new WaitForSeconds(1);
            runtimeNpc.Focuser.Attach("HUMAN");
            AITools.HorizontalLookAt(runtimeNpc.humanoid, () => CameraControl.Mono.transform.position, 0.3f);
            runtimeNpc.humanoid.canFixCameraBeforeDrag = false;
            // The value is saved before flowProgress becomes WaitingForDrag, so the cleanup never
            // restores from an unset field.
            maxColDistance = NpcDragManager.MAX_COLLISION_DISTANCE;
            flowProgress = FlowHelpCitizenStart.FlowProgress.WaitingForDrag;
            // The camera is locked during the guided drag and unlocked after the hand-over or when
            // the step ends early.
            CameraControl.Mono.Blocker.SetBlock(CameraBlockFlags.All, true);

            WaypointManager waypointService = Services.Get<WaypointManager>(null);
            BuildingWaypoints buildingWaypoints = waypointService.GetBuildingWaypoints(placingBuilding);
            // Chooses a pedestrian waypoint whose interaction the citizen can perform. It stays
            // marked busy only until the first drag starts.
            wayPoint = buildingWaypoints.GetWaypoint(WaypointsLayerCode.Pedestrian, (Waypoint waypoint) => runtimeNpc.CanDoInteraction(waypoint.Interaction));
            wayPoint.Busy = true;

            FocusBuilding();

            // Tightens the drag snap distance so the citizen only lands when dropped close to a
            // spot; the saved value is restored after the loop, or when the flow process ends
            // early.
            NpcDragManager.MAX_COLLISION_DISTANCE = 1f;
            NpcDragManager.HIGHLIGHT_RADIUS = 1;

            uGUITutorialFinger finger = uGUIRegistry.Get<uGUITutorialFinger>();
            finger.owner = runtimeNpc;
            finger.SetRotation(0);

            // Each round reclaims the citizen, restarts the highlight, animation, look-through
            // targets and finger hint, then waits for a drag to start and end. A drop that does
            // not hand the citizen to the contract-offer step starts another round.
            do
            {
                runtimeNpc.SetFlow (this);
                // The previous blink coroutine is cancelled before a new one starts, so only one
                // highlight toggles the decor at a time.
                blinkDecor.TryCancel();
                blinkDecor = PromiseHelpers.AsCancelable(BlinkHightlight(this.wayPoint.Decor));

                Animator animator = runtimeNpc.GameObject.GetComponent<Animator>();
                animator.CrossFade("need_item_mirror", 0.3f, 0);

                CameraLookThrough.Mono.ClearActive();
                CameraLookThrough.Mono.AddTarget(runtimeNpc.peopleView.ObjectWithBounds);
                CameraLookThrough.Mono.AddTarget(placingWrapper.objectWithBounds);

                ICancelablePromise fingerHelp = PromiseHelpers.AsCancelable(FingerHelp());
                //Wait for drag start
                while (!(runtimeNpc.BehaviorController.CurrentBehavior is DraggingBehaviorDescription)) {
                    yield return null;
                }
                fingerHelp.TryCancel ();
                if (finger.owner == runtimeNpc) {
                    finger.Close();
                }
                wayPoint.Busy = false;
                blinkDecor.Cancel();

                flowProgress = FlowHelpCitizenStart.FlowProgress.Dragging;
                DraggingBehaviorDescription dragBehavior = runtimeNpc.BehaviorController.CurrentBehavior as DraggingBehaviorDescription;
                // The route runs straight from where the drag began to the chosen waypoint.
                // raycastOnlyTerrain limits drag raycasts to the terrain.
                dragBehavior.DragRoute = new DragRoute(new List<Vector3>
                {
                    runtimeNpc.GameObject.transform.position,
                    wayPoint.position
                });
                dragBehavior.returnPosition = returnPosition;
                dragBehavior.raycastOnlyTerrain = true;

                //Wait for drag end
                while (runtimeNpc.IsDragged() && runtimeNpc.humanoid.DragState == NpcDragState.Drag)
                {
                    yield return null;
                }
                // After a drop that did not reach the next step, the citizen is taken back into
                // this flow so the next round starts from a known behavior.
                if (!CanFinish())
                {
                    runtimeNpc.SetFlow (this);
                }
                // One frame passes before CanFinish is checked again at the loop condition.
                yield return null;
            }
            while (!CanFinish());

            // Normal exit restores the saved statics and unlocks the camera. Setting FinishedDrag
            // afterwards keeps the Always cleanup from restoring them a second time.
            NpcDragManager.MAX_COLLISION_DISTANCE = maxColDistance;
            NpcDragManager.HIGHLIGHT_RADIUS = NpcDragManager.GetDefaultHightlightRadius();
            CameraControl.Mono.Blocker.SetBlock(CameraBlockFlags.All, false);
            flowProgress = FlowHelpCitizenStart.FlowProgress.FinishedDrag;
            runtimeNpc.humanoid.canFixCameraBeforeDrag = true;
            this.FlowState = FlowState.Finished;

            yield return new WaitForSeconds(0.1f);
            queueObject.Complete();
        }

        /// <summary>
        /// Frames the placed building and the citizen with the view size fixed at 0.95. ExecuteFlow
        /// ignores the returned promise, so the flow does not wait for the camera to arrive.
        /// </summary>
        IPromise FocusBuilding()
        {
            BuildingFocuser buildingFocuser = new BuildingFocuser();
            buildingFocuser.AddBuilding(placingBuilding)
            .AddRuntimeNpc(runtimeNpc, null, 2);
            CameraPointViewByLivePoints pointView = buildingFocuser.GetPointView(false);

            pointView.SetMinMaxSize(0.95f, 0.95f);
            return ViewTo(pointView);
        }

        /// <summary>
        /// Waits until no drag is active, plus one second, before showing the finger. The finger's
        /// start and end points come from functions that project the points one unit above the
        /// citizen and above the waypoint into screen space.
        /// </summary>
        protected IEnumerator FingerHelp()
        {
            while (runtimeNpc.humanoid.DragState != NpcDragState.None)
            {
                yield return null;
            }
            yield return new WaitForSeconds(1);

            uGUITutorialFinger finger = uGUIRegistry.Get<uGUITutorialFinger>();
            finger.owner = runtimeNpc;
            finger.SetRotation(0);

            LiveValue.UseFunction<Vector2>(finger.moveMotion.from, () => CameraControl.Mono.camera.WorldToScreenPoint(runtimeNpc.GameObject.transform.position + Vector3.up), false);
            LiveValue.UseFunction<Vector2>(finger.moveMotion.to, () => CameraControl.Mono.camera.WorldToScreenPoint(wayPoint.position + Vector3.up), false);
            finger.Open (false);
        }

        /// <summary>
        /// True only when the citizen's current behavior is a flow behavior owned by a
        /// FlowHelpCitizenContractOffer. Any other behavior, including dragging or this flow,
        /// counts as not finished.
        /// </summary>
        protected bool CanFinish()
        {
            FlowBehaviorDescription currentFlowBehavior = runtimeNpc.BehaviorController.CurrentBehavior as FlowBehaviorDescription;
            if (currentFlowBehavior == null) {
                return false;
            }
            return currentFlowBehavior.flowFocusObject is FlowHelpCitizenContractOffer;
        }

        #region Automation

        /// <summary>
        /// Wraps AutomationDragAction in a promise. The returned unit action is tied to that
        /// promise.
        /// </summary>
        public IUnitAction Resolve(IAutomationActor actor)
        {
            IPromise promise = PromiseHelpers.AsPromise(AutomationDragAction());
            promise.Done(() =>
            {
                Debug.Log("FINISHED LOL");
            });
            return new PromiseUnitAction(promise);
        }

        /// <summary>
        /// Fakes a pointer drag. The one-frame wait lets ExecuteFlow see the drag behavior and set
        /// its route. The citizen is then placed on the waypoint, and a job there, if DecorManager
        /// returns one, is applied at once. The final five-second wait delays the promise's
        /// resolution.
        /// </summary>
        public IEnumerator AutomationDragAction()
        {
            DraggingBehaviorDescription dragBehavior = new DraggingBehaviorDescription(NpcDragType.PointerDrag);
            runtimeNpc.BehaviorController.SetBehaviorSilent(dragBehavior);
            yield return null;
            runtimeNpc.GameObject.transform.position = wayPoint.position;
            RuntimeJob runtimeJob = DecorManager.Mono.GetJob(wayPoint, runtimeNpc, false);
            if (runtimeJob != null)
            {
                JobBehaviorDescription jobBehavior = new JobBehaviorDescription(runtimeJob, JobInitiator.Wandering);
                runtimeNpc.BehaviorController.SetNextBehavior(jobBehavior);
                runtimeNpc.BehaviorController.ApplyNextBehavior();
            }
            yield return new WaitForSeconds(5);
        }

        public IAutomationBehavior Behavior
        {
            get
            {
                return this;
            }
        }

        #endregion

        /// <summary>
        /// Toggles the job-allowed highlight on and off every half second. The loop never ends by
        /// itself, so it stops only when its cancelable promise is cancelled.
        /// </summary>
        protected IEnumerator BlinkHightlight(Decor decor)
        {
            while (true)
            {
                NpcDragManager.Mono.HighlightDecor(decor, NpcDragManager.HighlightType.JobAllowed, NpcDragManager.DecorHighlightMode.Drag);
                yield return new WaitForSeconds(0.5f);
                NpcDragManager.Mono.HighlightDecor(decor, NpcDragManager.HighlightType.None, NpcDragManager.DecorHighlightMode.None);
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// The repulsion area and UI and clock blocks are created only once the camera focus
        /// promise is done. The citizen is kept from being repulsed while focused.
        /// </summary>
        protected override void DoGetFocus()
        {
            base.DoGetFocus();
            PromiseHelpers.AsPromise(FocusBuilding()).Done(() =>
            {
                this.CreateRepulsionArea();
                this.CreateBlockUI();
                this.CreateBlockClocks();
            });
            if (runtimeNpc != null)
            {
                runtimeNpc.peopleView.CanBeRepulsed = false;
            }
        }

        /// <summary>
        /// Reverses DoGetFocus right away and lets the citizen be repulsed again.
        /// </summary>
        protected override void DoLoseFocus()
        {
            base.DoLoseFocus();
            this.RemoveRepulsionArea();
            this.RemoveBlockClocks();
            this.RemoveBlockUI();
            if (runtimeNpc != null)
            {
                runtimeNpc.peopleView.CanBeRepulsed = true;
            }
        }
    }
}

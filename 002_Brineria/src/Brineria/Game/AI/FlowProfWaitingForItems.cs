/*
 * Keeps a professional NPC standing at a building and, when the flow gets focus or a click, frames
 * the building, opens a finder window, turns the NPC toward the camera, plays its greeting and
 * need-item animations, then opens a context window for the flow's item collection. The
 * constructor binds the professional to this flow and to the building. DoLoseFocus undoes the
 * focus work: it unsubscribes the close click, cancels the look-at, restores the NPC's facing and
 * cancels the click coroutine. Stop marks the flow Finished before running that cleanup.
 */
using System.Collections;
using CityBuilder.Buildings.Wrappers;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using Promises;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.UI;
using Brineria.UI.uGUI;

namespace Brineria.Game.AI {
    public class FlowProfWaitingForItems : FlowFocusObject
    {
        public NPCHumanoid professionalView;
        public BuildingOpeningFlow Flow
        {
            get;
            protected set;
        }

        public ICancelablePromise OnClickFlow { get; protected set; }
        public bool BlockUI { get; set; }
 
        protected ICancelablePromise CancelableLookAt;
        protected IFinderWindow finderWindow;
        protected Brineria.Game.AI.Runtime.RuntimeProfessional professional;

        public FlowProfWaitingForItems(BuildingOpeningFlow flow) : base(flow.playerBuildingEntity)
        {
            Flow = flow;
            professional = Flow.professional;
            // Without a professional the flow is still built, but no NPC is bound and
            // professionalView stays null.
            if(professional == null){return;}   
            professional.SetFlow(this);
            professionalView = professional.humanoid;
            // The view is made non-repulsible and marked as occupying the building this flow
            // places.
            professionalView.view.CanBeRepulsed = false;
            professionalView.OccupiedBuilding = placingBuilding; 
        }

        protected override void DoGetFocus ()
        {
            // Focus does nothing while the flow is in the None state, so no repulsion area or
            // click coroutine exists for it yet.
            if (FlowState == FlowState.None)
            {
                return;
            }       
            base.DoGetFocus ();
            CreateDisposables();
            // The coroutine is kept as a cancelable promise so DoLoseFocus can cut the greeting
            // sequence short.
            OnClickFlow = ClickOnBuilding().AsCancelable();
        }

        public override string GetName()
        {
            return "FlowProfWaitingForItems";
        }

        protected override IPromise DoInitialize()
        {
            return Defer.Resolve();
        }

        public override void Stop()
        {
            base.Stop();
            // Finished is set before DoLoseFocus so the cleanup past the None check runs, and any
            // later ClickOnBuilding exits at once.
            FlowState = FlowState.Finished;
            DoLoseFocus();
        }

        public override void DoReceiveClick()
        {
            // A click re-runs the full focus path, recreating the repulsion area and a fresh click
            // coroutine.
            if (!LogicStopped)
            {
                DoGetFocus();
            }
        }

        protected override void DoLoseFocus ()
        {
            base.DoLoseFocus ();
            Unfollow(true);

            var uGUIWindow = finderWindow as uGUIFinderWindow;
            if (uGUIWindow != null)
            {
                // Undoes the subscription made in ClickOnBuilding.
                uGUIWindow.@_.X.Events.TryUnsubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, OnFinderWindowCloseClick);
            }
            // None is the state in which DoGetFocus created nothing, so there is nothing further
            // to undo.
            if (FlowState == FlowState.None)
            {
                return;
            }
            CancelableLookAt.TryCancel();
            // Turns the NPC back to the building's yaw, replacing the camera-facing rotation from
            // FollowTarget.
            professionalView.TryTransform().SetHorizontalEuler(placingBuilding.EulerRotation).AsPromise();
            DisposeDisposables(); 
            OnClickFlow.TryCancel ();
        }

        protected IEnumerator ShowFinderWindow ()
        {
            yield return AITools.OpenFlowFinderWindow().Tap(x => {
                finderWindow = x;
            }).Yield();
        }

        protected IEnumerator ClickOnBuilding ()
        {
            if (FlowState == FlowState.Finished){
                yield break;
            }

            (FocusBuildingWaypoints(playerBuilding)).AsPromise ();
            LockFollow (45);

            ShowFinderWindow ().AsPromise ();

            var window = finderWindow as uGUIFinderWindow;
            if (window != null)
            {
                window.@_.X.Events.TrySubscribe(UnityEngine.EventSystems.EventTriggerType.PointerClick, OnFinderWindowCloseClick);
            }
            // The previous look-at is cancelled first so repeated clicks do not leave several
            // followers turning the NPC.
            CancelableLookAt.TryCancel();
            if (professionalView != null ) {
                // The lambda reads the camera position on each evaluation, so the NPC keeps facing
                // a moving camera.
                CancelableLookAt = AITools.FollowTarget (professionalView.transform, () => CameraControl.Mono.transform.position);
                // The greeting is awaited and its failure only logged, so the need-item animation
                // and context window follow it.
                yield return professionalView.PlayAnimation ("meet_greet", "idle", -1, false).Catch (Debug.LogError);
            }
            if (professionalView != null)
            {
                professionalView.PlayAnimation("needitem", "idle", -1, false).Fail(Debug.LogError);
                AITools.OpenCreatureContextWindow(Flow.ItemCollectionEntity, professional);
            }
        }

        private void OnFinderWindowCloseClick(uGUIEventListener listener) {
            // Clicking the finder window's close control also blurs the building icon when it is
            // focused.
            if (placingBuilding.BuildingIconManager.Focuser.IsFocused) {
                placingBuilding.BuildingIconManager.Focuser.Blur();
            }
        }

        /// <summary>
        /// Paired with DisposeDisposables: the repulsion area exists only while the flow holds
        /// focus.
        /// </summary>
        protected void CreateDisposables()
        {
            CreateRepulsionArea();
        }

        protected void DisposeDisposables()
        {
            RemoveRepulsionArea();
        }
        

    }
}

/*
 * Runs a professional's job at a decor item as a focusable flow: initialization finds or spawns
 * the professional's runtime, and the run zooms the camera onto the decor and hands the
 * professional an NpcWork. TryInitialize runs as a coroutine that records failures with Fail, and
 * DoInitialize turns that recorded state into the promise result. DoStart launches ExecuteFlow,
 * while the focus handlers switch the contract window's displays off and back on and repeat the
 * zoom.
 */
using DG.Tweening;
using Cytera.Manimal;
using Brineria.Game.AI.Runtime;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.Waypoints;
using Brineria.UI;
using Promises;
using System.Collections;
using System.Linq;
using BRARIMEX;
using UnityEngine;

namespace Brineria.Game.AI
{
    public class FlowUseProfessional : FlowFocusObject
    {
        private const string NO_ACTIVE_DECOR        = "NO_ACTIVE_DECOR";
        private const string UNABLE_TO_SPAWN_PROF   = "UNABLE_TO_SPAWN_PROF";

        private Brineria.Game.UI.uGUI.Windows.uGUIProfContextWindow window;
        private Brineria.Game.AI.Runtime.RuntimeProfessional runtimeProf;
        private PlayerProf playerProf;
        private Decor decor;

        /// <summary>
        /// The flow is bound to the job's building through the base class, and only the decor is
        /// kept from the job, so a job without decor is rejected later in TryInitialize.
        /// </summary>
        public FlowUseProfessional(PlayerProf prof, Brineria.Game.Jobs.RuntimeJob runtimeJob) : base(runtimeJob.playerJob.Building)
        {
            playerProf          = prof;
            decor               = runtimeJob.decor;
        }

        public override string GetName()
        {
            // this is a debugging name that is used to make the console log more readable
            return "FlowUseProfessional";
        }

        protected override IPromise DoInitialize()
        {
            // Fail inside the coroutine only records the reason and exits; the chained check after
            // the coroutine is where that recorded failure reaches the returned promise.
            return PromiseHelpers.AsPromise(TryInitialize())
                    .Then(() => PromiseHelpers.StatementCheck(()=>this.Failed == false, this.FailureReason));
        }

        protected IEnumerator TryInitialize()
        {
            if (decor == null)
            {
                Fail(NO_ACTIVE_DECOR);
                yield break;
            }

            // The runtime is refreshed from the model before the lookup, so a newly hired
            // professional can be found.
            npcManager.UpdateRuntimeFromModel();

            runtimeProf = npcManager.GetProfessional(playerProf);

            if (runtimeProf.HasView == false)
            {
                var successfulSpawn = npcCityManager.DoSilentSpawn(runtimeProf);
                Debug.LogError("Professional "+runtimeProf.model.Entity.Name+" was not found...spawning "+ successfulSpawn);
            }

            // Checked a second time because DoSilentSpawn can return without producing a view; the
            // flow needs a view to drive.
            if (runtimeProf.HasView == false)
            {
                Fail(UNABLE_TO_SPAWN_PROF);
                yield break;
            }

            runtimeProf.SetFlow(this);
        }

        protected override void DoStart()
        {
            FlowProcess = PromiseHelpers.AsCancelable(ExecuteFlow());
        }

        private IEnumerator ExecuteFlow()
        {
            FlowState = FlowState.Running;

            WindowService.ContractWindow.Data.CanDisplayAny = false;

            // Only a construction context controller is marked dirty; any other window type skips
            // this and relies on the flag alone.
            var control = WindowService.ContractWindow as uGUIConstructionContextController;
            if (control != null) control.SetDirty();

            yield return ZoomTheScene();


            var work = new NpcWork(runtimeProf);
            // FirstOrDefault yields null when the decor has no waypoints, and the work is sent
            // there anyway; the flow then finishes at once, without waiting for the work.
            work.OnDecor(decor.currentWaypoints.FirstOrDefault());

            FlowState = FlowState.Finished;
        }

        protected override void DoGetFocus()
        {
            base.DoGetFocus();

            // The zoom is repeated only while the flow is running, and the promise it returns is
            // ignored here.
            if (this.IsRunning() == false)
                return;

            WindowService.ContractWindow.Data.CanDisplayAny = false;

            ZoomTheScene();
        }

        protected override void DoLoseFocus()
        {
            base.DoLoseFocus();

            WindowService.ContractWindow.Data.CanDisplayAny = true;
            if (window != null)
            {
                window.Close(true);
                window = null;
            }
        } 
        
        IPromise ZoomTheScene()
        {
            var view = CameraPointViewByLiveBounds.Get(NeedFollow);

            int resultCode = CameraService.DecorPointView(view,decor,0.7f, 0.7f);

            // A negative result from DecorPointView rejects at once, without calling ViewTo.
            if (resultCode < 0)
                return Defer.Reject();

            return ViewTo(view);
        }
    }
}

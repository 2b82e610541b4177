/*
 * Runs one timed action for an NPC. Execute cancels any pending run, reuses or creates an
 * anonymous game contract with a constant duration, starts it and returns a new promise. Update
 * must be polled: it resolves the promise once the contract is running, ready in view and unused,
 * and DecorManager reports the job contract finished for runtimeJob and runtimeNpc. It then marks
 * the contract used and clears it. Cancel and Dispose reject the pending promise instead.
 */
using System;
using Promises;
using BRARIMEX;
using BRARIMEX.Utility;

namespace Brineria.Game.AI {
    using Jobs;
    using Runtime;

    public class NpcActionExecutor : TinyDisposableObject {
        protected Deferred promise;
        protected GameContract.Anonymous contract;

        public RuntimeNpc runtimeNpc;
        public RuntimeJob runtimeJob;

        public float Progress {
            get {
                return contract != null ? contract.ViewProgress : 0.0f;
            }
        }
        public float TimeLeft {
            get {
                return contract != null ? (float) contract.ViewTimeLeft().TotalSeconds : 0.0f;
            }
        }
        public bool Available {
            get {
                return contract != null;
            }
        }
        public bool IsActive {
            get {
                return contract != null && contract.Data.IsRunning;
            }
        }
        public bool IsForceExpire {
            get {
                return contract != null && contract.Data.HasForceExpiration;
            }
        }

        public NPCHumanoid Humanoid { get; set; }

        /// <summary>
        /// Example: Execute(5) starts a 5-second contract; calling Execute again before it finishes
        /// rejects the first promise with "Canceled".
        /// </summary>
        public IPromise Execute(float duration, string actionName = null) {
            Cancel();

            if (contract == null) {
                contract = new GameContract.Anonymous();
            }

            contract.duration.UseConstant(GameTime.FromSeconds(duration));
            contract.Start();

            return promise = new Deferred();
        }
        public void Cancel() {
            BRARIMEX.Promise.TryReject(promise, "Canceled");
            if (contract != null) {
                contract.Clear();
            }
        }
        /// <summary>
        /// Requires the contract created by an earlier Execute.
        /// </summary>
        public void Accelerate() {
            contract.ForceContract();
        }
        public void Update() {
            if (contract == null) {
                return;
            }
            if (IsActive == false) {
                return;
            }
            if (contract.IsReadyView == false) {
                return;
            }
            // The Used flag stops a finished contract from resolving the promise twice.
            if (contract.Data.Used) {
                return;
            }
            // A negative result means the job contract is not finished, so resolution waits for a
            // later Update.
            if (DecorManager.Mono.JobContractFinished(runtimeJob, runtimeNpc) < 0) {
                return;
            }

            promise.TryResolve();
            contract.Data.Used = true;
            contract.Clear();
        }
        /// <summary>
        /// Only an explicit dispose releases the contract and rejects the promise.
        /// </summary>
        protected override void Dispose(bool disposing) {
            base.Dispose(disposing);
            if (disposing == false) {
                return;
            }

            DisposableExtensions.TryDispose(contract);
            BRARIMEX.Promise.TryReject(promise, null);
            contract = null;
            promise = null;
        }
    }
}

/*
 * Opens the building's contract window as a focus flow. Initialization fails unless the building's
 * focuser can show context buttons; otherwise it keeps the window service's contract window.
 * Starting moves the camera onto the building, opens the window for this building and marks the
 * flow finished at once. Losing focus closes the window, and regaining focus while the flow is
 * running reopens it.
 */
namespace Brineria.Game.AI
{
    using System.Collections;
    using BRARIMEX;
    using Promises;
    using Brineria.Game.UI;
    using Brineria.UI;

    public class FlowContractLaunch : FlowFocusObject
    {
        public FlowContractLaunch(PlayerBuilding playerBuilding)
            : base(playerBuilding)
        {
        }

        private static  readonly string UNABLE_TO_OPEN_CONTEXT_WINDOW = "UNABLE_TO_OPEN_CONTEXT_WINDOW";
        private IConstructionContextWindow constructionContext;


        public override  string GetName()
        {
            return  "FlowContractLaunch";
        }

        protected override  IPromise DoInitialize()
        {
            // Runs the TryInitialize coroutine as a promise, then rejects with FailureReason if
            // Fail was called during it, so a failed check comes back as a rejected
            // initialization.
            return  TryInitialize()
                .AsPromise()
                .Then(() => PromiseHelpers.StatementCheck(() => !Failed, FailureReason));
        }

        protected IEnumerator TryInitialize()
        {
            bool canDisplayContext = placingBuilding.BuildingIconManager.Focuser.CanDisplayContextButtons();
            if (!canDisplayContext)
            {
                Fail(UNABLE_TO_OPEN_CONTEXT_WINDOW);

                yield break;
            }

            // Only reached when the check passed; OpenConstructionWindow relies on this field
            // being set.
            constructionContext = WindowService.ContractWindow;
        }


        protected override  void DoStart()
        {
            FlowProcess = ExecuteFlow().AsCancelable();
        }

        IEnumerator ExecuteFlow()
        {
            // ZoomTheScene contains no yield, so calling it starts the camera move immediately.
            ZoomTheScene();
            OpenConstructionWindow();

            FlowState = FlowState.Finished;

            yield break;
        }

        protected override  void DoGetFocus()
        {
            base.DoGetFocus();

            if (!this.IsRunning()) return;


            ZoomTheScene();
            OpenConstructionWindow();
        }

        protected override  void DoLoseFocus()
        {
            base.DoLoseFocus();

            // This is null when initialization failed or never ran, so there is no window to
            // close.
            if (constructionContext == null) return;
            constructionContext.Close(true);
        }

        IEnumerator ZoomTheScene()
        {
            CameraControl.Mono.FocusToConstructionByZone(placingBuilding, 0.9f, 1f);

            return CameraControl.Mono.WaitForMotionComplete();
        }

        void OpenConstructionWindow()
        {
            constructionContext.Data.Construction = playerBuilding;
            constructionContext.Open(true);
        }
    }
}

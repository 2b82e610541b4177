/*
 * Shows the progress of the current contract on the window's construction and a "complete now"
 * button that can finish it early. The title is repainted from the contract's outcome, while
 * progress, time left and the coin price are refreshed every LateUpdate. The button runs a
 * CompleteNowCommand aimed at the first entry of the construction's contract queue, and a
 * successful run marks this element dirty. During the primary tutorial, a shared tutorial finger
 * points at the button while it can be executed and an incomplete contract exists. The finger is
 * released when the element is hidden or those conditions stop holding.
 */
using Brineria.Game.UI.Windows.TimeControl;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Elements
{
    public class uGUICraftContextProcess : uGUIElement
    {
        public uGUICraftContextWindow window;
        protected IReactiveCommand onCompleteNow;
        private uGUITutorialFinger finger;
        private FunctionValue<Vector2> iconPositionRef;
        private FunctionValue<Vector2> iconPositionRefOffset;

        public readonly Links @_ = new Links();

        protected override void OnInitialize()
        {
            UILinks.InitLinks(this.@_, this.gameObject);
            base.OnInitialize();
            // The click handler reads `onCompleteNow` when the click happens, so it can be
            // subscribed before the command is created on the next line.
            this.@_.CompleteNow.Events.TrySubscribe(EventTriggerType.PointerClick,
                x => this.onCompleteNow.TryExecute());
            onCompleteNow = new uGUICraftContextWindow.CompleteNowCommand()
            {
                indexRef = LiveValue.Create(0),
                queueRef = LiveValue.Create(() => window.Data.Construction?.contractQueue),
            };
            // A successful early completion changes the contract, so the element is marked for
            // repaint.
            onCompleteNow.TrySubscribe(CommandState.OnExecutionSuccess, this.SetDirty);
            this.@_.CompleteNow.onClick = this.onCompleteNow;
        }

        protected override void OnRepaintStatic()
        {
            base.OnRepaintStatic();
            this.@_.CompleteNow.RushText.SetText(TextService.CraftContext.Rush);
            this.@_.CompleteNow.Label.SetText(TextService.CraftContext.SpeedUp);
        }

        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();
            if (!Visible)
            {
                this.ReleaseTutorialFinger();
            }
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            // Resets every inventory item view to its initial state before this element repaints.
            foreach (uGUICraftContextItemView uGUICraftContextItemView in this.window.@_.Inventory.itemViews)
            {
                uGUICraftContextItemView.ToInitialState();
            }

            string text = null;
            // With no contract the title is set to null text.
            PlayerContract playerContract = window.Data.Construction?.Contract;
            if (playerContract != null)
            {
                text = playerContract.GetOutcomeView().Localize();
            }

            this.@_.Title.SetText(text);
            this.RepaintTutorial();
        }

        private void RepaintTutorial()
        {
            Player player = this.window.Data.GetPlayerOrMock();
            if (player.Tutorial.IsPrimaryTutorial())
            {
                this.OnTutorialRepaint();
                return;
            }
            this.ReleaseTutorialFinger();
        }

        private void OnTutorialRepaint()
        {
            if (!this.@_.CompleteNow.onClick.CanExecuteOrNull())
            {
                this.ReleaseTutorialFinger();
                return;
            }
            PlayerBuilding construction = this.window.Data.Construction;
            if (!construction.HasContract() || construction.Contract.IsComplete())
            {
                this.ReleaseTutorialFinger();
                return;
            }
            // The finger is looked up in the registry once and then cached.
            if (!this.finger)
            {
                this.finger = uGUIRegistry.Get<uGUITutorialFinger>();
            }
            if (!this.finger)
            {
                return;
            }
            // Both positions are functions evaluated live, so the arrow follows the button if it
            // moves. It animates from 35 units above the button's screen center down to the
            // center.
            this.iconPositionRef = new FunctionValue<Vector2>(() => this.@_.CompleteNow.GameObject.RectTransform().GetScreenRect(true).center);
            this.iconPositionRefOffset = new FunctionValue<Vector2>(() => this.iconPositionRef.Value + new Vector2(0f, 35f));
            this.finger.SetFinger(FingerType.Arrow);
            this.finger.SetRotation(135f);
            this.finger.moveMotion.from.UseLive(this.iconPositionRefOffset, false);
            this.finger.moveMotion.to.UseLive(this.iconPositionRef, false);
            // Ownership is recorded so that ReleaseTutorialFinger closes the finger only while
            // this element still owns it, leaving it alone if another element has taken it.
            this.finger.owner = this;
            this.finger.Open();
        }

        private void ReleaseTutorialFinger()
        {
            if (this.finger == null || !base.Equals(this.finger.owner))
            {
                return;
            }
            this.finger.Close();
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (this.Frozen)
            {
                return;
            }
            this.UpdateDynamicValues();
        }

        private void UpdateDynamicValues()
        {
            // Defaults used when there is no contract: an empty bar, a zero time and a price of 0.
            int secondsLeft = 0;
            float progress = 0f;
            int completeNowPrice = 0;
            PlayerBuilding construction = window.Data.Construction;
            PlayerContract playerContract = construction?.Contract;
            if (playerContract != null)
            {
                // The fractional part of the seconds is dropped; for example, 90.7 seconds left is
                // shown as 90.
                secondsLeft = (int)playerContract.view.ViewTimeLeft().TotalSeconds;
                progress = playerContract.GetProgress();
                if (playerContract.view.IsReadyView)
                {
                    // Once the contract view reports it is ready, the window is marked dirty on
                    // each frame while that stays true, so the window repaints into its next
                    // state.
                    window.SetDirty();
                }
                completeNowPrice = playerContract.GetCoinsPriceToForce();
            }
            this.@_.CompleteNow.SetCoinsCost(completeNowPrice);
            this.@_.Progress.fillAmount = progress;
            this.@_.ProgressText.SetText(TextService.Formatters.GetTimeLeft(secondsLeft, true));
            // "N0" formats the price with no decimals and with group separators; for example, 1500
            // is shown as "1,500" under a culture that uses commas.
            this.@_.CompleteNow.Value.SetText(completeNowPrice.ToString("N0"));
            // The button's colour state tracks whether the command can currently execute; this is
            // re-checked every frame.
            this.@_.CompleteNow.Style.SetState(this.@_.CompleteNow.onClick.CanExecuteOrNull() ? ColorState.NORMAL : ColorState.DISABLED);
        }

        public class Links : UILinksStore
        {
            public Text Title { get { return this.GetComponentByObject<Text>("TITLE-TXT"); } }
            public Text ProgressText { get { return this.GetComponentByObject<Text>("slider-value"); } }
            public ImageQuick Progress { get { return this.RequireComponentByObject<ImageQuick>("slider-progress"); } }

            public TimeControlView.RushButton CompleteNow { get { return this.RequireLinks<TimeControlView.RushButton>("COMPLETE-NOW-BTN"); } }

            /// <summary>
            /// Sets the rendering flags on the complete-now button once, when the links are
            /// initialized.
            /// </summary>
            public override void Initialize()
            {
                base.Initialize();
                this.CompleteNow.RequireColorBurn = true;
                this.CompleteNow.RequireImageEffect = true;
            }
        }
    }
}

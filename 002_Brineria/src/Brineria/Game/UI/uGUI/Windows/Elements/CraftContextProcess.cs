/*
 * Shows the running contract of the window's building. On repaint it sets the contract's outcome
 * as the title. On every unfrozen late update it shows the time left, the progress fill and the
 * coin price to finish now. The complete-now button is backed by a CraftContextCompleteNowCommand
 * aimed at index 0 of the building's contract queue, and any change the command reports marks this
 * element dirty. During the primary tutorial, a shared tutorial finger points at the button. The
 * finger is closed when this element hides or the hint no longer applies, but only while this
 * element owns it.
 */
namespace Brineria.Game.UI.uGUI.Windows.Elements {

    using UnityEngine;
    using UnityEngine.Assertions;
    using UnityEngine.UI;
    using UnityEngine.EventSystems;
    using BRARIMEX.Collections;
    using BRARIMEX;
    using BRARIMEX.Utility;
    using Brineria.UI;
    using Brineria.UI.uGUI;
    using Brineria.Automation;
    using Brineria.Motion;
    using Brineria.ResourceSystem;
    using Brineria.Game;
    using Brineria.Game.UI.Windows.TimeControl;
    using Brineria.Game.UI.Symbols;
    
    public class CraftContextProcess : uGUIElement, IHaveActiveView {

    	public CraftContextWindow window;
    	
		public readonly Links @_ = new Links();

		protected CraftContextCompleteNowCommand onCraftContextCompleteNow;

		public CraftContextProcess() {
		}

		protected override void OnInitialize() {
			
			// Links are bound before base.OnInitialize runs and before the command setup below
			// reads @_.CompleteNow.
			UILinks.InitLinks(@_, gameObject);

			base.OnInitialize();

			onCraftContextCompleteNow = new CraftContextCompleteNowCommand() {
				indexRef = LiveValue.Create(0),
				queueRef = LiveValue.Create(() => {
					var building = window.Data.Construction;
					return building != null ? building.contractQueue : null;
				})
            };
            onCraftContextCompleteNow.TrySubscribe(NotifyState.Changed, SetDirty);

            // The same command is stored as the button's onClick, which the finger and the style
            // state use, and is also executed on a pointer click.
            @_.CompleteNow.onClick = onCraftContextCompleteNow;

			@_.CompleteNow.Events.TrySubscribe(EventTriggerType.PointerClick, x => onCraftContextCompleteNow.TryExecute());
		}

		protected override void OnRepaintStatic() {
			base.OnRepaintStatic();
			
			@_.CompleteNow.RushText.SetText(TextService.CraftContext.Rush);
			@_.CompleteNow.Label.SetText(TextService.CraftContext.SpeedUp);
		}

		uGUITutorialFinger finger;
		FunctionValue<Vector2> iconPositionRef;
		FunctionValue<Vector2> iconPositionRefOffset;

		protected override void OnVisibleChanged() {
			base.OnVisibleChanged();

			if (!Visible)
				ReleaseTutorialFinger();
		}

		protected override void OnRepaint() {
			base.OnRepaint();

			// Each repaint returns the window's inventory item views to their initial state.
			foreach (var item in window.@_.Inventory.@_.DataGroup.itemViews)
				item.ToInitialState();

			string text = null;
			var building = window.Data.Construction;

			if (building != null) {
				var contract = building.Contract;
				if (contract != null) {
					text = contract.GetOutcomeView().Localize();
				}
			}

			// text stays null when there is no building or no contract, which clears the title.
			@_.Title.SetText(text);

			RepaintTutorial();
		}


		private void RepaintTutorial() {
			var player = window.Data.GetPlayerOrMock();
			if (player.Tutorial.IsPrimaryTutorial()) {
				OnTutorialRepaint();
			} else {
				ReleaseTutorialFinger();
			}
		}

		void OnTutorialRepaint() {

            // The finger is shown only when the command can execute and the building has a
            // contract that is not yet complete; in every other case it is released.
            if (onCraftContextCompleteNow == null || !onCraftContextCompleteNow.CanExecute(false)) {
                ReleaseTutorialFinger();
                return;
            }

			var building = window.Data.Construction;
			if (!building.HasContract() || building.Contract.IsComplete()) {
				ReleaseTutorialFinger();
				return;
			}

			// The finger is a single shared object from uGUIRegistry. It is fetched lazily, and
			// nothing is shown if none is registered.
			if (!finger)
				finger = uGUIRegistry.Get<uGUITutorialFinger>();

			if (!finger)
				return;

			// The position is recomputed whenever it is read, so the finger follows the button if
			// the layout moves.
			iconPositionRef = new FunctionValue<Vector2>(() => {
				return @_.CompleteNow.GameObject.RectTransform().GetScreenRect().center;
			});

			@_.CompleteNow.SetBlinking(true);

			finger.onClick = () => @_.CompleteNow.onClick.TryExecute();

			finger.SetFinger(FingerType.Pulse);
			finger.SetPosition(iconPositionRef);
			// Setting owner lets ReleaseTutorialFinger close the finger only when this element
			// claimed it, leaving other holders alone.
			finger.owner = this;
			finger.Open();
		}

		void ReleaseTutorialFinger() {
			if (finger == null || !Equals(finger.owner))
				return;

			@_.CompleteNow.SetBlinking(false);
			finger.Close();
		}

        protected override void LateUpdate() {
			base.LateUpdate();

			if (Frozen)
				return;

			UpdateDynamicValues();
		}

		void UpdateDynamicValues() {

			// These defaults apply when there is no contract: an empty bar, zero time left and a
			// cost of 0.
			var seconds = 0;
			var progress = 0.0f;
			var cost = 0;

			var building = window.Data.Construction;
			if (building != null) {
				var contract = building.Contract;
				if (contract != null) {
					// The fractional part is truncated, so 90.7 seconds displays as 90.
					seconds = (int) contract.view.ViewTimeLeft().TotalSeconds;
					progress = contract.GetProgress();

					if (contract.view.IsReadyView) {
						// Once the contract's view is ready, the whole window is marked dirty so
						// that it repaints.
						window.SetDirty();
					}

					cost = contract.GetCoinsPriceToForce();
				}
			}

			@_.CompleteNow.SetCoinsCost(cost);

			@_.Progress.fillAmount = progress;
			@_.ProgressText.SetText(TextService.Formatters.GetTimeLeft(seconds));

			@_.CompleteNow.Value.SetText(cost.ToString("N0"));
			// The disabled colour is used while the button's onClick command cannot execute.
			@_.CompleteNow.Style.SetState(@_.CompleteNow.onClick.CanExecuteOrNull() ? ColorState.NORMAL : ColorState.DISABLED);
		}

		
		public void FillActiveViews(DynamicArray<RectTransform> buffer) {
			// Only the progress bar rect is reported as this element's active view.
			buffer.Add(@_.Progress.TryRectTransform());
		}

		public class Links : UILinksStore {

			public Text Title { get { return GetComponentByObject<Text>("TITLE-TXT"); } }
			public Text ProgressText { get { return GetComponentByObject<Text>("slider-value"); } }
			public ImageQuick Progress { get { return RequireComponentByObject<ImageQuick>("slider-progress"); } }

			public TimeControlView.RushButton CompleteNow { get { return RequireLinks<TimeControlView.RushButton>("COMPLETE-NOW-BTN"); } }

			public override void Initialize() {
				base.Initialize();

				CompleteNow.RequireColorBurn = true;
				CompleteNow.RequireImageEffect = true;
			}
		}
	}
}

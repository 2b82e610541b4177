/*
 * Drives the building's contract queue row. Slot views are collected once from the container's
 * children, and on each repaint the first size of them are bound to the queue and shown. size is
 * the queue's capacity plus one buy slot, capped at MaxCapacity, and it is zero when MaxCapacity
 * is at most 1. The complete-now button runs a command on queue index 0, is shown by LateUpdate
 * only while the active contract runs with time left, and is exposed to automation through
 * IsAvailable and Resolve. In the primary tutorial, with a complete-job objective, a shared finger
 * points at that button.
 */
namespace Brineria.Game.UI.uGUI.Windows.Elements {

	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.EventSystems;
	using BRARIMEX.Collections;
	using BRARIMEX;
	using BRARIMEX.Reactive;
	using System.ComponentModel;
	using Brineria.Automation;
	using Brineria.UI;
	using Brineria.UI.uGUI;
	using Brineria.Motion;
	using Brineria.Game.UI.Symbols;
	using Brineria.Game.UI.Windows.TimeControl;
	using BRARIMEX.Utility;

	public class CraftContextSlotQueue : uGUIElement, IAutomationUnit, IAutomationBehavior, IReleaseResource, IHaveActiveView {

		/// <summary>
		/// This is the building's contractQueue captured by UpdateSlotViewsData. It is null before
		/// the first repaint and whenever there is no building.
		/// </summary>
		protected PlayerContractQueue queue;
		protected PropertyWatch queueContractWatch;
		public DynamicArray<CraftContextSlotView> slotViews;
		public int size;

		public CraftContextWindow window;

        public readonly Linker @_ = new Linker();

        public ILiveValue<Vector2> DropTarget;

		uGUITutorialFinger finger;
		FunctionValue<Vector2> iconPositionRef;
		FunctionValue<Vector2> iconPositionRefOffset;

		protected CraftContextCompleteNowCommand onCraftContextCompleteNow;

        public CraftContextSlotQueue() {
		}

        protected override void OnInitialize() {

			slotViews = new DynamicArray<CraftContextSlotView>();
			// The watch starts with no subject, and UpdateSlotViewsData points it at the current
			// queue. Its callback, OnQueueContractUpdate, marks this element dirty.
			queueContractWatch = PlayerObjectExtensions.PeekContact(null, OnQueueContractUpdate);

			// Resolves to the screen position of the first slot view's icon, or to
			// window.viewPositionRef when no slot views were found.
			DropTarget = new FunctionValue<Vector2>(() => {
				var view = slotViews.FirstOrDefault();
				if (view)
					return view.@_.Icon.TryRectTransform().GetScreenPosition();

				return window.viewPositionRef.Value;
			});

			UILinks.InitLinks(@_, gameObject);

            base.OnInitialize();

			// InitSlots reads @_.SlotContainer, so it runs after the links are bound.
			InitSlots();

			this.onCraftContextCompleteNow = new CraftContextCompleteNowCommand() {
				indexRef = LiveValue.Create(0),
				queueRef = LiveValue.Create(() => queue)
            };
			this.onCraftContextCompleteNow.TrySubscribe(NotifyState.Changed, SetDirty);

			@_.CompleteNow.Events.TrySubscribe(EventTriggerType.PointerClick, x => this.onCraftContextCompleteNow.TryExecute());
			@_.CompleteNow.ColorMotion.Continue();
		}
		
		private void InitSlots() {

			// Every transform yielded by the second-level traversal of the container must carry a
			// CraftContextSlotView, and the slots are indexed in traversal order.
			var slotContainers = new TransformLevelByLevel(@_.SlotContainer.transform, TraverseDepth.SecondLevel);
			while (slotContainers.MoveNext()) {
				var slotGo = slotContainers.Current.gameObject;
				var slotView = slotGo.RequireComponent<CraftContextSlotView>();
				InitSlotView(slotView);
			}
		}

        protected override void OnEnable() {
			base.OnEnable();
			
			// Enabling before initialization skips the repaint, because the links and slots do not
			// exist yet.
			if (initialized) {
				Repaint();
			}
		}

        protected override void OnRepaint() {
            base.OnRepaint();

			UpdateSlotViewsData();
			UpdateSlotViewsLayout();
			// Rebuilding the layout immediately applies slot activation changes to positions
			// within the same frame, which DropTarget and the finger position read.
			LayoutRebuilder.ForceRebuildLayoutImmediate(@_.GameObject.TryRectTransform());

			RepaintTutorial();
		}
		
		private void OnQueueContractUpdate(object x, PropertyChangedEventArgs e) {
			SetDirty();
		}

        private void InitSlotView(CraftContextSlotView view) {
            if (!view)
                return;
            view.window = window;
            // The slot's index is its position in slotViews, and the view uses it to read
            // queue[index]. The name is 1-based, so index 0 becomes "slot-view-1".
            view.index = slotViews.size;
			view.name = "slot-view-" + (view.index + 1).ToString("0");

			slotViews.Add(view);
		}

		private void UpdateSlotViewsData() {

			// State is reset first, so each early return leaves size at 0 and the watch without a
			// subject.
			size = 0;
			queue = null;
			queueContractWatch.SetSubject(queue);

			var building = window.Data.Construction;
			if (building == null) {
				return;
			}

			queue = building.contractQueue;
			queueContractWatch.SetSubject(queue);

			if (queue == null) {
				return;
			}

			if (queue.MaxCapacity <= 1) {
				size = 0;
			} else {
				// With Capacity 2 and MaxCapacity 5, size is 3: two owned slots plus the buy slot,
				// since CraftContextSlotView shows buy when index equals Capacity. With Capacity 5
				// and MaxCapacity 5, size is 5 and there is no buy slot.
				size = BRARIMEXMath.Min(queue.Capacity + 1, queue.MaxCapacity);
			}
		}

		void UpdateSlotViewsLayout() {

			@_.SlotsPanel.Activate(size > 1);

			if (size <= 1)
				return;

			if (slotViews.size < size) {
				Debug.LogError("Can't instantiate slot view");
			}

			// The first size views get the queue and are repainted before being activated; the
			// remaining views are hidden.
			for (var i = 0; i < size; ++i) {
				var view = slotViews.array[i];
				view.queue = queue;
				view.SetDirty();
				view.SetActive(true);
			}

			for (var i = size; i < slotViews.size; ++i) {
				var view = slotViews.array[i];
				view.SetActive(false);
			}
		}

		protected override void OnRepaintStatic() {
			base.OnRepaintStatic();

			var view = @_.CompleteNow;
			if (view != null) {

				view.RushText.SetText(TextService.CraftContext.Rush);
				view.Label.SetText(TextService.CraftContext.SpeedUp);
			}
		}


		public bool IsAvailable { get { 
				// Automation treats this unit as available only while the element is active and
				// the complete-now command can execute.
				if (!IsActive)
					return false;

				return onCraftContextCompleteNow != null && onCraftContextCompleteNow.CanExecute();
			} }

		public IUnitAction Resolve(IAutomationActor actor) {
			// Returns a click on the complete-now button through the window's automation unit, or
			// null when the command cannot run.
			return onCraftContextCompleteNow.CanExecute()
				? window.windowUnit.concreteButtonClick.UseButton(@_.CompleteNow.GameObject)
				: null;
		}

		public IAutomationBehavior Behavior => this;


        private void RepaintTutorial() {
			var player = window.Data.GetPlayerOrMock();
			if (player.Tutorial.IsPrimaryTutorial()) {
				OnTutorialRepaint();
			} else {
				ReleaseTutorialFinger();
			}
		}

		void OnTutorialRepaint() {

            var empty = queue == null || queue.IsEmpty;
			if (empty) {
				ReleaseTutorialFinger();
				return;
			}

            var contract = queue[0];
			// No finger is shown for a first contract that is already ready.
			if (contract == null || contract.view.Data.IsReady) {
				ReleaseTutorialFinger();
				return;
			}

			// The hint also requires the current intent task's objective to be a JobObjective
			// whose action is Complete.
			var task = IntentService.Task;
			var objective = task?.Objective as JobObjective;
			var dirty = objective != null && objective.Action == JobAction.Complete;
			if (!dirty) {
				ReleaseTutorialFinger();
				return;
			}


			if (!finger)
				finger = uGUIRegistry.Get<uGUITutorialFinger>();

			if (!finger)
				return;

			iconPositionRef = new FunctionValue<Vector2>(() => {
				return @_.CompleteNow.GameObject.TryRectTransform().GetScreenRect().center;
			});

			
			finger.SetFinger(FingerType.Pulse);
			finger.SetPosition(iconPositionRef);

			// Tapping the finger raises a pointer click on the button, which runs the command
			// through the subscription made in OnInitialize.
			finger.onClick = () => @_.CompleteNow.Events.Execute(EventTriggerType.PointerClick);

			finger.owner = this;
			finger.Open();
		}

		void ReleaseTutorialFinger() {

			if (finger == null || !Equals(finger.owner))
				return;

			finger.Close();
		}

		protected override void OnVisibleChanged() {
			base.OnVisibleChanged();

			if (!Visible)
				ReleaseTutorialFinger();
		}

		protected override void LateUpdate() {
			base.LateUpdate();

			var view = @_.CompleteNow;

			PlayerContract contract;

			// The button is hidden when there is no queue, the queue is empty, or the queue
			// reports no active contract.
			if (queue == null || queue.IsEmpty || (contract = queue.GetActiveContract()) == null) {
				view.GameObject.Activate(false);
				return;
		    }

			var gameContract = contract.view;

			// The button is also hidden while the active contract is not running or has no view
			// time left.
			var valid = gameContract.Data.IsRunning && gameContract.ViewTimeLeft().Ticks > 0;
			view.GameObject.Activate(valid);
			if (!valid) {
				return;
			}
			
			var cost = contract.GetCoinsPriceToForce();
			view.SetCoinsCost(cost);
			view.Value.SetText(cost.ToString("N0"));

			view.Style.SetState(onCraftContextCompleteNow.CanExecuteOrNull() ? ColorState.NORMAL : ColorState.DISABLED);
		}

		public void Show(bool isShowed) {

			// Only visible slot views that have an animator receive the "show" flag.
			foreach (var view in slotViews) {
				if (view != null && view.Visible && view.@_.Animator != null) {
					view.@_.Animator.SetBool("show", isShowed);
				}
			}
		}

		public void ReleaseResources() {

			foreach (var view in slotViews) {
				view.ReleaseResources();
			}
		}

		public class Linker : UILinksStore {

			public GameObject SlotsPanel { get { return this["SLOTS-PANEL"]; } }
			public GameObject SlotContainer { get { return this["CONTAINER"]; } }
			public TimeControlView.RushButton CompleteNow { get { return RequireLinks<TimeControlView.RushButton>("speedup-button"); } }
			
			public override void Initialize() {

				base.Initialize();
				CompleteNow.RequireColorBurn = true;
				CompleteNow.RequireColorBlink = true;
			}
		}

		public void FillActiveViews(DynamicArray<RectTransform> buffer) {
			// The slots panel is always reported, while the speed-up button is reported only while
			// it is active.
			buffer.Add(@_.SlotsPanel.TryRectTransform());

			var button = @_.CompleteNow;
			if (button != null && button.GetGameObject().GetActive()) {
				buffer.Add(button.GetGameObject().TryRectTransform());
			}
				
		}
	}
    
}

/*
 * One slot in the contract queue row, reading queue[index] with the index and queue that
 * CraftContextSlotQueue assigns. A repaint decides whether the slot shows an outcome icon, stays
 * empty, or acts as the buy slot at the index equal to the queue's capacity. LateUpdate shows the
 * remaining time only for the queue's running active contract. Clicking the slot collects a ready
 * contract through the window, and confirming the buy button runs a CraftContextBuySlotCommand
 * whose changes mark the window dirty.
 */
using Brineria.Game.UI.Windows.TimeControl;
using Brineria.Motion;

namespace Brineria.Game.UI.uGUI.Windows.Elements {

	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using BRARIMEX;
	using BRARIMEX.Utility;
	using Brineria.UI;
	using Brineria.Assertions;
	using Brineria.Game;
	using Brineria.ResourceSystem;
	using Brineria.UI.uGUI;
	using Brineria.Game.UI.Symbols;
	using System;

	public class CraftContextSlotView : uGUIElement {

		public readonly Linker @_ = new Linker();
		protected bool showBuy;
		public Reference iconRef;
		protected GameEntity outcome;

		protected CraftContextBuySlotCommand onCraftContextBuy;

		public int index;
		public PlayerContractQueue queue;
		public CraftContextWindow window;

		/// <summary>
		/// This is true when the slot has no outcome, and it is recomputed in UpdateLayout.
		/// </summary>
		public bool isAvailableToDrop;

		protected bool IsTutorial {
			get {
				if (window == null)
					return false;

				var player = window.Data.GetPlayerOrMock();
				return player.Tutorial.IsPrimaryTutorial();
			}
		}

		protected override void OnInitialize() {

			UILinks.InitLinks(@_, gameObject);

			// These live values read the fields on each access, so the command sees the index,
			// queue and window as they were last assigned.
			var indexRef = LiveValue.Create(() => index);
			var queueRef = LiveValue.Create(() => queue);
			var mainRef = LiveValue.Create(() => window);

			// Each sprite delivered to iconRef through GameResources.NextSprite becomes the icon's
			// override sprite.
			iconRef = Reference.Create(x => { @_.Icon.SetOverrideSprite(x.AsSprite()); });

			onCraftContextBuy = new CraftContextBuySlotCommand() {
				indexRef = indexRef,
				queueRef = queueRef,
				mainRef = mainRef
            };
			onCraftContextBuy.TrySubscribe(NotifyState.Changed, () => {
				if (window) {
					window.SetDirty();
				};
			});
			
			@_.Buy.ConfirmState.SubscribeClick(onCraftContextBuy);

			EventListener.AddEvent(EventTriggerType.PointerClick, IconClickHandler);
		}

		private void IconClickHandler(uGUIEventListener obj) {
			var contract = queue[index];
			// Only a contract in the Ready state is collected; a click on any other slot does
			// nothing.
			var valid = contract != null && contract.DataState == ContractState.Ready;
			if (valid) {
				window.CollectContract(contract);
			}
		}

		protected override void OnRepaint() {
			base.OnRepaint();

			UpdateData();
			UpdateLayout();
		}

		protected void UpdateData() {

			showBuy = false;
			outcome = GameEntity.Void;

			if (queue == null) {
				return;
			}

            var contract = queue[index];
			// The buy slot sits just past the owned capacity: with Capacity 2, the slot at index 2
			// shows buy. The check runs before the null-contract return, so an empty slot still
			// shows buy.
			showBuy = index == queue.Capacity;

			if (contract == null) {
				return;
			}

            outcome = contract.GetOutcomeView();
        }

		protected void UpdateLayout() {

            var valid = !outcome.IsVoid;
			isAvailableToDrop = !valid;

			@_.Buy.GameObject.Activate(showBuy);
			if (showBuy) {
				// The price shown is the count of the first unlock-cost entry.
				var costCount = queue.GetUnlockCost() [0];
				@_.Buy.Reset(costCount.count);
			}

			@_.BackImage.gameObject.Activate(!showBuy);

			// Icon
			@_.Icon.Activate(valid);
			// null is passed when there is no outcome, so the icon reference is cleared.
			GameResources.NextSprite(iconRef, valid ? outcome.AsObject() as IHaveIcon : null);

			@_.Buy.Style.SetState(onCraftContextBuy.CanExecuteOrNull() ? ColorState.NORMAL : ColorState.DISABLED);
        }

        protected void UpdateDynamicValues() {

			if (queue == null) {
				return;
			}

			var contract = queue[index];

			var valid = false;
			var time = default(TimeSpan);

			// A timer appears only for the contract that the queue reports as active, and only
			// while it is running.
			if (contract != null && queue.GetActiveContract() == contract) {
				valid = contract.view.Data.IsRunning;
				if (valid) {
					time = contract.view.ViewTimeLeft();
				}
			}

			@_.Time.Activate(valid);

			if (valid) {
				@_.Time.SetText(TextService.Formatters.GetTimeLeft((int) time.TotalSeconds));
			}
		}

		protected override void LateUpdate() {
			base.LateUpdate();
			
			UpdateDynamicValues();
		}

		protected override void OnDisable() {
			base.OnDisable();
			// The queue reference is dropped on disable. CraftContextSlotQueue assigns it again
			// before reactivating the slot.
			queue = null;
		}

		public void ReleaseResources() {
			
			// Before initialization, iconRef and the links are unset, so there is nothing to
			// release.
			if (!initialized) {
				return;
			}

			GameResources.NextSprite(iconRef, null);
			@_.ToDefaultState();
		}

		public class Linker : Symbols.ButtonLinks {

			protected Vector2 defaultSize;
			protected readonly Vector3 defaultScale = Vector3.one;

			public IUIText Time { get { return RequireCacheByObject<IUIText>("TIME-TXT", UIFactory.GetTextFunc); } }
			public Image BackImage { get { return GetComponentByObject<Image>("BACK-IMG"); } }

			public BuySlotButton Buy { get { return RequireLinks<BuySlotButton>("BUY-BTN"); } }
			
			public Animator Animator { get { return RequireComponentByObject<Animator>("animator"); } }

			public GameObject DropZone {get {
			        return this["drop-zone"];
			    } }
			

			public override void Initialize() {
				base.Initialize();
				Buy.RequireImageEffect = true;

				// The background size is captured once at initialization so that ToDefaultState
				// can restore it later.
				defaultSize = BackImage.rectTransform.sizeDelta;
			}

			public void ToDefaultState() {
				BackImage.transform.localScale = defaultScale;
				BackImage.rectTransform.sizeDelta = defaultSize;
			}
		}
	}
}

/*
 * Drives what happens when a building's UI view gains or loses focus. It decides whether the
 * building may take or release focus, opens the trader, contract or finder windows, highlights the
 * building, points the camera and switches lazy game flags. A running flow takes precedence: this
 * is either a running building flow or a contract with a production item. While it runs, UpdateUI
 * does nothing unless forced, and the flow object is attached to the scope under FLOW_KEY.
 * GotFocus subscribes to the placing building's PropertyChanged and LostFocus disposes that
 * subscription, so the two must pair. AssignFlowFocus lets one flow initialize at a time through
 * InitializationQueue.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using DG.Tweening;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Buildings.Data;
using Brineria.Game.AI;
using Brineria.Game.Components;
using Brineria.UI;
using Brineria.Game.AI.Managers;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Windows.IslandTrader;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.MVCS;
using System.Linq;
using Promises;
using BRARIMEX;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game.UI {
	public class UIConstructionFocus : FocusObject, IFocusProxy {

		/// <summary>
		/// Key under which the building's flow focus object is attached to and detached from a
		/// scope; ReceiveFlowFocus, AssignFlowFocus and BlurFlow must all use this same key.
		/// </summary>
		protected const string FLOW_KEY = "FLOW";

		/// <summary>
		/// Shared by every instance: GotFocus creates it once and rebinds its callback and target
		/// to whichever building was focused last, and LostFocus deactivates it.
		/// </summary>
		public static DragOut dragOut;

		/// <summary>
		/// Lazy flags set by this class; LostFocus and BlurFlow set them back to inactive so they
		/// do not stay raised after focus ends.
		/// </summary>
		protected Tickets.Ticket.Lazy halfVisibleHUD = GameTickets.HalfVisibleHUD.GetLazy();
		protected Tickets.Ticket.Lazy blockHighlightOnHover = GameTickets.BlockConstructionHoverHighlight.GetLazy();
		protected Tickets.Ticket.Lazy activeFlowTicket = GameTickets.HasActiveFlow.GetLazy();

		protected UIBuildingControl view;
		protected IDisposable editingSubscription;

		/// <summary>
		/// Flows whose Initialize promise is still pending; AssignFlowFocus drops new requests
		/// while this is non-empty and removes each entry once its promise settles.
		/// </summary>
		public List<FlowFocusObject> InitializationQueue = new List<FlowFocusObject>();

		/// <summary>
		/// Built by DefaultFollow through CameraViewPresets and null until then, which Unfollow and
		/// GetFollowTarget check for.
		/// </summary>
		protected CameraPointViewByLiveBounds followConstruction;

		public bool blockConstructionContext = false;
		public static bool rotateByLeftMouse = true;

		/// <summary>
		/// The UI scope becomes the default, so FocusOrUpdate, UpdateUI and AssignFlowFocus work
		/// against it.
		/// </summary>
		protected UIConstructionFocus() {
			defaultScope = FocusService.Mono.UI;
		}

		public UIConstructionFocus(UIBuildingControl view)
			: this() {
			this.view = view;
		}

		public UIBuildingControl View {
			get { return view; }
		}

		public object FocusElement {
			get { return view; }
		}

		public void AttachAsConstruction() {
			Attach(FocusService.ConstructionKey);
		}

		public CameraPointViewByLiveBounds FollowConstruction {
			get { return followConstruction; }
		}


		#region Checks

		/// <summary>
		/// A running flow lets the building take focus even when neither the context window nor the
		/// context buttons could be shown, for example in Building edit mode.
		/// </summary>
		public override bool CanGetFocus(FocusScope scope) {
			if (!base.CanGetFocus(scope))
				return false;

			if (HasRunningFlow())
				return true;

			return CanDisplayContextWindow() || CanDisplayContextButtons();
		}

		/// <summary>
		/// An active building flow decides alone. Otherwise, tutorial mode keeps focus. For UI
		/// reasons, only a pointer drag keeps it, while clicks, other events and non-UI reasons
		/// release it.
		/// </summary>
		public override bool CanLoseFocus(FocusScope scope, object other) {

			if (!base.CanLoseFocus(scope, other)) {
				return false;
			}
			if (view.BuildingObject.HasRunningFlow()) {
				return view.BuildingObject.FlowFocusObject.CanLoseFocus(scope, other);
			}

			if (HUDWindow.Mono.IsTutorial) { return false; }
			UIFocusReason reason = scope.Reason as UIFocusReason;			
			if (reason == null) {
				return true;
			}			

			switch (reason.FocusEventID) {

				case UIFocusEventType.PointerClick:
					return true;

				case UIFocusEventType.PointerDrag:
					return false;

				default:
					return true;

			}
		}

		/// <summary>
		/// Hidden for a worker hover, for the Building and Editing edit modes and for the Editor,
		/// Build and ConstructionPreview HUD layouts; a missing editor service or HUD window skips
		/// that check.
		/// </summary>
		public bool CanDisplayContextButtons() {
			HoverType hoverType = view.ResolveHoverType();
			if (hoverType == HoverType.Worker) {
				return false;
			}
			var sceneBuildingEditor = Services.Get<CityBuilder.Building.Editing.ISceneBuildingEditor>();
			if (sceneBuildingEditor != null) {
				switch (sceneBuildingEditor.EditMode) {
					case global::EditMode.Building:
					case global::EditMode.Editing:						
						return false;
				}
			}
			var hudWindow = WindowService.HUDWindow;
			if (hudWindow != null) {
				switch (hudWindow.Layout) {
					case uGUI.Windows.HUDWindow.Layout.Editor:
					case uGUI.Windows.HUDWindow.Layout.Build:
					case uGUI.Windows.HUDWindow.Layout.ConstructionPreview:
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Unlike CanDisplayContextButtons, this also needs a view, no construction animation and a
		/// player building, but only the Building edit mode and the Build and ConstructionPreview
		/// layouts block it. Hover is marked dirty before it is read so the result is current.
		/// </summary>
		public bool CanDisplayContextWindow() {

			if (view == null) { return false; }
			if (blockConstructionContext) {
				return false;
			}

			PlacingWrapper wrapper = view.BuildingWrapper;
			if (wrapper != null && wrapper.PlayingConstructionAnimation) {
				return false;
			}

			view.SetDirtyHover();
			if (view.GetHoverToDisplay() == HoverType.Worker) {
				return false;
			}

			var sceneBuildingEditor = Services.Get<CityBuilder.Building.Editing.ISceneBuildingEditor>();
			if (sceneBuildingEditor != null) {
				var editMode = sceneBuildingEditor.EditMode;
				if (editMode == global::EditMode.Building) {
					return false;
				}
			}
			var hudWindow = WindowService.HUDWindow;
			if (hudWindow != null) {
				switch (hudWindow.Layout) {
					case uGUI.Windows.HUDWindow.Layout.Build:
					case uGUI.Windows.HUDWindow.Layout.ConstructionPreview:
						return false;
				}
			}

			PlayerBuilding playerBuilding = view.PlayerBuilding;
			if (playerBuilding == null) { return false; }

			return true;
		}

		#endregion


		#region Core

		/// <summary>
		/// Focus is component's default main scope
		/// being called on view click
		/// </summary>
		public void FocusOrUpdate() {
			// Clicking an already focused building only refreshes its flow, which detaches the
			// flow if it has stopped running.
			if (IsFocused) {
				RefocusFlow();
			}
			else {
				Focus(defaultScope, false);
			}
		}

		public void UpdateUI(bool force = false) {

			// Does nothing while a flow runs, since the flow then drives the windows, unless forced.
			if (!IsFocused) { return; }
			if (!force && HasRunningFlow()) { return; }

			//base resource refresh
			view.SetDirtyHover();

			//trade
			if (view.BuildingEntity.HasTag(GameTags.ISLAND_TRADING)) {
				// For island trading buildings, the first trader of the active player's city is
				// shown in the island trader window, attached as context window. The method then
				// returns early, leaving the contract window and finder untouched.
				int cityId = GameService.ActivePlayer.City.ID;
				var traders = BRARIMEX.Collections.DynamicArray<PlayerTrader>.Lazy.Get();
				TradersManager.Mono.Traders.GetCityTraders(cityId, traders);
				if (traders.Count > 0) {
					PlayerTrader trader = traders[0];
					IslandTraderUI islandTraderUI = WindowService.IslandTraderUI;
					if (islandTraderUI != null) {
						PlayerTraderPresence location = trader.GetTraderLocation(cityId);
						if (location != null) {
							islandTraderUI.presenceData = location;
							islandTraderUI.FocusObject.Attach(FocusService.ContextWindowKey, DefaultScope);
							islandTraderUI.Open();
							// Returned here too, because the early return skips the Return below.
							BRARIMEX.Collections.DynamicArray<PlayerTrader>.Lazy.Return(ref traders);
							return;
						}
					}
				}
				BRARIMEX.Collections.DynamicArray<PlayerTrader>.Lazy.Return(ref traders);
			}

			// The contract window and finder are shown exclusively. When buttons may show, the
			// window gets this building's PlayerBuilding. Otherwise camera focus is refreshed and
			// the finder becomes visible.
			IConstructionContextWindow window = WindowService.ContractWindow;
			bool canDisplay = CanDisplayContextButtons();
			if (canDisplay) {
				window.Data.Construction = view.PlayerBuilding;
			}
			else { UpdateFinder(); }
			window.SetVisible(visible: canDisplay);
			WindowService.FinderController.SetVisible(visible: !canDisplay);
		}

		/// <summary>
		/// Update anything that needs to know about current focus status. Including flow, resources focus
		/// </summary>
		public void RefocusFlow() {

			if (!IsFocused) { return; }

			// A flow that has ended is detached from the default scope; a flow still running gets
			// a click forwarded and camera focus is refreshed.
			if (!HasRunningFlow()) {
				BlurFlow(DefaultScope);
			}
			else {
				var building = (view != null ? view.BuildingObject : null);
				var flow = (building != null ? building.FlowFocusObject : null);
				if (flow != null) flow.DoReceiveClick();
				UpdateFinder();
			}
		}

		/// <summary>
		/// Either source counts: the placing building's own running flow, or a contract whose
		/// production item is set even when no flow object runs.
		/// </summary>
		public bool HasRunningFlow() {
			if (view == null) { return false; }
			if (view.BuildingObject != null && view.BuildingObject.HasRunningFlow()) {
				return true;
			}

			PlayerBuilding playerBuilding = view.PlayerBuilding;
			PlayerContract contract = playerBuilding != null ? playerBuilding.Contract : null;
			if (contract != null && contract.ProductionItem != null) {
				return true;
			}

			return false;
		}

		protected override void GotFocus(FocusScope scope) {
			base.GotFocus(scope);

			if (view == null) { return; }
			// Without a view nothing below happens, not even the SELECT event.
			BuildingViewEvent.SELECT.Emit<IStore<PlayerBuilding>>(view);

			var editedBuilding = view.BuildingObject;
			// The lambda captures this building instance, so exactly it is unsubscribed when
			// LostFocus disposes editingSubscription.
			editedBuilding.PropertyChanged += OnPlacingBuildingEditingChanged;
			editingSubscription = System.Reactive.Disposables.Disposable.Create(() => editedBuilding.PropertyChanged -= OnPlacingBuildingEditingChanged);
			view.StopHint();

			view.SetDirtyHover();
			view.SetDirtyBounds();
			// Adds the building bounds as a look-through target; LostFocus removes it through
			// SetCameraFocus(false).
			SetCameraFocus(true);

			var editor = Services.Get<global::INewSceneBuildingEditor>();
			// In edit mode, the building's move context window is attached as the context window.
			if (editor.InEditMode) {
				var moveWindow = ContextWindow.Mono.GetMoveContextWindow(View.BuildingObject);
				moveWindow.FocusObject.Attach(FocusService.ContextWindowKey);
			}

			// An Open hover gets a blink instead of a steady highlight; otherwise the steady
			// highlight is used only while no flow runs.
			if (view.GetHoverToDisplay() == HoverType.Open) {
				HighlightService.Blink(view.gameObject, HighlightService.activeColor, 2f, 5);
			}
			else {
				SetHighlight(!HasRunningFlow());
			}

			// Outside tutorial and while not editing, dragging away from the building blurs this
			// focus, with the shared DragOut tracking the point from GetFollowTarget.
			if (!HUDWindow.Mono.IsTutorial && !view.BuildingObject.Editing) {
				if (dragOut == null) { dragOut = new DragOut(); }
				dragOut.onDragOut = Blur;
				dragOut.targetPos.UseFunction(GetFollowTarget);
				dragOut.Activate();
			}

			CameraControl camera = CameraControl.Mono;
			if (camera != null) {
				// Left-mouse rotation is switched on only when the static flag is set, tutorial
				// mode is on and, if an editor service exists, it is not in edit mode; LostFocus
				// removes this redefinition.
				bool rotate_by_mouse = rotateByLeftMouse && HUDWindow.Mono.IsTutorial;
				if (rotate_by_mouse) {
					var sceneBuildingEditor = Services.Get<CityBuilder.Building.Editing.ISceneBuildingEditor>();
					if (sceneBuildingEditor != null) {
						rotate_by_mouse &= !sceneBuildingEditor.InEditMode;
					}
				}
				camera.Touch.ActivateRedefine(RotateByLeftMouse.Default, rotate_by_mouse);
			}

			// A flow already running at focus time raises the active-flow flag and is attached to
			// the scope, which also closes the contract window.
			if (HasRunningFlow()) {
				activeFlowTicket.IsActive = true;
				ReceiveFlowFocus(scope);
			}
		}

		public void AttachMoveWindow() {

		}

		/// <summary>
		/// Uses the follow setup's live point when the setup exists, is enabled and yields a point,
		/// otherwise the building's static center point.
		/// </summary>
		private Vector3 GetFollowTarget() {
			if (followConstruction != null && followConstruction.Enabled && followConstruction.GetPoint(out var point)) {
				return point;
			}

			return View.BuildingObject.StaticToCenterPoint();
		}

		/// <summary>
		/// Entering editing turns the half-visible HUD flag off and drops the camera follow;
		/// leaving editing turns it on and rebuilds the follow. Hover highlight is blocked only
		/// when not editing and a flow runs.
		/// </summary>
		private void OnPlacingBuildingEditingChanged(object source, System.ComponentModel.PropertyChangedEventArgs e) {
			bool editing = (source as CityBuilder.Buildings.Data.IPlacingBuilding).Editing;
			halfVisibleHUD.IsActive = !editing;

			if (editing) {
				Unfollow();
			} else {
				UpdateFollow();
			}

			blockHighlightOnHover.IsActive = !editing && HasRunningFlow();
		}

		/// <summary>
		/// True when the NPC manager has a worker whose occupied building is this view's player
		/// building; false without a placing building or NPC manager.
		/// </summary>
		private bool HasWorker() {
			var building = view.BuildingObject;
			if (building == null) { return false; }
			NpcManager npcManager = Services.Get<NpcManager>();
			if (npcManager == null) { return false; }

			return npcManager.GetWorker(it => it.model.OccupiedBuilding == View.PlayerBuilding) != null;
		}

		protected void ReceiveFlowFocus(FocusScope scope) {
			WindowService.ContractWindow.Close();
			// The contract window is closed first; the flow object then stays in the scope under
			// FLOW_KEY until BlurFlow detaches it.
			scope.Attach(FLOW_KEY, view.BuildingObject.FlowFocusObject);
			UpdateFinder(); //NOTE: just exec only on focus

			var building = view.BuildingObject;
			if (building != null && building.HasRunningFlow()) {
				return;
			}
		}

		/// <summary>
		/// Only adds the camera look-through target; finder visibility itself is set in UpdateUI.
		/// </summary>
		protected void UpdateFinder() {
			SetCameraFocus(true);
		}

		/// <summary>
		/// Rotation redefinition, drag-out, the editing subscription, lazy flags, follow (kept
		/// during tutorial) and flow attachment are reset before the view null check, so they are
		/// cleared even without a view; the rest needs the view.
		/// </summary>
		protected override void LostFocus(FocusScope scope) {

			CameraControl camera = CameraControl.Mono;
			if (camera) {
				camera.Touch.RemoveRedefine(RotateByLeftMouse.Default);
			}

			base.LostFocus(scope);

			if (dragOut != null) {
				dragOut.Deactivate();
			}
			editingSubscription.TryDispose();

			// Read here, but used only at the end to drop the HUD transparency wait after a
			// pointer click.
			UIFocusReason reason = scope.Reason as UIFocusReason;

			halfVisibleHUD.IsActive = false;
			blockHighlightOnHover.IsActive = false;

			if (!HUDWindow.Mono.IsTutorial) {
				Unfollow();
			}
			BlurFlow(scope);			

			if (view == null) { return; }
			BuildingViewEvent.DESELECT.Emit<IStore<PlayerBuilding>>(view);

			var sceneBuildingEditor = Services.Get<CityBuilder.Building.Editing.ISceneBuildingEditor>();
			if (sceneBuildingEditor != null) {
				var mover = sceneBuildingEditor.BuildingMover;
				// A building mover holding this same building is disposed and removed from the
				// editor, ending that move.
				if (mover != null && mover.PlacingBuilding == view.BuildingObject) {
					sceneBuildingEditor.BuildingMover.TryDispose();
					sceneBuildingEditor.BuildingMover = null;
				}
			}

			view.OnLostFocus();
			SetHighlight(false);
			SetCameraFocus(false);
			WindowService.ContractWindow.Close();

			// Always show the HUD if a building stops being focused
			if (reason != null && reason.FocusEventID == UIFocusEventType.PointerClick) {
				var hudWindow = WindowRegistry.Mono.GetWindow<uGUIHUDWindow>();
				if (hudWindow != null && hudWindow.transparencyMotion != null) {
					// Remove wait timer on HUD Transparency
					hudWindow.transparencyMotion.waitForSeconds = 0;
				}
			}
		}

		/// <summary>
		/// Disabling the setup first also stops GetFollowTarget from using its point, since that
		/// method checks Enabled.
		/// </summary>
		private void Unfollow() {
			if (followConstruction != null) {
				followConstruction.Enabled = false;
				if (CameraControl.Mono) {
					CameraControl.Mono.Unfollow(followConstruction);
				}
			}
		}

		public void SetHighlight(bool activate) {
			if (view == null) { return; }
			if (activate) {
				HighlightService.Highlight(view.gameObject, HighlightService.activeColor, true);
			}
			else {
				HighlightService.HighlightOff(view.gameObject);
			}
		}

		protected void SetCameraFocus(bool activate) {
			CameraLookThrough lookThruComponent = CameraLookThrough.Mono;
			if (lookThruComponent == null) { return; }
			PlacingWrapper wrapper = view.BuildingWrapper;
			if (wrapper == null) { return; }
			if (activate) {
				lookThruComponent.AddTarget(wrapper.objectWithBounds);
			}
			else {
				lookThruComponent.RemoveTarget(wrapper.objectWithBounds);
			}
		}

		/// <summary>
		/// Lowers the active-flow flag and detaches the flow from the given scope; the flow itself
		/// is not stopped here.
		/// </summary>
		protected void BlurFlow(FocusScope scope) {
			activeFlowTicket.IsActive = false;
			scope.Detach(FLOW_KEY);
		}

		#endregion


		#region Flow

		public override string ToString() {
			return (view != null ? view.ToString() : base.ToString());
		}

		/// <summary>
		/// Matches the assigned flow's name or any queued flow's name, but returns false whenever
		/// no flow is assigned, even if a queued one matches.
		/// </summary>
		public bool AssignedOrInitializing(string name) {
			if (view.BuildingObject.FlowFocusObject == null) {
				return false;
			}

			if (view.BuildingObject.FlowFocusObject.Name == name) {
				return true;
			}

			if (InitializationQueue != null) {
				if (InitializationQueue.FirstOrDefault(it => it.Name == name) != null) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The assigned flow wins; otherwise the first queued flow, or null when the queue is
		/// empty.
		/// </summary>
		public FlowFocusObject CurrentlyAssignedOrInitializing() {
			if (view.BuildingObject.FlowFocusObject != null) {
				return view.BuildingObject.FlowFocusObject;
			}

			return InitializationQueue.FirstOrDefault();
		}

		/// <summary>
		/// A call while another flow is initializing is dropped. Once Initialize resolves, the new
		/// flow replaces the old one on the building. If focused, it is attached under FLOW_KEY and
		/// the old one is marked for soft focus loss. If not focused, it focuses this object now or
		/// after a delay, or starts with visuals stopped when silent. Errors are logged and the
		/// queue entry is removed either way.
		/// </summary>
		public void AssignFlowFocus(FlowFocusObject other, bool silent = false, float delayedFocus = 0) {
			if (view == null) { return; }

			CityBuilder.Buildings.Data.IPlacingBuilding placingBuilding = view.BuildingObject;
			if (placingBuilding == null) { return; }

			// Captured before the asynchronous initialization, so the callback still refers to the
			// flow being replaced.
			FlowFocusObject currentFlowFocus = placingBuilding.FlowFocusObject;
			if (InitializationQueue.Count > 0) {
				return;
			}
			InitializationQueue.Add(other);
			other.Initialize().Tap(() => {

				SetHighlight(false);

				placingBuilding.FlowFocusObject = other;

				if (IsFocused) {
					if (currentFlowFocus != null) {
						currentFlowFocus.SoftFocusLose = true;
					}
					defaultScope.Attach(FLOW_KEY, other);
					activeFlowTicket.IsActive = true;
				}
				else if (!silent) {
					// Because of Math.Abs, 0 or 0.005 focuses at once, while 0.5 or -0.5 goes
					// through PromiseHelpers.Delay.
					if (Math.Abs(delayedFocus) < 0.01f) {
						Focus(true);
					} else {
						Promises.PromiseHelpers.Delay(delayedFocus).Done(() => {
							Focus(true);
						});
					}
				}
				else {
					other.VisualsStopped = true;
				}

				currentFlowFocus.TryStop();
				other.Start();
			}).Catch(Debug.LogError).Always(() => {
				InitializationQueue.Remove(other);
			});
		}

		#endregion


		#region Follow

		/// <summary>
		/// Always clears the old follow first. A new one is set only when focused, no flow runs and
		/// the editor is neither building nor editing.
		/// </summary>
		protected void UpdateFollow() {
			Unfollow();
			if (!IsFocused) { return; }
			if (HasRunningFlow()) { return; }

			var sceneBuildingEditor = Services.Get<CityBuilder.Building.Editing.ISceneBuildingEditor>();
			if (sceneBuildingEditor != null) {
				switch (sceneBuildingEditor.EditMode) {
					case global::EditMode.Building:
					case global::EditMode.Editing:
						return;
				}
			}

			DefaultFollow();
		}

		/// <summary>
		/// Builds the follow setup for this building. The camera moves to it only with a camera
		/// zone, in the primary tutorial or for a cutscene building, with camera zones switched on
		/// just around ViewTo. The UI refresh at the end runs whenever the null checks pass.
		/// </summary>
		public void DefaultFollow() {
			CameraControl camera = CameraControl.Mono;
			if (camera == null) { return; }
			BuildingEntity entity = view.BuildingEntity;
			if (entity == null) { return; }
			PlayerBuilding building = view.PlayerBuilding;
			if (building == null) { return; }
			Player player = building.Player;
			if (player == null) { return; }
			PlayerTutorial tutor = player.Tutorial;

			bool is_tutorial = tutor.IsPrimaryTutorial();
			bool has_camera_zone = uGUIConstructionContextController.HasCameraZone(building);
			CameraViewPresets.SetupBuildingFollow(ref followConstruction, this, is_tutorial, has_camera_zone);

			if (has_camera_zone || is_tutorial || entity.HasTag(GameTags.CUTSCENE_BUILDING)) {
				uGUIConstructionContextController.ActivateCameraZones(this.View.PlayerBuilding);
				camera.ViewTo(followConstruction);
				camera.moveTimeline.Duration = 1.25f;

				uGUIConstructionContextController.DeactivateCameraZones();
			}
			ShowUI();
		}

		private void ShowUI() {
			UpdateUI();
		}

		/// <summary>
		/// Widens the camera bounds by a box of size (0,2,0) centred on the attach point, so a
		/// point at (1,5,1) adds the span y 4 to 6. UpdateHoverPoint runs first so that position is
		/// current.
		/// </summary>
		public Bounds GetBoundsForFollow() {
			var bounds = View.GetBoundsForCamera();
			View.UpdateHoverPoint();

			bounds.Encapsulate(new Bounds(View.attachPoint.position, Vector3.up * 2f));

			return bounds;
		}

		#endregion

	}

}

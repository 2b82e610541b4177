/*
 * Drops a construction from the sky with animation. The building is loaded or spawned while offset
 * far out of view, the camera turns to it, and it falls into place before editing starts and the
 * move context window appears. The constructor chooses between loading the intent's PlayerBuilding
 * and spawning a default one, and DoStart runs DropBuildingFromSky as the cancelable FlowProcess.
 * The coroutine moves progress through Spawning, FocusingCamera and DroppingBuilding, and it
 * checks LogicStopped, which Stop sets, at two points so a stop restores the root's position.
 * Until the flow finishes, CanLoseFocus refuses focus loss for UI reasons.
 */
using UnityEngine;
using System.Collections;
using Promises;
using BRARIMEX;
using BRARIMEX.Utility;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Extensions;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.Data;
using Brineria.Game.AI.Runtime;
using Brineria.Game.AI.Managers;
using Brineria.Game.Waypoints;
using Brineria.MVCS;
using Brineria.UI;
using MonobehaviorExtensions;
using System.Linq;


using Brineria.Motion;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Wrappers;

namespace Brineria.Game.AI.Flow {
	public class FlowBuildingDropper : FlowFocusObject {

		#region Public Members

		public enum BuildingDropState {
			None,
			Spawning,
			FocusingCamera,
			DroppingBuilding
		}
		public BuildingDropState progress = BuildingDropState.None;

		#endregion

		#region Private Members

		protected BuildService.ActiveBuilding activeBuilding;

		protected BuildConstructionIntent buildIntent;

		protected ICancelablePromise dropCancelable;

		bool isIntentBuilding;
		#endregion

		#region Constructor

		public FlowBuildingDropper(BuildService.ActiveBuilding activeBuilding) {

			this.activeBuilding = activeBuilding;
			placingBuilding = activeBuilding.Construction;
			placingWrapper = placingBuilding.PlacingWrapper;
			buildingEntity = placingBuilding.BuildingEntity;
			buildIntent = IntentService.BuildConstruction;
			// True only when an intent with a PlayerBuilding targets this same building entity;
			// otherwise the coroutine spawns a default building.
			isIntentBuilding = !(
				buildIntent == null ||
				buildIntent.PlayerBuilding == null ||
				buildingEntity != buildIntent.Building
			);

		}
		#endregion

		public override string GetName() {
			return "BuildingDropper";
		}

		protected override IPromise DoInitialize() {
			return Defer.Resolve();
		}


		/// <summary>
		/// Focus loss caused by UI is refused until the drop finishes; every other reason is left
		/// to the base class.
		/// </summary>
		public override bool CanLoseFocus(FocusScope scope, object other) {
			if (scope.Reason is UIFocusReason) {
				return FlowState == FlowState.Finished;
			}
			return base.CanLoseFocus(scope, other);
		}

		protected IEnumerator DropBuildingFromSky() {

			FlowState = FlowState.Running;

			progress = BuildingDropState.Spawning;

			// The building is lifted 90 units above its resting spot and eased back down by the
			// same amount, so it ends where it started.
			Vector3 dropBy = new Vector3(0, 90, 0);

			Vector3 hiddenLocation = new Vector3(-500, -500, -500);

			CameraControl camera = CameraControl.Mono;

			// This alias points to the root transform itself, so moves made through either name
			// act on the same object.
			Transform placeBlockerTransform = placingWrapper.RootGameObject.transform;

			// An offset is used rather than a fixed spot, so subtracting hiddenLocation later
			// restores the exact position; for example, a root at (10,0,5) moves to
			// (-490,-500,-495).
			placingWrapper.RootGameObject.transform.position = placingWrapper.RootGameObject.transform.position + hiddenLocation;

			placingBuilding.InteractionsBlocked = true;

			LightingService.Mono.SetCityLight(placingWrapper);

			if (isIntentBuilding) {
				placingBuilding.PlayerBuildingEntity = buildIntent.PlayerBuilding;
				yield return placingWrapper.Load(buildIntent.PlayerBuilding);
			}
			else {
				yield return placingWrapper.SpawnDefault(true);
			}

			BuildingClass zone = placingWrapper.placingBuilding.BuildingEntity.GetSettings().Category;

			if (zone == BuildingClass.Factory) {
				IndustryVehiclesManager industryManager = Services.Get<IndustryVehiclesManager>();

				WaypointManager waypointManager = Services.Get<WaypointManager>();

				waypointManager.Add(placingBuilding.PlacingWrapper);

				var cars = industryManager.SpawnCars(placingBuilding, 1);
				for (int i = 0; i < cars.Count; i++) {
					var car = cars[i];
					if (car == null) continue;

				}
			}

			yield return PromiseHelpers.WhenFunc(delegate () {
				return placingWrapper.IsLoaded && placingBuilding.BuildingIconManager != null;
			});

			//! create pet if applicable
			if (BuildService.Active.PlayerPet != null) {
				// One pet, at the last spawn point, where BuildService.Build saves it.
				var spawnPoints =  placingWrapper.complexBuilding.modules.SelectMany(x => x.spawnPoints).ToList();
				if (!spawnPoints.IsNullOrEmpty()) {
					foreach (var spawnPoint in spawnPoints.Skip(spawnPoints.Count - 1)) {
						NpcViewManager NpcViewManager = Services.Get<NpcViewManager>();
						CreatureEntity representing = BuildService.Active.PlayerPet.CreatureEntity;

						RuntimePet pet = new RuntimePet();
						BuildService.Active.RuntimePet = pet;
						pet.model = BuildService.Active.PlayerPet;

						NpcCityManager.Mono.SpawnView(pet);
						pet.navMeshAgent.enabled = false;

						GameObject PetModel = pet.npcViewSettings.Model;
						if (PetModel != null) {
							PetModel.transform.ChildTo(spawnPoint.GameObject.transform, Vector3.zero, Vector3.zero);
						}
					}
				}
			}

			// A stop during loading puts the root back at its real position and unblocks it before
			// leaving, so it is not left hidden.
			if (LogicStopped) {
				// Undoes only the hidden offset, because at this point the root has not yet been
				// deactivated.
				placingWrapper.RootGameObject.transform.position = placingWrapper.RootGameObject.transform.position - hiddenLocation;
				placingBuilding.InteractionsBlocked = false;
				yield break;
			}

			progress = BuildingDropState.FocusingCamera;

			// Briefly activated and moved back so GetConstructionBounds measures the building at
			// its real spot, then hidden and offset again until the drop.
			placingWrapper.RootGameObject.SetActive(true);
			placingWrapper.RootGameObject.transform.position = placingWrapper.RootGameObject.transform.position - hiddenLocation;
			Bounds bounds;
			CameraControl.GetConstructionBounds(placingBuilding, out bounds);
			placingWrapper.RootGameObject.SetActive(false);
			placingWrapper.RootGameObject.transform.position = placingWrapper.RootGameObject.transform.position + hiddenLocation;

			// Pins the camera-target bounds to the measured real-position bounds, because the
			// object itself is still offset; UseNone releases this after the drop.
			placingWrapper.objectWithBounds.Live.UseConstant(bounds);

			Brineria.Game.Components.CameraLookThrough.Mono.AddTarget(placingWrapper.objectWithBounds);

			var category = placingBuilding.BuildingEntity.Category;
			// The duration and minZoom values are shared by both focus calls below.
			float duration = 0.3f;
			float minZoom = 0.4f;
			// Categories listed in focusToFaceOnOpen are framed facing the construction; all
			// others keep the camera's current heading.
			if (GameData.CameraSettings.focusToFaceOnOpen.Contains(category)) {
				camera.FocusToConstructionFaceByZone(placingBuilding, 30, 0f, duration, minZoom);
			}
			else {
				// Pitch is raised to at least 30 degrees: a 12-degree pitch becomes 30, while 50
				// stays 50.
				var locked = Quaternion.LookRotation(camera.GetDirection()).eulerAngles;
				locked.x = Mathf.Max(30, locked.x); // don't let users look directly down across the scene
				camera.FocusToConstructionByZone(placingBuilding, Quaternion.Euler(locked) * Vector3.forward, duration, minZoom);
			}

			// The bottom center of the real-position bounds decides when the camera has arrived.
			Vector3 bottom = bounds.BottomCenter();

			int wait = 0;

			// Waits frame by frame until that point is on screen, and counts the frames in wait.
			while (!camera.IsPointVisible(bottom)) {
				wait++;
				yield return null;
			}

			// The extra 0.2 seconds is added only if the camera had to move; if the point was
			// already visible, the drop starts at once.
			if (wait > 0) {
				yield return new WaitForSeconds(0.2f);
			}

			if (LogicStopped) {
				// At this second stop point the root is both offset and deactivated, so both are
				// undone.
				placingWrapper.RootGameObject.transform.position = placingWrapper.RootGameObject.transform.position - hiddenLocation;
				placingWrapper.RootGameObject.SetActive(true);
				placingBuilding.InteractionsBlocked = false;
				yield break;
			}
			progress = BuildingDropState.DroppingBuilding;
			// Removes the hidden offset and adds the lift, leaving the root 90 units above its
			// real position.
			placeBlockerTransform.position -= hiddenLocation;
			placeBlockerTransform.position += dropBy;

			placingWrapper.RootGameObject.SetActive(true);

			Services.Get<SoundManager>().PlaySound("construct_drop");
			placingWrapper.PlayDropAnimation();

			// Kept in dropCancelable so Stop can cancel the fall partway; the 0.4-second sine
			// ease-in ends at the real position.
			yield return dropCancelable = placeBlockerTransform.LinearSmoothMove(placeBlockerTransform.position, placeBlockerTransform.position - dropBy, 0.4f, new SineEase { EaseMode = EasingMode.EaseIn });

			BuildingViewEvent.DROPPED.Emit<IStore<PlayerBuilding>>(placingBuilding.BuildingIconManager);

			var editor = Services.Get<INewSceneBuildingEditor>();

			// From here on CanLoseFocus allows UI-caused focus loss.
			FlowState = FlowState.Finished;

			if (placingWrapper.placingBuilding.Editing) {
				placingBuilding.BuildingIconManager.Focuser.AttachAsConstruction();
			}

			// The editor is switched to building mode before StartEditing.
			editor.EditMode = EditMode.Building;
			if (editor.InEditMode) {
				Brineria.Game.UI.uGUI.Windows.HUDWindow.Mono.SetMode(Brineria.Game.UI.uGUI.Windows.HUDWindow.EditMode.Move);
			}

			editor.StartEditing(placingBuilding, true, false);
			placingBuilding.BuildingIconManager.SetDirtyBounds();

			placingBuilding.InteractionsBlocked = false;

			// Releases the constant bounds pinned before the camera move, now that the object is
			// at its real position.
			placingWrapper.objectWithBounds.Live.UseNone();

			placingWrapper.placingBuilding.BuildingIconManager.SetDirtyBounds();

			uGUIMoveContextWindow window = WindowService.MoveContextWindow;

			// The context window's data is filled in before it is attached or opened.
			ConstructionContextData data = window.Data;
			data.Construction = playerBuilding;
			data.ConstructionObject = placingBuilding;
			bool attached = window.FocusObject.Attach(FocusService.ContextWindowKey);
			// When attaching to the context-window focus key fails, the window is opened directly.
			if (!attached) {
				window.Open();
			}
		}

		protected override void DoStart() {
			base.DoStart();
			// The coroutine runs as FlowProcess, which Stop cancels.
			FlowProcess = DropBuildingFromSky().AsCancelable();
		}

		/// <summary>
		/// Sets LogicStopped for the coroutine's checks and cancels both the fall and the flow.
		/// </summary>
		public override void Stop() {
			base.Stop();
			LogicStopped = true;
			dropCancelable.TryCancel();
			FlowProcess.TryCancel();
		}

		protected override void DoGetFocus() {

		}
	}
}

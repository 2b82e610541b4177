/*
 * Loads or spawns the construction held by a BuildService.ActiveBuilding and hands it straight to
 * the scene building editor, so the player starts dragging it from the cursor instead of watching
 * it fall. The constructor uses IntentService.BuildConstruction to choose between loading a stored
 * PlayerBuilding and spawning a default one. DoStart wraps DropBuildingFromSky in a cancelable
 * promise kept in FlowProcess. The coroutine blocks interactions while loading, waits for the
 * wrapper and icon manager, attaches the player's pet, announces the drop, and then starts editing
 * and dragging at the terrain point under the mouse.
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
using MonobehaviorExtensions;
using System.Linq;


using Brineria.Motion;
using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Wrappers;

namespace Brineria.Game.AI.Flow {
	public class FlowBuildingDragAndDropper : FlowFocusObject {

		public static bool ShouldDrop;

		#region Public Members

		public enum BuildingDropState {
			None,
			Spawning,
			FocusingCamera,
			DroppingBuilding
		}
		/// <summary>
		/// Public so outside code can read the stage; this coroutine only advances it to Spawning.
		/// </summary>
		public BuildingDropState progress = BuildingDropState.None;

		#endregion

		#region Private Members

		protected BuildService.ActiveBuilding activeBuilding;

		protected BuildConstructionIntent buildIntent;

		protected ICancelablePromise dropCancelable;

		bool isIntentBuilding;
		#endregion

		#region Constructor

		public FlowBuildingDragAndDropper(BuildService.ActiveBuilding activeBuilding) {

			this.activeBuilding = activeBuilding;
			placingBuilding = activeBuilding.Construction;
			placingWrapper = placingBuilding.PlacingWrapper;
			buildingEntity = placingBuilding.BuildingEntity;
			buildIntent = IntentService.BuildConstruction;
			// True only when an intent exists, holds a PlayerBuilding, and targets the same
			// building entity as this construction; any other case makes the coroutine spawn a
			// default building.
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

		protected IEnumerator DropBuildingFromSky() {

			FlowState = FlowState.Running;

			progress = BuildingDropState.Spawning;

			CameraControl camera = CameraControl.Mono;

			// Blocked from here until the building is loaded and the drop has been announced.
			placingBuilding.InteractionsBlocked = true;

			LightingService.Mono.SetCityLight(placingWrapper);

			if (isIntentBuilding) {
				// The entity is assigned before Load so the construction already refers to the
				// stored building while it loads.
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

			// Waits until the wrapper reports loaded and the icon manager exists, because the
			// steps below use the icon manager.
			yield return PromiseHelpers.WhenFunc(delegate () {
				return placingWrapper.IsLoaded && placingBuilding.BuildingIconManager != null;
			});

			//! create pet if applicable
			if (BuildService.Active.PlayerPet != null) {
				// Flattens every module's spawn points in module order, so the last entry comes
				// from the last module.
				var spawnPoints =  placingWrapper.complexBuilding.modules.SelectMany(x => x.spawnPoints).ToList();
				// Guards the Skip below; with five points, Skip(4) leaves only the fifth.
				if (!spawnPoints.IsNullOrEmpty()) {
					// One pet, at the last spawn point, where BuildService.Build saves it.
					foreach (var spawnPoint in spawnPoints.Skip(spawnPoints.Count - 1)) {
						NpcViewManager NpcViewManager = Services.Get<NpcViewManager>();
						CreatureEntity representing = BuildService.Active.PlayerPet.CreatureEntity;

						RuntimePet pet = new RuntimePet();
						BuildService.Active.RuntimePet = pet;
						pet.model = BuildService.Active.PlayerPet;

						NpcCityManager.Mono.SpawnView(pet);
						if (pet.navMeshAgent != null) {
							// The agent is switched off so navigation does not position the pet
							// while its model sits on the building's spawn point.
							pet.navMeshAgent.enabled = false;
						}

						GameObject PetModel = pet.npcViewSettings.Model;
						if (PetModel != null) {
							// Zero position and rotation offsets put the model exactly on the
							// spawn point.
							PetModel.transform.ChildTo(spawnPoint.GameObject.transform, Vector3.zero, Vector3.zero);
						}
					}
				}
			}

			Brineria.Game.Components.CameraLookThrough.Mono.AddTarget(placingWrapper.objectWithBounds);


			// The icon manager is passed as the PlayerBuilding store to DROPPED listeners.
			BuildingViewEvent.DROPPED.Emit<IStore<PlayerBuilding>>(placingBuilding.BuildingIconManager);
			
			Services.Get<SoundManager>().PlaySound("construct_drop");
			placingBuilding.BuildingIconManager.SetDirtyBounds();
			placingBuilding.InteractionsBlocked = false;

			var editor = Services.Get<INewSceneBuildingEditor>();

			// Only a construction already being edited is attached to its focuser.
			if (placingWrapper.placingBuilding.Editing) {
				placingBuilding.BuildingIconManager.Focuser.AttachAsConstruction();
			}

			// The editor is switched to building mode before StartEditing, and FlowState is
			// Finished before editing begins.
			editor.EditMode = EditMode.Building;

			FlowState = FlowState.Finished;

			if (editor.InEditMode) {
				Brineria.Game.UI.uGUI.Windows.HUDWindow.Mono.SetMode(
					Brineria.Game.UI.uGUI.Windows.HUDWindow.EditMode.Move
				);
			}

			editor.StartEditing(placingBuilding, true, false);

			// The building is moved to the terrain point under the cursor, and then the mover
			// starts dragging from there.
			Vector3 position = Input.mousePosition;
			var ray = camera.camera.ScreenPointToRay(position);
			CameraService.RaycastTerrain(ray, out RaycastHit hit, out var _);
			placingBuilding.PlacingWrapper.blockMovementTween = true;
			placingBuilding.ChangePosition(hit.point); // pass ground or water if hit position
			editor.BuildingMover.StartDragging(true);
			// Highlights the player building with the active color.
			HighlightService.Highlight(playerBuilding, HighlightService.activeColor, true);
		}

		protected override void DoStart() {
			base.DoStart();
			// The coroutine runs as FlowProcess, which Stop cancels.
			FlowProcess = DropBuildingFromSky().AsCancelable();
		}

		/// <summary>
		/// Sets LogicStopped and cancels the drop and flow promises.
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

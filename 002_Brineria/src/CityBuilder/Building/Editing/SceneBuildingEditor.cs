using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using Brineria.Game;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using Scripts.Buildings.Editing;
using UnityEngine;

namespace CityBuilder.Building.Editing
{
	/// <summary>
	/// The scene's building editor: holds the edit tickets opened on buildings and commits or
	/// reverts them together. EditCancelingReason tells how the last edit session ended.
	/// </summary>
	public class SceneBuildingEditor : MonoBehaviour, INewSceneBuildingEditor, ISceneEditorSfAdaptor
	{
		/// <summary>
		/// PropertyChanged reports these names and watchers match on them, so each must equal its
		/// property's name.
		/// </summary>
		public const string InEditModeProperty = "InEditMode";
		public const string BuildingMoverProperty = "BuildingMover";
		public const string BuildingEditingOperationProperty = "BuildingEditingOperation";

		protected ReactiveProxy reactive;

		/// <summary>
		/// Kept in edit order, so the last item is what Undo reverts. unitsOfWork holds one ticket
		/// per listed building; Drop and EndEditing change both together.
		/// </summary>
		private readonly ObservableCollection<IPlacingBuilding> editedBuildings = new ObservableCollection<IPlacingBuilding>();
		private readonly Dictionary<IPlacingBuilding, IUnitOfWork> unitsOfWork = new Dictionary<IPlacingBuilding, IUnitOfWork>();

		private bool inEditMode;
		private IBuildingMover buildingMover;
		private EditMode editMode;
		private BuildingEditingOperation buildingEditingOperation;

		public event Action EditingStarting;
		public event Action EditingCanceling;
		public event Action AcceptingChanges;
		public event Action Undoing;
		public event Action BatchBuilding;
		public event Action Moving;
		public event Action Rotating;
		public event Action Removing;
		public event Action RoadEditingStarting;
		public event Action RemovingCurrent;

		protected SceneBuildingEditor()
		{
			reactive = new ReactiveProxy(this);
			ObservableEditedBuildings = new PublicReadonlyObservableCollection<IPlacingBuilding>(editedBuildings);
			// HasChanges, CanUndo, CanAccept and CanCommit are computed, not stored, so every list
			// change announces them here.
			editedBuildings.CollectionChanged += (sender, args) =>
			{
				reactive.Notify("HasChanges");
				reactive.Notify("CanUndo");
				reactive.Notify("CanAccept");
				reactive.Notify("CanCommit");
			};
		}

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { reactive.PropertyChanged += value; }
			remove { reactive.PropertyChanged -= value; }
		}

		private void Awake()
		{
			// The same instance answers all three interfaces.
			Services.Bind<INewSceneBuildingEditor>().ToConstant(this);
			Services.Bind<ISceneBuildingEditor>().ToConstant(this);
			Services.Bind<ISceneEditorSfAdaptor>().ToConstant(this);
			// A static event keeps its handler, so OnDestroy must remove it or a destroyed editor
			// still receives presses.
			SceneRoadMover.PressedOnRoad += RemoveRoad;
		}

		private void OnDestroy()
		{
			SceneRoadMover.PressedOnRoad -= RemoveRoad;
		}

		public PublicReadonlyObservableCollection<IPlacingBuilding> ObservableEditedBuildings { get; private set; }

		public bool InEditMode
		{
			get { return inEditMode; }
			private set { reactive.SetProperty(ref inEditMode, value, InEditModeProperty); }
		}

		public IBuildingMover BuildingMover
		{
			get { return buildingMover; }
			set { reactive.SetProperty(ref buildingMover, value, BuildingMoverProperty); }
		}

		public EditMode EditMode
		{
			get { return editMode; }
			set { reactive.SetProperty(ref editMode, value, "EditMode"); }
		}

		public BuildingEditingOperation BuildingEditingOperation
		{
			get { return buildingEditingOperation; }
			private set { reactive.SetProperty(ref buildingEditingOperation, value, BuildingEditingOperationProperty); }
		}

		public EditCancelingReason EditCancelingReason { get; private set; }

		public bool HasChanges => editedBuildings.Count > 0;

		public bool CanAccept => BuildingMover == null || !BuildingMover.HasPlacementConflicts;

		public bool CanCommit => CanAccept;

		public bool CanUndo => HasChanges;

		/// <summary>
		/// Opens the building's edit ticket and, unless noMover, gives it the mover; without force a
		/// building that already has the mover keeps it.
		/// </summary>
		public void StartEditing(IPlacingBuilding placingBuilding, bool force = false, bool noMover = false)
		{
			// A building already being edited keeps its first ticket, so a revert goes back to
			// before its first edit.
			if (!unitsOfWork.ContainsKey(placingBuilding))
			{
				unitsOfWork.Add(placingBuilding, placingBuilding.GetUnitOfWork());
				editedBuildings.Add(placingBuilding);
			}

			InEditMode = true;

			if (noMover || (!force && BuildingMover != null && BuildingMover.PlacingBuilding == placingBuilding))
				return;

			// Only one mover exists at a time: the old one is disposed before the new one is made.
			DisposeMover();
			BuildingMover = BuildingModeMover.Create(placingBuilding);
		}

		public void AcceptBuilding(IPlacingBuilding placingBuilding)
		{
			IUnitOfWork unitOfWork;
			if (!unitsOfWork.TryGetValue(placingBuilding, out unitOfWork))
				return;

			// Dropping first disposes the mover and takes the building off the list before its
			// ticket is disposed, which keeps the changes.
			Drop(placingBuilding);
			unitOfWork.Dispose();
		}

		public void CancelEditing(IPlacingBuilding placingBuilding)
		{
			IUnitOfWork unitOfWork;
			if (!unitsOfWork.TryGetValue(placingBuilding, out unitOfWork))
				return;

			Drop(placingBuilding);
			// Revert before Dispose, so what disposal keeps is the state from before the edit.
			unitOfWork.Revert();
			unitOfWork.Dispose();
		}

		public void CancelEditing(List<IPlacingBuilding> placingBuildings)
		{
			foreach (var placingBuilding in placingBuildings)
			{
				CancelEditing(placingBuilding);
			}
		}

		public bool CanRotate(IPlacingBuilding placingBuilding)
		{
			return placingBuilding != null && placingBuilding.BuildingEntity != null && placingBuilding.BuildingEntity.CanRotate;
		}

		public bool CanRotateCurrent()
		{
			return BuildingMover != null && CanRotate(BuildingMover.PlacingBuilding);
		}

		public bool CanEditCurrent(IPlacingBuilding placingBuilding, PlayerBuilding playerConstruction)
		{
			return placingBuilding != null && playerConstruction != null && placingBuilding.PlayerBuildingEntity == playerConstruction
				&& (BuildingModeMover.GlobalIgnoreZoneChecks || placingBuilding.BuildingEntity.CanMove);
		}

		public void StartEditing()
		{
			EditCancelingReason = EditCancelingReason.None;
			InEditMode = true;
			EditingStarting?.Invoke();
		}

		public void CancelEditing()
		{
			EditingCanceling?.Invoke();
			// The reason is only set while in edit mode; a cancel outside it keeps the earlier
			// reason.
			if (InEditMode)
				EditCancelingReason = EditCancelingReason.Cancel;
			// Newest first, so later edits are undone before the earlier ones they may build on.
			for (int i = editedBuildings.Count - 1; i >= 0; i--)
			{
				unitsOfWork[editedBuildings[i]].Revert();
			}
			EndEditing();
		}

		public void AcceptChanges()
		{
			AcceptingChanges?.Invoke();
			if (InEditMode)
				EditCancelingReason = EditCancelingReason.Accept;
			EndEditing();
		}

		/// <summary>
		/// Reverts the building edited last.
		/// </summary>
		public void Undo()
		{
			Undoing?.Invoke();
			// Undoing fires even when there is nothing to revert.
			if (CanUndo)
				CancelEditing(editedBuildings[editedBuildings.Count - 1]);
		}

		public void BatchBuild()
		{
			BatchBuilding?.Invoke();
		}

		public void Move()
		{
			BuildingEditingOperation = BuildingEditingOperation.Move;
			Moving?.Invoke();
		}

		public void Rotate()
		{
			BuildingEditingOperation = BuildingEditingOperation.Rotate;
			Rotating?.Invoke();
			// The operation and the event change even when the current building cannot rotate.
			if (CanRotateCurrent())
				BuildingMover.PlacingBuilding.ChangeRotation();
		}

		public void Remove()
		{
			BuildingEditingOperation = BuildingEditingOperation.Remove;
			Removing?.Invoke();
		}

		public void BuildRoad()
		{
			BuildingEditingOperation = BuildingEditingOperation.None;
			RoadEditingStarting?.Invoke();
		}

		/// <summary>
		/// Removes the building under the mover and commits the removal at once.
		/// </summary>
		public void RemoveCurrent()
		{
			RemovingCurrent?.Invoke();
			var placingBuilding = BuildingMover?.PlacingBuilding;
			if (placingBuilding == null)
				return;

			placingBuilding.Remove();
			// Accepting commits the removal at once and drops the mover.
			AcceptBuilding(placingBuilding);
		}

		/// <summary>
		/// A road pressed in destroy mode is removed in the open edit, which an accept commits; its
		/// removal already unlinks it, so its disposal on commit does not again.
		/// </summary>
		private void RemoveRoad(IPlacingBuilding road)
		{
			// noMover leaves the current mover on its building. A building passed here that is not
			// an IPlacingRoad throws on the cast.
			StartEditing(road, noMover: true);
			((IPlacingRoad)road).IsBeingDestroyed = true;
			road.Remove();
		}

		/// <summary>
		/// Leaves edit mode while the edited buildings are still listed, then commits what is left
		/// open (a cancel has reverted it already) and empties the list.
		/// </summary>
		private void EndEditing()
		{
			DisposeMover();
			BuildingEditingOperation = BuildingEditingOperation.None;
			InEditMode = false;

			// Copied because the dictionary is cleared before the tickets are disposed.
			var units = new List<IUnitOfWork>(unitsOfWork.Values);
			unitsOfWork.Clear();
			editedBuildings.Clear();
			foreach (var unitOfWork in units)
			{
				unitOfWork.Dispose();
			}
		}

		private void Drop(IPlacingBuilding placingBuilding)
		{
			if (BuildingMover != null && BuildingMover.PlacingBuilding == placingBuilding)
				DisposeMover();

			unitsOfWork.Remove(placingBuilding);
			editedBuildings.Remove(placingBuilding);
		}

		private void DisposeMover()
		{
			var mover = BuildingMover;
			// The property is cleared before disposal, so watchers never see a disposed mover;
			// IsDisposed keeps a mover from being disposed twice.
			BuildingMover = null;
			if (mover != null && !mover.IsDisposed)
				mover.Dispose();
		}
	}
}

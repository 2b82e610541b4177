using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Brineria.Game;
using BRARIMEX.ServiceLocation;
using CityBuilder.Grid;
using CityBuilder.Managers;
using CityBuilder.Roads;
using UnityEngine;

namespace CityBuilder.Buildings.Data
{
    /// <summary>
    /// Knows which building stands on each grid cell. Placed buildings hold their cells in
    /// confirmedBuildings; while a building is being edited its cells move to editedBuildings.
    /// Cells an edited building shares with another building are the conflicting cells.
    /// </summary>
    public class GridCellManager : MonoBehaviour, INotifyPropertyChanged
    {
        public const string ConflictingCellsProperty = "ConflictingCells";

        /// <summary>
        /// Set in Awake; before that, the first read asks Services once and keeps the answer.
        /// </summary>
        static GridCellManager mono;

        /// <summary>
        /// A cell keeps its first holder; a second building on it is only in placements until the
        /// holder lets the cell go.
        /// </summary>
        public readonly Dictionary<GridCell, IPlacingBuilding> confirmedBuildings = new Dictionary<GridCell, IPlacingBuilding>();
        public readonly Dictionary<GridCell, IPlacingBuilding> editedBuildings = new Dictionary<GridCell, IPlacingBuilding>();

        protected readonly Dictionary<IPlacingBuilding, BuildingCellEntry> entries = new Dictionary<IPlacingBuilding, BuildingCellEntry>();
        /// <summary>
        /// Where each building was last occupied; Release frees these cells, not the building's
        /// current ones, which may have moved.
        /// </summary>
        protected readonly Dictionary<IPlacingBuilding, IBuildingMovementResult> placements = new Dictionary<IPlacingBuilding, IBuildingMovementResult>();
        protected readonly HashSet<IPlacingBuilding> editing = new HashSet<IPlacingBuilding>();
        protected HashSet<GridCell> conflictingCells = new HashSet<GridCell>();

        public static GridCellManager Mono
        {
            get { return mono ?? (mono = Services.Get<GridCellManager>()); }
        }

        public HashSet<GridCell> ConflictingCells
        {
            get { return conflictingCells; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action<BuildingCellEntry> BuildingMovement;

        protected virtual void Awake()
        {
            mono = this;
            Services.Bind<GridCellManager>().ToConstant(this);
        }

        /// <summary>
        /// Existing buildings are added first; later ones come through the change events.
        /// </summary>
        protected virtual void Start()
        {
            var buildingManager = Services.Get<IBuildingManager>();
            if (buildingManager != null)
            {
                foreach (var building in buildingManager.PlacedBuildings)
                    AddBuilding(building);
                buildingManager.PlacedBuildings.OnCollectionChanged += OnPlacedBuildingsChanged;
            }

            var editor = Services.Get<INewSceneBuildingEditor>();
            if (editor != null)
            {
                foreach (var building in editor.ObservableEditedBuildings)
                    SetEditing(building, true);
                editor.ObservableEditedBuildings.OnCollectionChanged += OnEditedBuildingsChanged;
            }
        }

        public bool CanMove(BuildingEntity buildingEntity)
        {
            return buildingEntity != null && buildingEntity.CanMove;
        }

        /// <summary>
        /// Starts tracking a placed building's cells.
        /// </summary>
        public void AddBuilding(IPlacingBuilding building)
        {
            // Ignored when null or already tracked, so adding twice subscribes only once.
            if (building == null || entries.ContainsKey(building)) return;
            entries[building] = new BuildingCellEntry { placingBuilding = building };
            building.PropertyChanged += OnBuildingPropertyChanged;
            Occupy(building, Snapshot(building));
            ConflictUpdate();
        }

        public void RemoveBuilding(IPlacingBuilding building)
        {
            if (building == null || !entries.Remove(building)) return;
            building.PropertyChanged -= OnBuildingPropertyChanged;
            Release(building);
            editing.Remove(building);
            ConflictUpdate();
        }

        /// <summary>
        /// Moves a building's cells between the confirmed and the edited cells.
        /// </summary>
        public void SetEditing(IPlacingBuilding building, bool value)
        {
            if (building == null) return;
            if (!entries.ContainsKey(building))
                AddBuilding(building);
            // Nothing to do when the building is already in the asked state.
            if (value ? !editing.Add(building) : !editing.Remove(building)) return;
            IBuildingMovementResult placement;
            // The building keeps the cells it had; only the dictionary holding them changes, since
            // Occupy picks it by editing.
            placements.TryGetValue(building, out placement);
            Release(building);
            Occupy(building, placement ?? Snapshot(building));
            ConflictUpdate();
        }

        /// <summary>
        /// Recounts the conflicting cells and tells watchers when they changed.
        /// </summary>
        public void ConflictUpdate()
        {
            // Only edited buildings are checked, so overlaps among confirmed buildings are never
            // conflicts. A cell counts when another building holds it.
            var found = new HashSet<GridCell>();
            foreach (var building in editing)
            {
                IBuildingMovementResult placement;
                if (!placements.TryGetValue(building, out placement)) continue;
                var cells = placement.OccupiedCells;
                for (int i = 0; i < cells.Count; i++)
                {
                    IPlacingBuilding other;
                    if (confirmedBuildings.TryGetValue(cells[i], out other) && other != building)
                        found.Add(cells[i]);
                    else if (editedBuildings.TryGetValue(cells[i], out other) && other != building)
                        found.Add(cells[i]);
                }
            }

            // Watchers hear only of real changes. The old set is replaced, never changed, so a set
            // read earlier stays as it was.
            if (found.SetEquals(conflictingCells)) return;
            conflictingCells = found;
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(ConflictingCellsProperty));
        }

        protected void OnBuildingPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only a new pivot or rotation moves the cells.
            if (args.PropertyName != PlacingBuilding.PlacementPivotPointProperty && args.PropertyName != PlacingBuilding.PlacableRotationProperty)
                return;
            var building = sender as IPlacingBuilding;
            BuildingCellEntry entry;
            if (building == null || !entries.TryGetValue(building, out entry)) return;

            IBuildingMovementResult previous;
            // Each move pushes the placement it leaves, so the history grows by one entry per
            // move.
            if (placements.TryGetValue(building, out previous))
                entry.history.Push(previous);
            Release(building);
            Occupy(building, Snapshot(building));
            ConflictUpdate();

            var handler = BuildingMovement;
            if (handler != null) handler(entry);
        }

        protected void OnPlacedBuildingsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // A reset carries no old items, so everything is dropped and rebuilt from the sender.
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                // Copied because RemoveBuilding removes from entries.
                foreach (var building in new List<IPlacingBuilding>(entries.Keys))
                    RemoveBuilding(building);
                var source = sender as IEnumerable<IPlacingBuilding>;
                if (source != null)
                    foreach (var building in source)
                        AddBuilding(building);
                return;
            }
            if (args.OldItems != null)
                foreach (var item in args.OldItems)
                    RemoveBuilding(item as IPlacingBuilding);
            if (args.NewItems != null)
                foreach (var item in args.NewItems)
                    AddBuilding(item as IPlacingBuilding);
        }

        protected void OnEditedBuildingsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                // Copied because SetEditing changes editing.
                foreach (var building in new List<IPlacingBuilding>(editing))
                    SetEditing(building, false);
                var source = sender as IEnumerable<IPlacingBuilding>;
                if (source != null)
                    foreach (var building in source)
                        SetEditing(building, true);
                return;
            }
            if (args.OldItems != null)
                foreach (var item in args.OldItems)
                    SetEditing(item as IPlacingBuilding, false);
            if (args.NewItems != null)
                foreach (var item in args.NewItems)
                    SetEditing(item as IPlacingBuilding, true);
        }

        /// <summary>
        /// A copy of where the building stands now, kept apart from the building's own movement
        /// result, which changes as it moves.
        /// </summary>
        protected static IBuildingMovementResult Snapshot(IPlacingBuilding building)
        {
            return MovementResultCopy.OnlyOccupied(building.BuildingMovementResult);
        }

        protected void Occupy(IPlacingBuilding building, IBuildingMovementResult placement)
        {
            placements[building] = placement;
            // Depends on editing, so SetEditing must change editing before calling here.
            var cells = editing.Contains(building) ? editedBuildings : confirmedBuildings;
            var occupied = placement.OccupiedCells;
            for (int i = 0; i < occupied.Count; i++)
            {
                // First holder wins: if A holds a cell and B also covers it, the cell stays A's.
                if (!cells.ContainsKey(occupied[i]))
                    cells[occupied[i]] = building;
            }
        }

        protected void Release(IPlacingBuilding building)
        {
            IBuildingMovementResult placement;
            if (!placements.TryGetValue(building, out placement)) return;
            // Removed before the others re-occupy, so the building does not take back its own
            // cells.
            placements.Remove(building);
            var occupied = placement.OccupiedCells;
            for (int i = 0; i < occupied.Count; i++)
            {
                IPlacingBuilding holder;
                if (confirmedBuildings.TryGetValue(occupied[i], out holder) && holder == building)
                    confirmedBuildings.Remove(occupied[i]);
                if (editedBuildings.TryGetValue(occupied[i], out holder) && holder == building)
                    editedBuildings.Remove(occupied[i]);
            }
            // Another building overlapping the freed cells takes them over.
            foreach (var pair in new List<KeyValuePair<IPlacingBuilding, IBuildingMovementResult>>(placements))
                Occupy(pair.Key, pair.Value);
        }
    }
}

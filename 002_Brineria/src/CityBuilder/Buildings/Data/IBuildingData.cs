using CityBuilder.Buildings.Wrappers;
using CityBuilder.Grid;
using CityBuilder.Managers;
using Brineria.Game;
using Brineria.Game.AI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using BRARIMEX;
using UnityEngine;

namespace CityBuilder.Buildings.Data
{
    /// <summary>
    /// Every member has a fixed number from 0 to 9, so a stored or sent value keeps its meaning
    /// when members are reordered. A new class must take an unused number such as 10, never reuse
    /// one.
    /// </summary>
    public enum BuildingClass
    {
        /// <summary>
        /// Building for living
        /// </summary>
        Living = 0,
        /// <summary>
        /// Building for business
        /// </summary>
        Business = 1,
        /// <summary>
        /// Factory
        /// </summary>
        Factory = 2,
        /// <summary>
        /// Building for recreation
        /// </summary>
        Recreation = 3,
        /// <summary>
        /// Electricity
        /// </summary>
        Electricity = 4,
        /// <summary>
        /// Parking for cars
        /// </summary>
        ParkingCars = 5,
        /// <summary>
        /// Parking for helicopters
        /// </summary>
        ParkingHelicopters = 6,
        /// <summary>
        /// Stop for bus
        /// </summary>
        BusStop = 7,
        /// <summary>
        /// Station for buses
        /// </summary>
        BusStation = 8,
        /// <summary>
        /// Material
        /// </summary>
        Material = 9,
        /// <summary>
        /// No class
        /// </summary>
        None = 10,
        /// <summary>
        /// Drop
        /// </summary>
        Drop = 11,
        /// <summary>
        /// House taking contracts
        /// </summary>
        ContractHouse = 12,
        /// <summary>
        /// Decoration
        /// </summary>
        Decoration = 13
    }

    /// <summary>
    /// Represents the building id and it's class
    /// </summary>
    public interface IBuildingData
    {
        /// <summary>
        /// The id of a building
        /// </summary>
        int Id { get; }
        /// <summary>
        /// The name of place
        /// </summary>
        string Name { get; }
        /// <summary>
        /// The size of building in axis X
        /// </summary>
        int SpaceX { get; }
        /// <summary>
        /// The size of building in axis Y
        /// </summary>
        int SpaceY { get; }
        /// <summary>
        /// The class of a place
        /// </summary>
        BuildingClass BuildingClass { get; }

        /// <summary>
        /// Gets the floors.
        /// </summary>
        /// <value>
        /// The floors.
        /// </value>
        int Floors { get; }
    }

    /// <summary>
    /// Move takes the point the movement turns around and a grid rotation. The cell lists, points
    /// and roads below describe the placement that results. The lists are exposed as mutable
    /// List&lt;GridCell&gt;, so readers share the same instances.
    /// </summary>
    public interface IBuildingMovementResult
    {
        /// <summary>
        /// Gets the occupied cells.
        /// </summary>
        /// <value>
        /// The occupied cells.
        /// </value>
        [ViewField]
        List<GridCell> OccupiedCells { get; }

        /// <summary>
        /// Gets the cells on sides.
        /// </summary>
        /// <value>
        /// The cells on sides.
        /// </value>
        [ViewField]
        List<GridCell> CellsOnSides { get; }

        /// <summary>
        /// Gets the cells around.
        /// </summary>
        /// <value>
        /// The cells around.
        /// </value>
        [ViewField]
        List<GridCell> CellsAround { get; }

        /// <summary>
        /// Gets the front cells.
        /// </summary>
        /// <value>
        /// The front cells.
        /// </value>
        [ViewField]
        List<GridCell> FrontCells { get; }

        /// <summary>
        /// Gets the building front cells.
        /// </summary>
        /// <value>
        /// The building front cells.
        /// </value>
        [ViewField]
        List<GridCell> BuildingFrontCells { get; }

        /// <summary>
        /// The static point is the anchor of the movement, the same role as the staticPoint
        /// argument of Move. IBuildingPositioning shows it as PlacementStaticPoint.
        /// </summary>
        Vector3 StaticPoint { get; }

        /// <summary>
        /// The center point is kept apart from the static and pivot points. Do not substitute one
        /// for another: they are separate values of the same result.
        /// </summary>
        Vector3 CenterPoint { get; }

        /// <summary>
        /// IBuildingPositioning shows this value as PlacementPivotPoint.
        /// </summary>
        Vector3 PivotPoint { get; }

        /// <summary>
        /// A grid rotation, distinct from the euler rotation that IBuildingPositioning keeps in
        /// EulerRotation.
        /// </summary>
        PlacableRotation PlacableRotation { get; }

        /// <summary>
        /// Roads that belong to this movement result. IPlacingBuilding keeps its own Roads list
        /// with the same PlacingRoad element type.
        /// </summary>
        List<PlacingRoad> PlacingRoads { get; }

        /// <summary></summary>
        /// <param name="staticPoint">
        ///		The point around which the movement is happening
        /// </param>
        /// <param name="placableRotation">
        ///		Rotation via which the movement occurs.
        /// </param>
        void Move(Vector3 staticPoint, PlacableRotation placableRotation);
    }

    /// <summary>
    /// Represents the building's placement in world.
    /// </summary>
    public interface IBuildingPositioning : INotifyPropertyChanged
    {
        /// <summary>
        /// Pivot point of placed building.
        /// </summary>
        Vector3 PlacementPivotPoint { get; }

        /// <summary>
        /// Gets static point of placed building.
        /// </summary>
        Vector3 PlacementStaticPoint { get; }

        /// <summary>
        /// Building's cell rotation 
        /// </summary>
        PlacableRotation PlacableRotation { get; }

        /// <summary>
        /// Building's euler rotation 
        /// </summary>
        Vector3 EulerRotation { get; }

        /// <summary>
        /// Gets a value indicating whether building placed near road
        /// </summary>
        /// <value><c>true</c> if building placed near road; otherwise, <c>false</c>.</value>
        bool NearRoad { get; }

        /// <summary>
        /// Gives the cell lists and points of the current placement, so positioning consumers need
        /// not compute cells themselves.
        /// </summary>
        IBuildingMovementResult BuildingMovementResult { get; }
    }

    /// <summary>
    /// Represents building state
    /// </summary>
    public interface IDisplayableBuilding : INotifyPropertyChanged
    {
        /// <summary>
        /// It's true that building is visually hidden
        /// </summary>
        [ViewField]
        bool Hidden { get; set; }
    }

    /// <summary>
    /// Represents a building placed by editing purposes.
    /// </summary>
    public interface IPlacingBuilding : IDisposable, INotifyPropertyChanged, IBuildingData, IBuildingPositioning, IDisplayableBuilding, IRuntimeBuilding, CityBuilder.Building.Editing.IBuildingEditTicket, INode, ICancelable, INotifyDispose
    {
        /// <summary>
        /// Saves this instance.
        /// </summary>
        void SaveData();

        /// <summary>
        /// If true the building was placed by user and we need to save it
        /// </summary>
        bool Persistent { get; }

        /// <summary>
        /// Gets the building parameter that was used to create this building
        /// </summary>
        BuildingAddingParam BuildingParameter { get; set; }

        /// <summary>
        /// Gets a value indicating whether [dont remove view upon dispose].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [dont remove view upon dispose]; otherwise, <c>false</c>.
        /// </value>
        bool DontRemoveViewUponDispose { get; set; }

        /// <summary>
        /// Gets the placing wrapper.
        /// </summary>
        /// <value>
        /// The placing wrapper.
        /// </value>
        PlacingWrapper PlacingWrapper { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IPlacingBuilding" /> is loaded.
        /// </summary>
        /// <value><c>true</c> if loaded; otherwise, <c>false</c>.</value>
        bool Loaded { get; set; }

        /// <summary>
        /// Roads placed around is building
        /// </summary>
        /// <value>The roads.</value>
        List<PlacingRoad> Roads { get; }

        /// <summary>
        /// Gets or sets the flow focus object.
        /// </summary>
        /// <value>The flow focus object.</value>
        FlowFocusObject FlowFocusObject { get; set; }

        /// <summary>
        /// true - blocks taps and drags over building
        /// </summary>
        bool InteractionsBlocked { get; set; }

        /// <summary>
        /// Gets or sets if this instance is busy.
        /// </summary>
        /// <value>
        ///   <c>true</c> if busy; otherwise, <c>false</c>.
        /// </value>
        bool Busy { get; set; }
    }

    /// <summary>
    /// Represents a building in world.
    /// </summary>
    public interface IRuntimeBuilding : IDisposable, INotifyPropertyChanged, IBuildingData, IBuildingPositioning, IDisplayableBuilding, ICancelable, INotifyDispose
    {
        /// <summary>
        /// Gets the player building entity.
        /// </summary>
        /// <value>
        /// The player building entity.
        /// </value>
        PlayerBuilding PlayerBuildingEntity { get; set; }

        /// <summary>
        /// Kept beside PlayerBuildingEntity. IBuildingManager looks a building up by either one,
        /// through GetByEntity and GetByBuildingEntity.
        /// </summary>
        BuildingEntity BuildingEntity { get; set; }

        /// <summary>
        /// Gets the building icon manager.
        /// </summary>
        /// <value>
        /// The building icon manager.
        /// </value>
        Brineria.Game.UI.UIBuildingControl BuildingIconManager { get; set; }

        /// <summary>
        /// No return value. Road connection is read through NearRoad from IBuildingPositioning.
        /// </summary>
        void UpdateRoadConnectionStatus();

    }
}

/*
 * Tracks where one building sits on the city grid while it is placed or edited, as an observable
 * object holding a pivot point and a four-way rotation. Every pivot change is mirrored into a
 * pooled movement result, which road tests, Roads and Position read. Rotation changes keep the
 * logical static point fixed and recompute the pivot, and a watch set up in Initialize keeps
 * EulerRotation derived from the rotation. Edits go through a unit of work that snapshots rotation
 * and pivot; Commit makes the building persistent and saves into its PlayerBuilding, Revert
 * restores or discards it, and Dispose returns the pooled result and leaves the automation system.
 * The two static classes add property-watch shortcuts and worker, professional and camera
 * positions taken from the building's view transform.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Building.Editing;
using CityBuilder.Managers;
using Brineria.Automation;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.UI;
using Brineria.Game.Waypoints;
using BRARIMEX.Extensions;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Utility;
using UnityEngine;
using BRARIMEX;
using CityBuilder.Grid;
using Brineria;


namespace CityBuilder.Buildings.Data
{
    /// <summary>
    /// Also acts as its own automation behavior, so an automation actor resolving it clicks the
    /// building's icon.
    /// </summary>
    public class PlacingBuilding : ReactiveObject, IAutomationUnit, IAutomationBehavior, IBuildingData, IBuildingPositioning, IDisplayableBuilding, IPlacingBuilding, IRuntimeBuilding, IBuildingEditTicket, INode
    {
        #region property names

        /// <summary>
        /// These strings are passed to SetProperty here and to WatchProperty in
        /// PlacingBuildingExtensions, so a watcher fires only when both sides use the same name.
        /// </summary>
        public static readonly string PlacableRotationProperty = "PlacableRotation";
        public static readonly string EulerRotationProperty = "EulerRotation";
        public static readonly string PlacementPivotPointProperty = "PlacementPivotPoint";

        public static readonly string PersistentProperty = "Persistent";

        public static readonly string NearRoadProperty = "NearRoad";
        public static readonly string HiddenProperty = "Hidden";
        public static readonly string EditingProperty = "Editing";
        public static readonly string PlayerBuildingEntityProperty = "PlayerBuildingEntity";


        #endregion property names


        #region cached services

        GridManager _gridManagerBackup;
        /// <summary>
        /// Looked up in the service locator on first use and cached; while the lookup yields null
        /// it is repeated on every access.
        /// </summary>
        GridManager GridManager
        {
            get
            {
                if (_gridManagerBackup == null)
                {
                    _gridManagerBackup = Services.Get<GridManager>();
                }
                return _gridManagerBackup;
            }
        }

        SceneRoadBuilder _roadman;
        /// <summary>
        /// Uses the same lazy lookup as GridManager.
        /// </summary>
        SceneRoadBuilder RoadMan
        {
            get
            {
                if (_roadman == null)
                {
                    _roadman = Services.Get<SceneRoadBuilder>();
                }
                return _roadman;
            }
        }
        #endregion

        #region private variables

        bool           _hidden;
        bool           _rotationLock;
        bool           _ignoreRotationEvent;
        Vector3        _placementPivotPoint;
        PlacableRotation _placableRotation;
        bool           _persistent;
        Vector3        _eulerRotation;
        protected UnitOfWork mUnitOfWork;
        PlacingCopy    _placingCopy;
        bool           _editing;
        bool           _nearRoad;
        int            _upgradeLevel;
        PlayerBuilding _playerBuildingEntity;
        #endregion

        /// <summary>
        /// Restores a saved building as persistent. The rotation is applied before the position, so
        /// the stored pivot is turned into a static point using the saved rotation.
        /// </summary>
        public PlacingBuilding(PlayerBuilding playerBuildingEntity)
        {
            Initialize(playerBuildingEntity, GameData.Buildings[playerBuildingEntity.BuildingID], true);
			ChangeRotation(playerBuildingEntity.Rotation);
            ChangePosition(this.PivotToStaticPoint(playerBuildingEntity.PivotPoint));
        }

        /// <summary>
        /// A new placement with a fresh PlayerBuilding; pivot and rotation keep their default
        /// values until ChangePosition or ChangeRotation is called.
        /// </summary>
        public PlacingBuilding(BuildingEntity buildingEntity, bool persistant)
        {

            Initialize(new PlayerBuilding(buildingEntity.ID), buildingEntity, persistant);
        }


		/// <summary>
		/// Taken from a pool for each instance. Dispose returns it and sets this field to null.
		/// </summary>
		EntityMovementResult _buildingMovementResult;
        protected void Initialize(PlayerBuilding playerBuildingEntity, BuildingEntity buildingEntity, bool persistant)
        {
            this.Persistent = persistant;

            BuildingEntity = buildingEntity;
            PlayerBuildingEntity = playerBuildingEntity;


            // Must be set before any pivot change, because the PlacementPivotPoint setter does
            // nothing while this field is null.
            _buildingMovementResult = EntityMovementResult.ObjectPool.Get();
            _buildingMovementResult.SetBuilding (this);

            // set up EulerRotation updates
            PlacingBuildingExtensions.PlacableRotation(this, delegate(object target, System.ComponentModel.PropertyChangedEventArgs args)
            {
                // Runs when PlacableRotation reports a change, so EulerRotation stays derived from
                // the four-way rotation.
                EulerRotation = BuildingHelper.WorldRotation(_placableRotation);

            }, false);

            Adjancent = new List<INode>();

            // Dispose removes the unit again.
            AutomationSystem.SubmitUnit(this);
        }

        #region IBuildingData

        public int Id
        {
            get { return BuildingEntity.ID; }
        }

        public string Name
        {
            get { return BuildingEntity.Name; }
        }


        public int SpaceX
        {
            get { return BuildingEntity.SizeX; }
        }

        public int SpaceY
        {
            get { return BuildingEntity.SizeY; }
        }

        public BuildingClass BuildingClass
        {
            get { return BuildingEntity.Category; }
        }
        public int Floors { get; private set; }

        #endregion

        #region IBuildingPositioning

        /// <summary>
        /// //实际位置
        /// </summary>
        [ViewField]
        public Vector3 PlacementPivotPoint
        {
            get { return _placementPivotPoint; }
            // Moves the movement result to the matching static point with the current rotation
            // before the value is stored and announced, so watchers find it already moved. After
            // Dispose the new value is dropped and not stored.
            private set
            {
                if(_buildingMovementResult == null) return;

				_buildingMovementResult.Move( this.PivotToStaticPoint(value), this.PlacableRotation);
                this.SetProperty(ref _placementPivotPoint, value, PlacementPivotPointProperty);

            }
        }
        /// <summary>
        /// //逻辑位置
        /// </summary>
        [ViewField]
        public Vector3 PlacementStaticPoint
        {
            // Computed on every read from the pivot and the current rotation; it is never stored.
            get { return this.PivotToStaticPoint(PlacementPivotPoint); }
        }


        /// <summary>
        /// Changed only inside this class: ChangeRotation keeps the static point fixed, while
        /// Revert sets the rotation straight from the snapshot.
        /// </summary>
        public PlacableRotation PlacableRotation
        {
            get { return _placableRotation; }
            private set
            {
                this.SetProperty(ref _placableRotation, value, PlacableRotationProperty);
            }
        }


        public Vector3 EulerRotation
        {
            get { return _eulerRotation; }
            protected set
            {
                this.SetProperty(ref _eulerRotation, value, EulerRotationProperty);
            }
        }

        #endregion

        #region ICanBePlacable

        /// <summary>
        /// Wether the building was set on the grid and shoud remain exept aborting edit in /// build mode //是否保留建筑 有建造在建造结果 没建造就取消
        /// </summary>
        /// <value>
        /// If true then this building is set onto the grid and registered in the grid manager ///
        /// </value>
        [ViewField]
        public bool Persistent {
            get { return _persistent; }
            // True from construction for restored buildings, otherwise from Commit on; Remove and
            // Revert branch on it.
            protected set
            {
                this.SetProperty(ref _persistent, value, PersistentProperty);
            }
        }

        public BuildingAddingParam BuildingParameter {
            get;
            set;
        }

        public bool DontRemoveViewUponDispose {
            get;
            set;
        }


        public PlacingWrapper PlacingWrapper {
            get;
            set;
        }

        [ViewField]
        public IBuildingMovementResult BuildingMovementResult {
            get { return _buildingMovementResult; }
        }

        [ViewField]
        public bool NearRoad
        {
            get { return _nearRoad; }
            private set
            {
                this.SetProperty(ref _nearRoad, value, NearRoadProperty);

            }
        }

        public bool Hidden {
            get { return _hidden; }
            set
            {
                this.SetProperty(ref _hidden, value, HiddenProperty);
            }
        }
        /// <summary>
        /// Disposed instances are skipped because their movement result has gone back to the pool
        /// and the field is null.
        /// </summary>
        public void UpdateRoadConnectionStatus()
        {
            if (IsDisposed)
            {
                return;
            }
            NearRoad = GridOperations.TestFacingRoad(BuildingMovementResult);
        }
        #endregion

        #region IPlacingBuilding

        public bool Loaded { get; set; }

        public bool Busy { get; set; }

        /// <summary>
        /// Change rotation to next one in circle north->east->south->west->north....
        /// </summary>
        public virtual void ChangeRotation()
        {
            // Each step goes through ChangeRotation(PlacableRotation), so the building turns in
            // place; any other enum value throws ArgumentOutOfRangeException.
            switch (PlacableRotation)
            {
                case PlacableRotation.NorthEast:
                    ChangeRotation(PlacableRotation.SouthEast);
                    break;
                case PlacableRotation.SouthEast:
                    ChangeRotation(PlacableRotation.SouthWest);
                    break;
                case PlacableRotation.SouthWest:
                    ChangeRotation(PlacableRotation.NorthWest);
                    break;
                case PlacableRotation.NorthWest:
                    ChangeRotation(PlacableRotation.NorthEast);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }



        /// <summary>
        /// Changes Building Position and updates its road if necessary
        /// ，先4舍5入到网格坐标，再转换回来
        /// </summary>
        /// <param name="staticPoint">Position.</param>
		public virtual void ChangePosition(Vector3 staticPoint)
        {
            // With grid snapping, the point is reduced to its cell, and the pivot changes only
            // when that cell differs from the cell of the current static point. Moving within one
            // cell therefore causes no Move and no notification. Without snapping the point is
            // used as given.
            if(GridManager.StickToGrid)
            {
                GridCell gridCell = GridCell.FromPosition(staticPoint);
                GridCell placementGridCell = GridCell.FromPosition(PlacementStaticPoint);
                if (!gridCell.Equals(placementGridCell))
                {
                    // The cell's pivot is treated as a static point and converted to the pivot for
                    // the current rotation.
                    var staticPos = this.StaticToPivotPoint(gridCell.Pivot);
                    PlacementPivotPoint = staticPos;
                }
            }
            else
            {
                var staticPos = this.StaticToPivotPoint(staticPoint);
                PlacementPivotPoint = staticPos;
            }
        }


        /// <summary>
        /// The static point is read before the rotation changes and converted back afterwards. The
        /// new pivot setter call then moves the movement result with the new rotation, and the
        /// rotation change itself refreshes EulerRotation.
        /// </summary>
        public virtual void ChangeRotation(PlacableRotation placableRotation)
        {
            //保存坐标
            var staticPos = this.PivotToStaticPoint(PlacementPivotPoint);
            //改变旋转角度
            this.PlacableRotation = placableRotation;
            //重新保存轴心点
            PlacementPivotPoint = this.StaticToPivotPoint(staticPos);
        }

        /// <summary>
        /// A persistent building is only hidden, so an open edit can still revert it, and Commit
        /// disposes it if it is still hidden. A building that is not persistent stops editing and
        /// is disposed at once.
        /// </summary>
        public virtual void Remove()
        {
            if(Persistent)
            {
                Hidden = true;
            }
            else
            {
                Editing = false;
                Dispose();
            }
        }

        #endregion

        #region IBuildingEditTicket ///编辑组件
        /// <summary>
        /// The rotation and pivot snapshot is taken only when no unit of work is open. Repeated
        /// calls during one edit therefore return the same unit and keep the first values for
        /// Revert. Editing is set to true on every call.
        /// </summary>
        public virtual IUnitOfWork GetUnitOfWork()
        {

            if (mUnitOfWork == null)
            {
                _placingCopy       = new PlacingCopy
                {
                    placableRotation = PlacableRotation,
                    placementPivotPoint = PlacementPivotPoint
                };

                mUnitOfWork = new UnitOfWork()
                {
                    onCommit = Commit,
                    onRevert = Revert
                };

            }

            Editing = true;

            return mUnitOfWork;

        }



        [ViewField]
        public bool Editing { get { return _editing; }
            protected set
            {
                this.SetProperty(ref _editing, value, EditingProperty);
            }
        }


        /// <summary>
        /// Clearing the unit lets the next GetUnitOfWork take a fresh snapshot. A building hidden
        /// by Remove during the edit is disposed here. SaveData runs last, after this hidden check,
        /// so even a disposed building writes its final rotation and pivot.
        /// </summary>
        protected virtual void Commit()
        {
            Persistent = true;

            mUnitOfWork      = null;
            _placingCopy     = null;

            // remove free building to scene
            if (BuildingParameter != null && BuildingParameter.predefinedBuilding != null)
            {
                // Removes the predefined building named in the adding parameters from the active
                // player's city entity.
                GameService.ActivePlayer.City.Entity.RemovePredefinedBuilding(BuildingParameter.predefinedBuilding);
            }

            if(Hidden)
            {
                Dispose();
            }
            else
            {
                Editing = false;
            }

            SaveData();
        }


        /// <summary>
        /// Stores the pivot, not the static point, together with the rotation; the PlayerBuilding
        /// constructor reads these two fields back.
        /// </summary>
        public void SaveData()
        {
            PlayerBuildingEntity.Rotation = PlacableRotation;
            PlayerBuildingEntity.PivotPoint = PlacementPivotPoint;
        }


        /// <summary>
        /// A building that was never committed is disposed instead of restored.
        /// </summary>
        protected virtual void Revert()
        {
            Editing = false;

            if (!Persistent)
            {
                Dispose();
                return;
            }

            // The rotation is restored before the pivot, so the pivot setter moves the movement
            // result with the restored rotation.
            Hidden = false;
            // place back

            PlacableRotation      = _placingCopy.placableRotation;
            PlacementPivotPoint = _placingCopy.placementPivotPoint;

            mUnitOfWork      = null;
            _placingCopy     = null;
        }
        #endregion

        #region cleanup

        /// <summary>
        /// Holds the snapshot made by GetUnitOfWork for Revert; it is null while no edit is open.
        /// </summary>
        class PlacingCopy
        {
            public PlacableRotation placableRotation;
            public Vector3     placementPivotPoint;
        }

        #endregion
        #region IBuildingDataWrapper

        [ViewField]
        public PlayerBuilding PlayerBuildingEntity {
            get { return _playerBuildingEntity; }
            set
            {
                this.SetProperty(ref _playerBuildingEntity, value, PlayerBuildingEntityProperty);
            }
        }
        public BuildingEntity BuildingEntity { get; set; }

        public UIBuildingControl BuildingIconManager { get; set; }

        #endregion

        #region IRuntimeBuilding

        /// <summary>
        /// Created empty in Initialize.
        /// </summary>
        public List<INode> Adjancent { get; private set; }

        /// <summary>
        /// Reads the movement result, so it can be used only before Dispose sets that field to
        /// null.
        /// </summary>
        public Vector3 Position {
            get { return BuildingMovementResult.CenterPoint; }
        }

        #endregion

        #region ReactiveObject

        /// <summary>
        /// Base disposal runs first, and the rest only for explicit disposal. Nulling the movement
        /// result makes later pivot changes do nothing. The view wrapper is disposed too, unless
        /// DontRemoveViewUponDispose is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!disposing)
                return;

            AutomationSystem.RemoveUnit(this);
            EntityMovementResult.ObjectPool.Return (_buildingMovementResult);
			_buildingMovementResult = null;


            if ( !DontRemoveViewUponDispose && PlacingWrapper != null)
            {
                PlacingWrapper.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// Road pieces held by the movement result.
        /// </summary>
        public List<PlacingRoad> Roads {
            get { return BuildingMovementResult.PlacingRoads; }
        }

        public FlowFocusObject FlowFocusObject
        {
            get;
            set;
        }

        bool _interactionsBlocked;
        public bool InteractionsBlocked
        {
            get
            {
                return _interactionsBlocked;
            }
            set
            {
                _interactionsBlocked = value;
            }
        }

        /// <summary>
        /// Checked in order. With no active quests, a village-trade building is available.
        /// Otherwise a flow assigned to the focuser, or still initializing there, decides: the
        /// building is available until that flow reaches Finished. Failing that, only a completed
        /// construction contract makes it available.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                if (GameService.ActivePlayer.Quests.Active.IsNullOrEmpty() && BuildingEntity.IsVillageTrade)
                    return true;

                var assigned = BuildingIconManager.Focuser.CurrentlyAssignedOrInitializing();

                if (assigned != null)
                {
                    var report = assigned.FlowState != FlowState.Finished;
                    if (report)
                        return true;
                    return false;
                }

                if (PlayerBuildingEntity.Contract?.IsConstructionContract() == true && PlayerBuildingEntity.Contract.IsComplete())
                {
                    return true;
                }

                return false;
            }
        }

        System.IDisposable lookThru;
        public IAutomationBehavior Behavior
        {
            get { return this; }
        }

        /// <summary>
        /// Handles the automation step by simulating a click on the building icon, then reports
        /// success at once through a constant action.
        /// </summary>
        public IUnitAction Resolve(IAutomationActor actor)
        {
            BuildingIconManager.OnUIClick();
            return new UnitAction.Constant(UnitActionState.Success);
        }
    }

    /// <summary>
    /// Each shortcut subscribes a handler to one named property through WatchProperty and passes
    /// the every flag through unchanged.
    /// </summary>
    public static class PlacingBuildingExtensions
    {
        public static PropertyWatch Hidden(this IPlacingBuilding o, System.ComponentModel.PropertyChangedEventHandler e, bool every = false)
        {
            return o.WatchProperty(PlacingBuilding.HiddenProperty, e, every);
        }

        public static PropertyWatch PlacementPivotPoint(this IPlacingBuilding o, System.ComponentModel.PropertyChangedEventHandler e, bool every = false)
        {
            return o.WatchProperty(PlacingBuilding.PlacementPivotPointProperty, e, every);
        }

        public static PropertyWatch EulerRotation(this IPlacingBuilding o, System.ComponentModel.PropertyChangedEventHandler e, bool every = false)
        {
            return o.WatchProperty(PlacingBuilding.EulerRotationProperty, e, every);
        }

        public static PropertyWatch PlacableRotation(this IPlacingBuilding o, System.ComponentModel.PropertyChangedEventHandler e, bool every = false)
        {
            return o.WatchProperty(PlacingBuilding.PlacableRotationProperty, e, every);
        }

        public static PropertyWatch Editing(this IPlacingBuilding o, System.ComponentModel.PropertyChangedEventHandler e, bool every = false)
        {
            return o.WatchProperty(PlacingBuilding.EditingProperty, e, every);
        }

        public static PropertyWatch NearRoad(this IPlacingBuilding o, System.ComponentModel.PropertyChangedEventHandler e, bool every = false)
        {
            return o.WatchProperty(PlacingBuilding.NearRoadProperty, e, every);
        }

        public static PropertyWatch Persistent(this IPlacingBuilding o, System.ComponentModel.PropertyChangedEventHandler e, bool every = false)
        {
            return o.WatchProperty(PlacingBuilding.PersistentProperty, e, every);
        }

        public static PropertyWatch PlayerBuildingEntity(this IPlacingBuilding o, System.ComponentModel.PropertyChangedEventHandler e, bool every = false)
        {
            return o.WatchProperty(PlacingBuilding.PlayerBuildingEntityProperty, e, every);
        }

        /// <summary>
        /// Only the first required item is used. The method finds the first collection whose award
        /// item equals it and returns that award item's name. It returns null when the entity, the
        /// list, its first entry or a matching collection is missing.
        /// </summary>
        public static string GetProfessionalName(this IPlacingBuilding o)
        {
            if (o == null || o.BuildingEntity == null) return null;
            var list = o.BuildingEntity.RequireItems;
            if (list == null || list.Count == 0) return null;
            var reqProf = list[0];
            if (reqProf == null)
                return null;

            var collection = GameData.Collections.Find(x => x.Award.Item.AsItem() == reqProf.Item);
            return collection == null ? null : collection.Award.Item.AsItem().Name;
        }
    }


    /// <summary>
    /// Points around a building, taken from its view's root transform and measured with
    /// GridManager.CellSize.
    /// </summary>
    public static class PlacingBuildingExtensionMethods
    {

        /// <summary>
        /// Offsets in world units: sideOffset shifts points sideways, and forward in FrontRotation;
        /// frontOffset pushes points past the front edge.
        /// </summary>
        public const float sideOffset = 1f;
        public const float frontOffset = 0.5f;

        /// <summary>
        /// Returns a promise that is already resolved. PlacingWrapper and its root object must be
        /// present.
        /// </summary>
        public static Promises.IPromise<Waypoint> DefaultWorkerPosition(this IPlacingBuilding building)
        {
            Promises.Deferred<Waypoint> deferred = new Promises.Deferred<Waypoint>();
            Transform tBuilding = building.PlacingWrapper.RootGameObject.transform;
            int buildingWidth = building.BuildingEntity.SizeX * GridManager.CellSize;
            // Both halves use integer division. Example: SizeX 3 and CellSize 2 give a width of 6
            // and an offset of 6/2 + 2/2 - 1 = 3 units to the right of the root.
            float sideOffset2 = buildingWidth / 2 + GridManager.CellSize / 2 - sideOffset;

            // One building depth in front of the root, plus frontOffset.
            Vector3 pointAheadOfBuilding3 = tBuilding.position + tBuilding.forward * building.BuildingEntity.SizeY * GridManager.CellSize + tBuilding.forward * frontOffset;

            Vector3 rightPoint2 = pointAheadOfBuilding3 + tBuilding.right * sideOffset2;

            // Set when another building stands at the target point or the building faces a road.
            // In either case the point keeps its computed height instead of being dropped to
            // terrain height.
            var foundSomeOtherBuilding = false;

            var m = BRARIMEX.ServiceLocation.Services.Get<IBuildingManager>();
            if (m != null)
            {
                var p = m.GetByPosition(rightPoint2);
                if (p != null)
                {
                    foundSomeOtherBuilding = true;
                }
            }

            if (!foundSomeOtherBuilding && building.PlacingWrapper != null && building.PlacingWrapper.placingBuilding != null && building.PlacingWrapper.placingBuilding.BuildingMovementResult != null) { 
                // The road test uses the wrapper's own placing building, not the argument.
                foundSomeOtherBuilding = GridOperations.TestFacingRoad(building.PlacingWrapper.placingBuilding.BuildingMovementResult);
            }
            if(foundSomeOtherBuilding == false)
            {
                var upperHeight2 = TerrainManager.StaticHeight(rightPoint2);
                rightPoint2.y = upperHeight2;
            }

            // Turned to face back toward the building.
            Quaternion backwardsRotation2 = Quaternion.LookRotation(-tBuilding.forward);

            var manager = Services.Get<WaypointManager>();
            deferred.Resolve(new Waypoint(manager.GetBuildingWaypoints(building), rightPoint2, backwardsRotation2));


            return deferred;
        }

        public static Promises.IPromise<Waypoint> DefaultProfessionalPosition(this IPlacingBuilding building)
        {
            Promises.Deferred<Waypoint> deferred = new Promises.Deferred<Waypoint>();
            // A missing building, wrapper or root object rejects the promise with null instead of
            // throwing.
            if (building == null || building.PlacingWrapper == null || building.PlacingWrapper.RootGameObject == null)
            {
                deferred.Reject(null);
                return deferred;
            }
            Transform tBuilding = building.PlacingWrapper.RootGameObject.transform;
            int buildingWidth = building.BuildingEntity.SizeX * GridManager.CellSize;
            // Compared with the worker offset, the cell and side terms swap signs: SizeX 3 and
            // CellSize 2 give 3 - 1 + 1 = 3. No occupancy or terrain checks follow.
            float sideOffset2 = buildingWidth / 2 - GridManager.CellSize / 2 + sideOffset;
            Vector3 pointAheadOfBuilding3 = tBuilding.position + tBuilding.forward * building.BuildingEntity.SizeY * GridManager.CellSize + tBuilding.forward * frontOffset;
            Vector3 rightPoint2 = pointAheadOfBuilding3 + tBuilding.right * sideOffset2;
            Quaternion backwardsRotation2 = Quaternion.LookRotation(-tBuilding.forward);

            var manager = Services.Get<WaypointManager>();
            deferred.Resolve(new Waypoint(manager.GetBuildingWaypoints(building), rightPoint2, backwardsRotation2));
            return deferred;
        }

        /// <summary>
        /// The root position moved forward by the building's depth in world units.
        /// </summary>
        public static Vector3 FrontLeftPoint(this IPlacingBuilding building)
        {
            Transform tBuilding = building.PlacingWrapper.RootGameObject.transform;
            Vector3 pointAheadOfBuilding = tBuilding.position + tBuilding.forward * building.BuildingEntity.SizeY * GridManager.CellSize;
            return pointAheadOfBuilding;

        }

        /// <summary>
        /// The FrontLeftPoint position moved right by the building's width.
        /// </summary>
        public static Vector3 FrontRightPoint(this IPlacingBuilding building)
        {
            Transform tBuilding = building.PlacingWrapper.RootGameObject.transform;
            Vector3 pointAheadOfBuilding = tBuilding.position + tBuilding.right * (building.BuildingEntity.SizeX * GridManager.CellSize) + tBuilding.forward * building.BuildingEntity.SizeY * GridManager.CellSize;
            return pointAheadOfBuilding;

        }

        /// <summary>
        /// Returns the given point moved sideOffset, one unit, along the building's forward axis.
        /// </summary>
        public static Vector3 FrontRotation(this IPlacingBuilding building, Vector3 position)
        {
            Transform tBuilding = building.PlacingWrapper.RootGameObject.transform;
            return position + tBuilding.forward * sideOffset;
        }

        /// <summary>
        /// True only while a flow object exists that is neither Finished nor failed.
        /// </summary>
        public static bool HasRunningFlow(this IPlacingBuilding placingBuilding)
        {
            return placingBuilding.FlowFocusObject != null && placingBuilding.FlowFocusObject.FlowState != FlowState.Finished && !placingBuilding.FlowFocusObject.Failed;
        }

        public static UIConstructionFocus Focuser(this IPlacingBuilding placingBuilding)
        {
            return placingBuilding.BuildingIconManager != null ? placingBuilding.BuildingIconManager.Focuser : null;
        }


        /// <summary>
        /// Hands the building and fixed framing arguments to CameraService and returns its integer
        /// result.
        /// </summary>
        public static int FocusOnBuildingAfterConstructionPointView(this IPlacingBuilding placingBuilding, Brineria.CameraPointViewByLiveBounds byBounds)
        {
            return CameraService.FocusToConstructionByZonePointView(byBounds, placingBuilding, 15f, -25f, 0.5f, 1f);
        }
    }
}

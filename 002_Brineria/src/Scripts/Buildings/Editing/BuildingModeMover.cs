using Brineria;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.MVCS;
using Promises;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Reactive;
using BRARIMEX.ServiceLocation;
using CityBuilder;
using CityBuilder.Building.Editing;
using CityBuilder.Managers;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Buildings.Wrappers;

namespace Scripts.Buildings.Editing
{
    public class BuildingModeMover : ReactiveObject, IBuildingMover
    {
        public static bool GlobalIgnoreZoneChecks;

        private GridHighlightTicket fullzonehigHighlightTicket;

        private GridHighlightTicket zoneErrorHighlightTicket;

        private BorderHighlighter borderHighlighter;

        protected bool localNoBuildZoneCheck = false;

        protected MapBuildZone zone;

        private Routine _dragRoutine;

        public Vector3 touchToPivotOffset;

        private Plane _dragTouchPlane;

        private bool _dragging;

        private bool _moveButtonsDetached;

        private GridCell prevPos;

        protected Tickets.Ticket.Lazy notVisibleHUD;
        public GridHighlightTicket surroundingWarningCells;

        public HashSet<GridCell> AvailableCells;

        private GridHighlightTicket groundHighlightTicket;

        protected BuildingPositionSearchParameters DefaultDragSearchParameter;
        protected BuildingPositionSearchParameters DefaultClickSearchParameter;

        /// <summary>
        /// Convienience Method to get the GridRaycaster from the service locator
        /// </summary>
        public static GridRaycaster GridRaycaster
        {
            get
            {
                return Services.Get<GridRaycaster>();
            }
        }

        private bool AreDifferent(GridCell cell1, GridCell cell2)
        {
            var contains1 = AvailableCells.Contains(cell1);
            var contains2 = AvailableCells.Contains(cell2);

            return (contains1 != contains2);
        }

        public static BuildingModeMover Create(IPlacingBuilding placing)
        {
            if (placing == null)
            {
                return null;
            }

            INewSceneBuildingEditor builder = Services.Get<INewSceneBuildingEditor>();
            if (builder.EditMode == EditMode.Building)
            {
                UpdateGrass();
            }

            var entity = placing.BuildingEntity;
            if (entity == null) return null;

            bool canCreateMover = GlobalIgnoreZoneChecks || entity.CanMove;
            if(canCreateMover)
            {
                return new BuildingModeMover(placing);
            }
            return null;
        }

        private static bool _globalIgnoreZoneChecks;

        private GroupAndPredicate<IBuildingMovementResult> zoneCheckPredicate;
        private Predicate<GridCell> zoneCellCheck;

        public enum MovementMode
        {
            None = 0,
            Drag,
            Tap,
        }

        protected BuildingModeMover(IPlacingBuilding ticket)
        {
            var buildingDisplayer = Services.Get<BuildingDisplayer>();
            var runtimeZoneHighlighter = RuntimeZoneHighlighter.Instance;

            PlacingWrapper = buildingDisplayer.GetPlacingWrapper(ticket);
            if (PlacingWrapper == null)
            {
                PlacingWrapper = ticket.PlacingWrapper;
            }
            if (PlacingWrapper != null)
            {
                Building = PlacingWrapper.RootGameObject;
            }
            PlacingBuilding = ticket;
            PrepareBuildZoneChecks();
            if(runtimeZoneHighlighter != null)
            {
                runtimeZoneHighlighter.Highlight(PlacingBuilding.BuildingEntity);
            }

            notVisibleHUD = GameTickets.NotVisibleHUD.GetLazy();
            AvailableCells = PossibleCells();
            fullzonehigHighlightTicket = new GridHighlightTicket();
            borderHighlighter = new BorderHighlighter(AvailableCells, new System.Func<GridCell, GridCell, bool>(AreDifferent));
            zoneErrorHighlightTicket = new GridHighlightTicket();
            DefaultDragSearchParameter = GetDefaultDragSearchParameter();
            DefaultClickSearchParameter = GetDefaultClickSearchParameter();
            groundHighlightTicket = new GridHighlightTicket();
            ObtainedConcretePosition.Execute(PlacingBuilding);
            RecalculatePositionError(false);
            ObtainedConcretePosition += x => BuildingViewEvent.MOVE.Emit<IStore<PlayerBuilding>>(x.BuildingIconManager);
        }
        #region IBuildingMover implementation

        #region View fields
        [ViewField]
        public IPlacingBuilding PlacingBuilding { get; private set;}
        public PlacingWrapper PlacingWrapper { get; private set; }

        [ViewField]
        public GameObject Building {get; private set;}
        #endregion

        public bool HasPlacementConflicts { get; protected set; }

        public bool Dragging
        {
            get { return _dragging; }
            set { this.SetProperty(ref _dragging, value); }
        }
        public Vector2? DragDelta { get; set; }


        protected Camera Camera
        {
            get { return Camera.main; }
        }

        protected bool InputDown
        {
            get
            {
                // Use Mouse button in editor.

#if UNITY_EDITOR
                return Input.GetMouseButton(0);
#else
                if (Input.touchCount != 1 || Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    return Input.GetMouseButton(0);
                }
                else
                {
                    return true;
                }
#endif
            }
        }

        public ActionEventList<IPlacingBuilding> LostConcretePosition { get; set; }

        public ActionEventList<IPlacingBuilding> ObtainedConcretePosition { get; set; }

        protected Vector3 InputPositionOnScreen
        {
            get
            {
#if UNITY_EDITOR
                {
                    return Input.mousePosition;
                }
#endif

                if (Input.touchCount == 1)
                {
                    return Input.GetTouch(0).position;
                }

                return Input.mousePosition;
            }
        }

        protected Vector3 PointOnBuilding { get; set; }
        
        protected float PointOnBuildingHeight
        {
            get { return PointOnBuilding.y; }
        }
        
        protected HashSet<GridCell> PossibleCells()
        {
            var result = new HashSet<GridCell>();
            var buildingEntity = PlacingBuilding.BuildingEntity;
            if (buildingEntity == null) return result;

            var activePlayer = GameService.ActivePlayer;
            if (activePlayer == null) return result;

            var city = activePlayer.City;
            if (city == null) return result;

            if (GlobalIgnoreZoneChecks)
            {
                foreach (var territory in city.Map.Territories)
                {
                    result.UnionWith(territory.Value.Area);
                }

                return result;
            }

            foreach (var territory in city.Map.Territories)
            {
                var territoryIsUnlocked = city.IsTerritoryUnlocked(territory.Key);
                var entityIsUnlockedException = buildingEntity.HasTag(GameTags.NO_TERRITORY_CHECK);
                if (territoryIsUnlocked || entityIsUnlockedException)
                {
                    result.UnionWith(territory.Value.Area);
                }
            }
            if (zone == null)
            {
                return result;
            }
            if (buildingEntity.HasTag(GameTags.NO_TERRITORY_CHECK))
            {
                result = zone.Area;
            }
            else
            {
                result.IntersectWith(zone.Area);
            }


            return result;
        }

        #endregion

        #region Disposable implementation
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            ObtainedConcretePosition.TryClear();
            LostConcretePosition.TryClear();
            groundHighlightTicket.TryDispose();
            fullzonehigHighlightTicket.TryDispose();
            borderHighlighter.TryDispose();
            zoneErrorHighlightTicket.TryDispose();

            surroundingWarningCells.TryDispose();

            notVisibleHUD.IsActive = false;

            if(_dragRoutine != null)
            {
                if (Dragging)
                {
                    PlacingBuilding.BuildingIconManager.BlockHover = false;
                    ConstructionsWindowTools.Follow.Enabled = true;
                }
                if (_moveButtonsDetached)
                {
                    WindowService.MoveContextWindow.FocusObject.Attach(FocusService.ContextWindowKey);
                    _moveButtonsDetached = false;
                }
                if (PlacingWrapper.navMeshObstacleGameObject != null)
                {
                    PlacingWrapper.navMeshObstacleGameObject.SetActive(true);
                }
                Dragging = false;
                _dragRoutine.Stop();
                _dragRoutine = null;
            }

            if (!disposing)
                return;

            if(RuntimeZoneHighlighter.Instance != null)
            {
                RuntimeZoneHighlighter.Instance.StopHighlight(PlacingBuilding.BuildingEntity);
            }
            if (PlacingBuilding != null)
            {
                if (PlacingBuilding.BuildingIconManager != null)
                {
                    PlacingBuilding.BuildingIconManager.Focuser.BlurAll(true);
                }
            }
        }
        #endregion

        #region Action

        public void RememberTouchPosition()
        {
            var maybeHit = GetHitPointOnCurrentBuilding();
            var pivotPoint = maybeHit != null ? maybeHit.Value : PlacingBuilding.BuildingMovementResult.PivotPoint;

            PointOnBuilding = pivotPoint;
            touchToPivotOffset = PlacingBuilding.BuildingMovementResult.PivotPoint - PointOnBuilding;
            _dragTouchPlane = new Plane(Vector3.up, 0);
        }

        public void StartDragging(bool ignoreTouchPosition = false)
        {
            if (Dragging) return;
            notVisibleHUD.IsActive = true;

            if (_dragRoutine != null)
            {
                _dragRoutine.Stop();
            }
            if(ignoreTouchPosition)
            {
                RememberTouchPosition();
            }

            LostConcretePosition.Execute(PlacingBuilding);
            _dragRoutine = RoutineScheduler.Default.StartRoutine(Dragger());
        }

        public void HighlightBorder()
        {
            if (localNoBuildZoneCheck) return;
            borderHighlighter.DrawBorder(
                GridCell.FromPosition(PlacingBuilding.BuildingMovementResult.CenterPoint), 
                5
            );
        }

        private void ViewToConstructionSaveDistance()
        {
            var control = CameraControl.Mono;
            var buildingPrediction = PlacingBuilding.BuildingMovementResult;

            Bounds bounds;
            CameraControl.GetConstructionBounds(PlacingBuilding, out bounds);
            var center = buildingPrediction.CenterPoint;
            center.y += bounds.extents.y;

            bounds.center = center;

            if (Dragging || !Following(PlacingBuilding))
            {
                control.FocusToConstructionByZone(
                    bounds,
                    control.GetDirection(),
                    0.1f,
                    1f
                );
            }

            if (!Dragging)
            {
                UpdateGrass();
            }
        }

        public static bool Following(IPlacingBuilding building)
        {
            var focuser = building.Focuser();
            if (focuser != null && focuser.FollowConstruction != null && focuser.FollowConstruction.Enabled)
            {
                return true;
            }
            var editMode = Services.Get<ISceneBuildingEditor>();
            if (editMode != null && editMode.EditMode == EditMode.Building && ConstructionsWindowTools.IsFollowConstruction(building))
            {
                return true;
            }

            return false;
        }

        protected Vector3? GetHitPointOnCurrentBuilding()
        {
            var ray = Camera.main.ScreenPointToRay(InputPositionOnScreen);
            var data = PlacingWrapper.buildingColliders;
            foreach (var refData in data)
            {
                if (refData == null) continue;
                if (refData.Raycast(ray, out var rayCastHit, 9000f))
                {
                    return rayCastHit.point;
                }
            }
            return null;
        }

        protected System.Collections.IEnumerator Dragger()
        {
            if (PlacingWrapper.navMeshObstacleGameObject != null)
            {
                PlacingWrapper.navMeshObstacleGameObject.SetActive(false);
            }
            Dragging = true;
            ConstructionsWindowTools.Follow.Enabled = false;
            PlacingBuilding.BuildingIconManager.BlockHover = true;
            var moved = false;

            var moveButtonsVisible = WindowService.MoveContextWindow.Visible;
            if (moveButtonsVisible)
            {
                WindowService.MoveContextWindow.FocusObject.Detach();
                _moveButtonsDetached = true;
            }

            var yOffset = Vector3.up * 5f;

            var rootGameObject = PlacingWrapper.BuildingModelGameObject;
            var startPos = rootGameObject.transform.position;
            var endPos = rootGameObject.transform.position + yOffset;
            rootGameObject.transform.TweenHeight(endPos.y).AsPromise();

            while (InputDown)
            {
                notVisibleHUD.IsActive = true;
                var scrollZone = UIScrollZone.GetZoneOrDefault("move");
                scrollZone.AutoScroll(true);
                var planeHit = GetMouseOnPlane(_dragTouchPlane);
                if (planeHit != null)
                {
                    var hit = planeHit.Value;
                    var newPos = hit + touchToPivotOffset;
                    PlacingWrapper.SetMovementMode(MovementMode.Drag);

                    MoveTo(newPos);
                    rootGameObject.transform.position = PlacingWrapper.RootGameObject.transform.position + yOffset;
                }
                yield return null;
            }

            PlacingWrapper.movementTicket.TryCancel();
            PlacingBuilding.BuildingIconManager.BlockHover = false;
            ConstructionsWindowTools.Follow.Enabled = true;
            Dragging = false;

            if (moveButtonsVisible)
            {
                WindowService.MoveContextWindow.FocusObject.Attach(FocusService.ContextWindowKey);
                _moveButtonsDetached = false;
            }

            var savedPosition = rootGameObject.transform.position;

            PlacingWrapper.blockMovementTween = true;
            var adjustedPosition = GridCell.FromPosition(PlacingBuilding.PlacementStaticPoint).Pivot;
            PlacingBuilding.ChangePosition(adjustedPosition);
            rootGameObject.transform.position = savedPosition;
            yield return rootGameObject.transform.LinearSmoothMove(savedPosition, PlacingWrapper.RootGameObject.transform.position, 0.2f, null).AsPromise();
            PlacingWrapper.blockMovementTween = false;

            groundHighlightTicket.Clear();
            ObtainedConcretePosition.Execute(PlacingBuilding);
            if (moved)
            {
                UpdateGrass();
            }


            ViewToConstructionSaveDistance();
            notVisibleHUD.IsActive = false;

            if (PlacingWrapper.navMeshObstacleGameObject != null)
            {
                PlacingWrapper.navMeshObstacleGameObject.SetActive(true);
            }
        }

        private void HighlightOccupiedCells()
        {
            Color someColor = new UnityEngine.Color(0f, 1f, 0f, 0.2f);

            groundHighlightTicket.Clear();
            var occupied = PlacingBuilding.BuildingMovementResult.OccupiedCells;
            for (int i = 0; i < occupied.Count; i++)
            {
                if (!GridCellManager.Mono.ConflictingCells.Contains(occupied[i]))
                {
                    groundHighlightTicket.AddCell(occupied[i], someColor, cell => Building.transform.position.y);
                }
            }
        }

        protected static void UpdateGrass()
        {

            var grassSystemTracker = Services.Get<BuildingGrassTracker>();
            if (grassSystemTracker == null)
            {
                return;
            }

            grassSystemTracker.FullGrassRecalculation();
        }

        static Vector3? GetMouseOnPlane(Plane plane)
        {
            var screenPoint = GridRaycaster.InputPositionOnScreen;
            var ray = Camera.main.ScreenPointToRay(screenPoint);
            if (plane.Raycast(ray, out var distance))
            {
                return ray.GetPoint(distance);
            }
            return null;
        }

        #endregion

        #region Point placement
        public void SetPointOnGrid(Vector3 gridPoint)
        {
            if (IsDisposed)
            {
                // This shouldn't be happening normaly
                return;
            }
            
            if (PlacingWrapper.rotationTicket != null && PlacingWrapper.rotationTicket.IsPending())
            {
                // Buildings rotating and will overwrite position change (Example: DomeBuildings)
                return;
            }

            PlacingWrapper.SetMovementMode(MovementMode.Tap);

            var cellPosition = GridCell.FromPosition(gridPoint);
            if (PlacingBuilding.BuildingMovementResult.CellsOnSides.Contains(cellPosition) ||
                PlacingBuilding.BuildingMovementResult.OccupiedCells.Contains(cellPosition))
            {
                var staticPoint = PlacingBuilding.BuildingMovementResult.StaticPoint;
                var centerPoint = PlacingBuilding.BuildingMovementResult.CenterPoint;

                // Offsetting one cell when user tapping on direction cell
                var displacement = (gridPoint - centerPoint);
                Vector3 newPoint;
                if (BRARIMEXMath.Abs(displacement.x) > BRARIMEXMath.Abs(displacement.z))
                {
                    var direction = BRARIMEXMath.Sign(displacement.x);
                    newPoint = staticPoint + direction * Vector3.right * GridManager.CellSize;
                }
                else
                {
                    var direction = BRARIMEXMath.Sign(displacement.z);
                    newPoint = staticPoint + direction * Vector3.forward * GridManager.CellSize;
                }
                
                using (var movementResult = EntityMovementResult.ObjectPool.GetEntry())
                {
                    var result = movementResult.Value;
                    result.SetBuilding(PlacingBuilding.BuildingEntity, PlacingBuilding.PlacableRotation, newPoint);
                    if (GridOperations.TestAgainstEditedExcept(result, PlacingBuilding) && ZoneCheck(result))
                    {
                        LostConcretePosition.Execute(PlacingBuilding);
                        PlacingBuilding.ChangeRotation(PlacingBuilding.PlacableRotation);
                        PlacingBuilding.ChangePosition(newPoint);

                        HighlightBorder();
                        ObtainedConcretePosition.Execute(PlacingBuilding);

                        RecalculatePositionError(false);
                        return;
                    }
                }
            }

            var searchParameters = DefaultClickSearchParameter;
            if (GameService.ActivePlayer.City.UnlockAllTerritories)
            {
                searchParameters.startPos = gridPoint;
            }
            else
            {
                searchParameters.startPos = GetAdjustedStartPosition(gridPoint);
            }

            searchParameters.preserveRoation = PlacingBuilding.BuildingMovementResult.PlacableRotation;

            LostConcretePosition.Execute(PlacingBuilding);
            SearchForSpotAndMove(searchParameters);
            ObtainedConcretePosition.Execute(PlacingBuilding);
            ViewToConstructionSaveDistance();
            RecalculatePositionError(false);
        }

        private void MoveTo(Vector3 pivotPosition)
        {
            var newPosition = PlacingBuilding.PivotToStaticPoint(
                pivotPosition,
                PlacingBuilding.PlacableRotation
            );
            PlacingBuilding.ChangePosition(newPosition);

            RecalculatePositionError(true);
            HighlightBorder();
        }

        private void RecalculatePositionError(bool highlighGround)
        {
            HasPlacementConflicts = false;
            zoneErrorHighlightTicket.Clear();
            groundHighlightTicket.Clear();
            var someNicerColor = new UnityEngine.Color(0f, 1f, 0f, 0.2f);

            for (int i = 0; i < PlacingBuilding.BuildingMovementResult.OccupiedCells.Count; i++)
            {
                var cell = PlacingBuilding.BuildingMovementResult.OccupiedCells[i];

                if (GridCellManager.Mono.ConflictingCells.Contains(cell))
                {
                    HasPlacementConflicts = true;
                }

                else if (!zoneCellCheck.Invoke(cell))
                {
                    zoneErrorHighlightTicket.AddCell(cell, GridHighlightType.Error, x => Building.transform.position.y);
                    HasPlacementConflicts = true;
                }
                else if (highlighGround)
                {
                    groundHighlightTicket.AddCell(cell, someNicerColor, cell2 => Building.transform.position.y);
                }
            }
        }
        #endregion

        #region Search Parameters

        protected BuildingPositionSearchParameters GetDefaultDragSearchParameter()
        {
            var dragSearchParameters = new BuildingPositionSearchParameters();
            dragSearchParameters.buildingEntity = PlacingBuilding.BuildingEntity;

            zoneCheckPredicate = new GroupAndPredicate<IBuildingMovementResult>();

            if (!GameService.ActivePlayer.City.UnlockAllTerritories)
            {
                zoneCheckPredicate.Add(x => x.OccupiedCells.TrueForAll(c => AvailableCells.Contains(c)));
            }

            dragSearchParameters.test = zoneCheckPredicate;
            zoneCellCheck = x => AvailableCells.Contains(x) || GameService.ActivePlayer.City.UnlockAllTerritories;
            dragSearchParameters.preserveRoation = PlacingBuilding.BuildingMovementResult.PlacableRotation;

            return dragSearchParameters;
        }

        protected BuildingPositionSearchParameters GetDefaultClickSearchParameter()
        {
            var tapSearchParameters = new BuildingPositionSearchParameters();
            tapSearchParameters.buildingEntity = PlacingBuilding.BuildingEntity;

            var predicate1 = new GroupAndPredicate<IBuildingMovementResult>();
            predicate1.Add(GridOperations.TestAgainstPlaced);
            predicate1.Add(result => GridOperations.TestAgainstEditedExcept(result, PlacingBuilding));

            if (!GameService.ActivePlayer.City.UnlockAllTerritories)
            {
                predicate1.Add(x => x.OccupiedCells.TrueForAll(c => AvailableCells.Contains(c)));
            }

            tapSearchParameters.test = predicate1; ;
            tapSearchParameters.preserveRoation = PlacingBuilding.BuildingMovementResult.PlacableRotation;

            return tapSearchParameters;
        }


        // If starting position is not in the possible tiles - change it to to the closest one
        protected Vector3 GetAdjustedStartPosition(Vector3 inputProjectedPosition)
        {
            if (!localNoBuildZoneCheck)
            {
                var mCellOnGrid = GridCell.FromPosition(inputProjectedPosition);
                if (!AvailableCells.Contains(mCellOnGrid))
                {
                    var returnGridCell = AvailableCells.SelectBest((cell1, cell2) =>
                    {
                        var one = Mathf.Abs(mCellOnGrid.X - cell1.X) + Mathf.Abs(mCellOnGrid.Y - cell1.Y);
                        var two = Mathf.Abs(mCellOnGrid.X - cell2.X) + Mathf.Abs(mCellOnGrid.Y - cell2.Y);

                        return one > two ? 1 : -1;
                    }, true);
                    return returnGridCell.Pivot;
                }
                return inputProjectedPosition;
            }
            return inputProjectedPosition;
        }

        protected void SearchForSpotAndMove(BuildingPositionSearchParameters searchParameters)
        {
            if (PlacingWrapper.movementTicket != null)
            {
                if (!PlacingWrapper.movementTicket.IsCanceled)
                {
                    var result = PlacingWrapper.movementTicket.IsPending();
                    if (result == true)
                    {
                        return;
                    }
                }
            }
            var positionFinder = Services.Get<GridOperations>();
            var spot = positionFinder.RadialSpotFinder(searchParameters);
            if (spot != null)
            {
                var lastPosition = PlacingBuilding.BuildingMovementResult.CenterPoint;
                PlacingBuilding.ChangeRotation(spot.rotation);
                PlacingBuilding.ChangePosition(spot.position);

                PlacingBuilding.PlacingWrapper.BuildingModelGameObject.transform.localPosition = Vector3.zero;

                HighlightBorder();
            }
        }

        #endregion

        #region Zone checks

        protected void PrepareBuildZoneChecks()
        {
            var entity = PlacingBuilding.BuildingEntity;
            var map = GameService.Active.Player.City.Map;
            zone = map.GetBuildingZone(entity);
            if (zone == null)
            {
                Debug.Log("Unable to find zone for given building " + entity.Name + ". Allowing to build anywhere");
                localNoBuildZoneCheck = true;
            }
        }


        protected bool ZoneCheck(IBuildingMovementResult result)
        {
            if (GlobalIgnoreZoneChecks) return true;

            if (result.OccupiedCells == null)
            {
                return true;
            }

            var isInZone = localNoBuildZoneCheck || this.zone == null
                || result.OccupiedCells.All(item => this.zone.Area.Contains(item));

            var city = GameService.ActivePlayer.City;
            isInZone &= city.Map.IsTerritoryUnlocked(result);

            return isInZone;
        }

        #endregion
    }
}

using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Managers;
using Brineria;
using Brineria.Game;
using System;
using System.ComponentModel;
using System.Reactive.Disposables;
using BRARIMEX;
using UnityEngine;

namespace CityBuilder.Building.Editing
{
    /// <summary>
    /// The delegate called before building add starting.
    /// </summary>
    public delegate IBuildingEditTicket BuildingAddingStart(IRuntimeBuilding runtimeBuilding);

    /// <summary>
    /// None is the first member and so 0, the value of a default BuildingEditingOperation: no edit
    /// operation is set.
    /// </summary>
    public enum BuildingEditingOperation
    {
        /// <summary>
        /// The none
        /// </summary>
        None,
        /// <summary>
        /// The move
        /// </summary>
        Move,
        /// <summary>
        /// The rotate
        /// </summary>
        Rotate,
        /// <summary>
        /// The remove
        /// </summary>
        Remove
    }

    /// <summary>
    /// The delegate called before building editing starting.
    /// </summary>
    public delegate IBuildingEditTicket BuildingEditingStart(GameObject gameObject);

    /// <summary>
    /// The handler returns a bool, so with several subscribers a direct invoke yields only the last
    /// handler's result.
    /// </summary>
    public delegate bool CommitmentEventHandler();

    /// <summary>
    /// A ticket exposes move, rotate and remove for one building. GetUnitOfWork hands out an
    /// IUnitOfWork whose Revert undoes changes made while the ticket is open.
    /// INotifyPropertyChanged lets bound views follow Editing.
    /// </summary>
    public interface IBuildingEditTicket : INotifyPropertyChanged
    {

        /// <summary>
        /// Changes the rotation.
        /// </summary>
        /// <param name="placableRotation">The placable rotation.</param>
        void ChangeRotation(PlacableRotation placableRotation);

        /// <summary>
        /// Changes the rotation.
        /// </summary>
        void ChangeRotation();

        /// <summary>
        /// Changes the position.
        /// </summary>
        /// <param name="staticPoint">The static point.</param>
        void ChangePosition(Vector3 staticPoint);

        /// <summary>
        /// Removes this instance.
        /// </summary>
        void Remove();

        /// <summary>
        /// Gets the unit of work.
        /// </summary>
        /// <returns></returns>
        IUnitOfWork GetUnitOfWork();

        /// <summary>
        /// Gets a value indicating whether this <see cref="IBuildingEditTicket"/> is editing.
        /// </summary>
        /// <value>
        ///   <c>true</c> if editing; otherwise, <c>false</c>.
        /// </value>
        bool Editing { get; }
    }

    /// <summary>
    /// ICancelable adds IsDisposed, so a holder can check whether the mover was already disposed
    /// before it calls StartDragging or SetPointOnGrid. INotifyDispose lets others learn when it
    /// goes away.
    /// </summary>
    public interface IBuildingMover : IDisposable, ICancelable, INotifyDispose
    {
        /// <summary>
        /// Gets the building.
        /// </summary>
        /// <value>
        /// The building.
        /// </value>
        [ViewField]
        GameObject Building
        {
            get;
        }

        /// <summary>
        /// Gets the placing building.
        /// It's should be for compatibility with old code.
        /// </summary>
        /// <value>
        /// The building component.
        /// </value>
        [ViewField]
        CityBuilder.Buildings.Data.IPlacingBuilding PlacingBuilding
        {
            get;
        }

        /// <summary>
        /// Read-only here, while IPlacingBuilding gives its own PlacingWrapper a setter, so the
        /// wrapper cannot be replaced through the mover.
        /// </summary>
        PlacingWrapper PlacingWrapper { get; }
        /// <summary>
        /// Gets a value indicating whether this instance is dragging.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is dragging; otherwise, <c>false</c>.
        /// </value>
        bool Dragging { get; }

        /// <summary>
        /// Gets the drag delta.
        /// </summary>
        /// <value>
        /// The drag delta.
        /// </value>
        Vector2? DragDelta { get; set; }

        /// <summary>
        /// Whether it has the placement conflict.
        /// </summary>
        bool HasPlacementConflicts { get; }

        /// <summary>
        /// Starts the dragging.
        /// </summary>
        /// <param name="ignoreTouchPosition">true to ignore touch position</param>
        void StartDragging(bool ignoreTouchPosition = false);

        /// <summary>
        /// Sets the point on grid.
        /// </summary>
        /// <param name="pPointOnGrid">The p point on grid.</param>
        void SetPointOnGrid(Vector3 pPointOnGrid);

        /// <summary>
        /// Remembers the touch position.
        /// </summary>
        void RememberTouchPosition();

        /// <summary>
        /// Occurs when [lost grid].
        /// </summary>
        ActionEventList<IPlacingBuilding> LostConcretePosition { get; set; }

        /// <summary>
        /// Occurs when [gain grid].
        /// </summary>
        ActionEventList<IPlacingBuilding> ObtainedConcretePosition { get; set; }
    }

    /// <summary>
    /// World building edit manager
    /// </summary>
    public interface ISceneBuildingEditor : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a value indicating whether this instance is editing that was started by editor.
        /// The editor can modify this flag.
        /// </summary>
        /// <value>
        /// <c>true</c> if in edit mode; otherwise, <c>false</c>.
        /// </value>
        bool InEditMode { get; }

        /// <summary>
        /// Starts the editing.
        /// </summary>
        /// <param name="placingBuilding">The building.</param>
        /// <param name="force">if set to <c>true</c> [force].</param>
        /// <param name="noMover">if set to <c>true</c> [no mover].</param>
        void StartEditing(CityBuilder.Buildings.Data.IPlacingBuilding placingBuilding, bool force = false, bool noMover = false);

        /// <summary>
        /// Gets the building mover.
        /// </summary>
        /// <value>
        /// The building mover.
        /// </value>
        IBuildingMover BuildingMover {get;set;}

        /// <summary>
        /// Gets the edit mode.
        /// </summary>
        /// <value>
        /// The edit mode.
        /// </value>
        EditMode EditMode { get; set; }

        /// <summary>
        /// Accepts the building.
        /// </summary>
        /// <param name="placingBuilding">The building.</param>
        void AcceptBuilding(IPlacingBuilding placingBuilding);
    }

    /// <summary>
    /// Command methods and events pair by name: StartEditing with EditingStarting, CancelEditing
    /// with EditingCanceling, AcceptChanges with AcceptingChanges, Undo with Undoing, BatchBuild
    /// with BatchBuilding, BuildRoad with RoadEditingStarting and RemoveCurrent with
    /// RemovingCurrent. INotifyPropertyChanged lets bound UI refresh CanCommit and CanUndo.
    /// </summary>
    public interface ISceneEditorSfAdaptor : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when [editing starting].
        /// </summary>
        event System.Action EditingStarting;

        /// <summary>
        /// Occurs when [editing canceling].
        /// </summary>
        event Action EditingCanceling;

        /// <summary>
        /// Occurs when [accepting changes].
        /// </summary>
        event Action AcceptingChanges;

        /// <summary>
        /// Occurs when [undoing].
        /// </summary>
        event Action Undoing;

        /// <summary>
        /// Occurs when [batch building].
        /// </summary>
        event Action BatchBuilding;

        /// <summary>
        /// Occurs when [moving].
        /// </summary>
        event Action Moving;

        /// <summary>
        /// Occurs when [rotating].
        /// </summary>
        event Action Rotating;

        /// <summary>
        /// Occurs when [removing].
        /// </summary>
        event Action Removing;

        /// <summary>
        /// Occurs when [road editing starting].
        /// </summary>
        event Action RoadEditingStarting;

        /// <summary>
        /// Occurs when [removing current].
        /// </summary>
        event Action RemovingCurrent;

        /// <summary>
        /// Starts the editing.
        /// </summary>
        void StartEditing();

        /// <summary>
        /// Cancels the editing.
        /// </summary>
        void CancelEditing();

        /// <summary>
        /// Accepts the changes.
        /// </summary>
        void AcceptChanges();

        /// <summary>
        /// Undoes this instance.
        /// </summary>
        void Undo();

        /// <summary>
        /// Batches the build.
        /// </summary>
        void BatchBuild();

        /// <summary>
        /// Moves building
        /// </summary>
        void Move();

        /// <summary>
        /// Rotates building
        /// </summary>
        void Rotate();

        /// <summary>
        /// Removes this instance.
        /// </summary>
        void Remove();

        /// <summary>
        /// Builds the road.
        /// </summary>
        void BuildRoad();

        /// <summary>
        /// Removes the current building.
        /// </summary>
        void RemoveCurrent();


        /// <summary>
        /// Gets a value indicating whether this instance can save.
        /// </summary>
        /// <value><c>true</c> if this instance can save; otherwise, <c>false</c>.</value>
        bool CanCommit { get; }

        /// <summary>
        /// Gets a value indicating whether this instance can undo.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can undo; otherwise, <c>false</c>.
        /// </value>
        bool CanUndo { get; }
    }
}

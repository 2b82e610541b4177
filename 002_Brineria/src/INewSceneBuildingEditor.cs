/*
 * Scene building editor contract that reports property changes. It exposes the buildings being
 * edited as a read-only observable collection, along with the current editing operation. It also
 * reports whether there are changes, whether they can be accepted or undone, and why editing was
 * canceled. Editing can be canceled for one placing building or for a list of them. Callers can
 * ask whether a building can be rotated or edited.
 */
using System.Collections.Generic;
using System.ComponentModel;

using CityBuilder.Building.Editing;
using CityBuilder.Buildings.Data;

public interface INewSceneBuildingEditor : INotifyPropertyChanged, ISceneBuildingEditor 
{
    [ViewField]
    PublicReadonlyObservableCollection<IPlacingBuilding> ObservableEditedBuildings { get; }

    [ViewField]
    BuildingEditingOperation BuildingEditingOperation { get; }

    bool HasChanges { get; }
    bool CanAccept { get; }
    bool CanUndo { get; }
    
    void CancelEditing(IPlacingBuilding placingBuilding);
    void CancelEditing(List<IPlacingBuilding> placingBuildings);
    EditCancelingReason EditCancelingReason { get; }
    bool CanRotate(IPlacingBuilding placingBuilding);
    bool CanRotateCurrent();
    bool CanEditCurrent(IPlacingBuilding placingBuilding, Brineria.Game.PlayerBuilding playerConstruction);
}

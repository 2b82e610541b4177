/*
 * Extension methods that watch one property of a scene building editor: edit mode, building mover
 * or editing operation. Each forwards the handler and invokeImmediately unchanged to WatchProperty
 * with the matching property key and returns the PropertyWatch it gives back.
 */
using CityBuilder.Building.Editing;
using BRARIMEX.Reactive;
using UnityEngine;

public static class SceneBuildingEditorWatch
{
    public static PropertyWatch InEditMode(this ISceneBuildingEditor o,
                                           System.ComponentModel.PropertyChangedEventHandler e, bool invokeImmediately = false )
    {
        return o.WatchProperty( SceneBuildingEditor.InEditModeProperty, e, invokeImmediately );
    }

    public static PropertyWatch BuildingMover(this ISceneBuildingEditor o,
                                              System.ComponentModel.PropertyChangedEventHandler e, bool invokeImmediately = false )
    {
        return o.WatchProperty( SceneBuildingEditor.BuildingMoverProperty, e, invokeImmediately );
    }

    public static PropertyWatch BuildingEditingOperation(this ISceneBuildingEditor o,
        System.ComponentModel.PropertyChangedEventHandler e, bool invokeImmediately = false)
    {
        return o.WatchProperty(SceneBuildingEditor.BuildingEditingOperationProperty, e, invokeImmediately);
    }
}

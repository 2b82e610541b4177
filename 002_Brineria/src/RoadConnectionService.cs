/*
 * Keeps each building's road-connection status current. Start polls the service locator once per
 * frame until both the building manager and the road builder exist, then subscribes to the road
 * collection and the placed-building collection. Each newly placed building gets two watches that
 * refresh its own status when its placement pivot or editing state changes, and both watches are
 * dropped when it is disposed. When roads are added or removed, the buildings on the cells beside
 * those roads are refreshed instead.
 */
using System.Collections;
using System.Collections.Specialized;
using CityBuilder.Buildings.Data;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class RoadConnectionService : MonoBehaviour
{
    private CityBuilder.Managers.IBuildingManager buildman;
    private CityBuilder.Managers.BuildingDisplayer displayer;
    private SceneRoadBuilder roadman;
    private CityBuilder.Managers.GridManager gridman;
    public RoadConnectionService()
    {
    }
    /// <summary>
    /// Runs as a coroutine so each lookup can be retried every frame; subscriptions happen only
    /// after both services are found, so no change raised before then is seen here.
    /// </summary>
    private IEnumerator Start()
    {
        while ((buildman = BRARIMEX.ServiceLocation.Services.Get<CityBuilder.Managers.IBuildingManager>()) == null)
            yield return null;

        while ((roadman = BRARIMEX.ServiceLocation.Services.Get<SceneRoadBuilder>()) == null)
            yield return null;

        roadman.RoadNotifyCollection.OnCollectionChanged += OnRoadCollectionChanged;

        buildman.PlacedBuildings.OnCollectionChanged += PlacedBuildingsOnCollectionChanged;
        yield return null;
    }
    private void PlacedBuildingsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
            foreach (IPlacingBuilding building in e.NewItems)
            {
                // The returned handles are kept so the Disposing handler below can release both
                // subscriptions; that handler acts only when disposing is true.
                var mPivotPointWatch = building.PlacementPivotPoint((source, args) => (source as IPlacingBuilding).UpdateRoadConnectionStatus(), true);
                var editWatch = building.Editing((source, args) => (source as IPlacingBuilding).UpdateRoadConnectionStatus(), false);

                building.Disposing += (source, disposing) =>
                {
                    if (!disposing)
                        return;

                    editWatch?.Dispose();
                    mPivotPointWatch?.Dispose();
                };
            }
    }
    /// <summary>
    /// Only Add and Remove are handled; Replace, Move and Reset events change nothing. Cells listed
    /// in placingRoads are skipped, so only buildings that are not in placingRoads get refreshed.
    /// </summary>
    private void OnRoadCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Remove)
        { 
            foreach (IPlacingBuilding building in e.OldItems){
                foreach (var cell in building.BuildingMovementResult.CellsOnSides)
                {
                    var possibleBuilding = buildman.GetByCell(cell);
                    if (possibleBuilding == null)
                        continue;
                    if (roadman.placingRoads.ContainsKey(cell))
                        continue;
                    possibleBuilding.UpdateRoadConnectionStatus();
                }
            }
        }
        else if (e.Action == NotifyCollectionChangedAction.Add)
        {
            foreach (IPlacingBuilding building in e.NewItems)
            {
                foreach (var cell in building.BuildingMovementResult.CellsOnSides)
                {
                    var possibleBuilding = buildman.GetByCell(cell);
                    if (possibleBuilding == null)
                        continue;
                    if (roadman.placingRoads.ContainsKey(cell))
                        continue;
                    possibleBuilding.UpdateRoadConnectionStatus();
                }
            }
        }
    }
}

/*
 * Shows or hides a road-connection icon for the building that owns this game object. Start waits
 * frame by frame until four services are registered. It then picks the icon anchor, finds the
 * owning building and subscribes to its pivot and hidden changes. On a pivot change, Check waits
 * until the end of the frame and tests whether any cell beside the building holds a road. When the
 * building is disposed, the icon is destroyed and both subscriptions are released.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using Brineria;
using Brineria.Assertions;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using UnityEngine;

public class RoadConnection : MonoBehaviour
{
    private Transform iconPos;
    private GameObject icon;

    private SceneRoadBuilder roadBuilder;
    private GridManager gridManager;
    private IBuildingManager buildings;
    private BuildingDisplayer displayer;

    private IDisposable _disposable;
    private IDisposable _hideWatch;

    private void Awake()
    {
    }

    /// <summary>
    /// Start runs as a coroutine. Each loop yields one frame until its service is available, so the
    /// component tolerates being started before the services are bound.
    /// </summary>
    public IEnumerator Start()
    {
        icon.transform.localScale = new Vector3(2f, 2f, 2f);
        icon.SetActive(false);

        while ((this.buildings = Services.Get<IBuildingManager>()) == null)
            yield return null;

        while ((this.displayer = Services.Get<BuildingDisplayer>()) == null)
            yield return null;

        while ((this.gridManager = Services.Get<GridManager>()) == null)
            yield return null;

        while ((this.roadBuilder = Services.Get<SceneRoadBuilder>()) == null)
            yield return null;

        this.iconPos = this.transform;
        // Looks on this object first, then in its children, for a property named "icon". If it is
        // found, the icon is placed there instead of at this object's own transform.
        GameObjectProperties props = gameObject.GetComponent<GameObjectProperties>() ?? gameObject.GetComponentInChildren<GameObjectProperties>();

        if (props != null && props.TryGetByName("icon", out var property))
        {
            this.iconPos = property.GameObject.transform;
        }

        // The building must already be registered with the manager and own one of this object's
        // colliders; otherwise building is null here.
        IPlacingBuilding building = buildings.GetByGameObject(gameObject);
        this._disposable = building.PlacementPivotPoint(
            (source, args) => { this.Check(); }, 
           true);
        // When the building becomes hidden the icon is hidden. When it is shown again, the icon is
        // shown without rechecking the road connection.
        this._hideWatch = PlacingBuildingExtensions.Hidden(building, (source, args) =>
        {
            if ((source as IPlacingBuilding).Hidden)
                HideIcon();
            else
                ShowIcon();
        }, false);
        
        building.Disposing += (source, disposing) =>
        {
            // Only a disposing notification tears the icon down; other notifications are ignored.
            if (!disposing)
                return;

            Destroy(icon);
            _disposable.Dispose();
            _hideWatch.Dispose();
        };
    }

    void ShowIcon()
    {
        // The icon is moved to the anchor each time it is shown, so it follows the building after
        // a move.
        icon.transform.position = iconPos.position;
        icon.SetActive(true);
    }

    void HideIcon()
    {
        icon.SetActive(false);
    }

    public void Check()
    {
        StartCoroutine(CheckRoutine());
    }

    /// <summary>
    /// Waiting for the end of the frame lets road placement in the same frame land in placingRoads
    /// before the check reads it.
    /// </summary>
    public IEnumerator CheckRoutine()
    {
        yield return new WaitForEndOfFrame();

        if (CheckConnection())
        {
            HideIcon();
        }
        else
        {
            ShowIcon();
        }
    }

    /// <summary>
    /// Returns true as soon as any cell on the building's sides holds a placing road, and false
    /// when no side cell does.
    /// </summary>
    public bool CheckConnection()
    {
        IPlacingBuilding building = this.buildings.GetByGameObject(this.gameObject);
        var cells = building.BuildingMovementResult.CellsOnSides;

        foreach (GridCell cell in cells)
        {
            if (this.roadBuilder.placingRoads.ContainsKey(cell))
            {
                return true;
            }
        }

        return false;
    }
}

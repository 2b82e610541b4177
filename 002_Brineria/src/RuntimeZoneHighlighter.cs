/*
 * Shows build-zone highlights in play. On level load, Preparations builds one hidden ticket per
 * build zone of the active player's city map. Highlight and StopHighlight find the zone a building
 * belongs to, then show or hide that zone's ticket, creating a ticket on first use if needed. Each
 * ticket parents its grid highlighters under one root object and statically batches them.
 * OnLevelUnloading destroys those roots, releases the highlighters and empties the list. When the
 * map is missing, blockHighlighting makes both highlight calls return immediately.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brineria;
using Brineria.Game;
using UnityEngine;

[RequireEditor(typeof(RuntimeZoneHighlighter))]
public class RuntimeZoneHighlighter : MonoBehaviour
{
    public List<RuntimeZoneHighlighterTicket> zoneHighlighters = new List<RuntimeZoneHighlighterTicket>();
    protected bool blockHighlighting;
    public static RuntimeZoneHighlighter Instance { get; protected set; }
    void Awake()
    {
        // Registers this instance as a constant binding in the service locator, so it can be
        // resolved as a service.
        BRARIMEX.ServiceLocation.Services.Bind<RuntimeZoneHighlighter>().ToConstant(this);
    }

    public void Highlight(BuildingEntity buildingEntity)
    {
        if (blockHighlighting)
            return;

        var cityMap = GameService.ActivePlayer.City.Map;
        var mZone   = cityMap.GetBuildingZone(buildingEntity);

        if (mZone == null)
            return;

        // Tickets are matched to zones by reference equality.
        var highlighterTicket =
            zoneHighlighters.FirstOrDefault(item => item.zone == mZone);

        if (highlighterTicket == null)
        {
            highlighterTicket = new RuntimeZoneHighlighterTicket(mZone);
            zoneHighlighters.Add(highlighterTicket);
        }

        highlighterTicket.SetVisible(true);
    }

    public void OnLevelUnloading()
    {
        zoneHighlighters.ForEach((item) =>
                                     {
                                         item.root.Destroy();
                                         item.Release ( );
                                     });
        zoneHighlighters.Clear();
    }

    void OnLevelWasLoaded(int levelName)
    {
        var name = Application.loadedLevelName;
        Debug.Log("Loaded level name " + name);
        // Instance is assigned only here, so it remains null until a level has loaded.
        Instance = this;
        Preparations(name);
    }

    protected void Preparations(string levelName)
    {
        var         cityMap = GameService.ActivePlayer.City.Map;
        if (cityMap == null)
        {
            Debug.Log("Unable to find map that would correspond to this player city entity map name. Configs probably crashed.");
            blockHighlighting = true;
            return;
        }

        blockHighlighting = false;
        // Tickets are created hidden, so all the geometry exists up front and Highlight only has
        // to switch objects on.
        cityMap.BuildZones.ForEach((item) =>
                                       {
                                           var ticket =
                                               new RuntimeZoneHighlighterTicket(item);
                                           ticket.SetVisible(false);
                                           zoneHighlighters.Add(ticket);
                                       });
    }

    public void StopHighlight(BuildingEntity buildingEntity)
    {
        if (blockHighlighting)
            return;

        var cityMap = GameService.ActivePlayer.City.Map;
        var mZone = cityMap.GetBuildingZone(buildingEntity);

        if (mZone == null)
            return;

        var highlighterTicket =
            zoneHighlighters.FirstOrDefault(item => item.zone == mZone);

        if (highlighterTicket != null)
        {
            highlighterTicket.SetVisible(false);
        }
    }
}

/// <summary>
/// Wraps one build zone's translucent green grid highlight under a single root object, so it can be
/// toggled and released as a group.
/// </summary>
[Serializable]
public class RuntimeZoneHighlighterTicket : AsyncTicket
{
    public List<GridHighlighter> highlightableObjects = new List<GridHighlighter>();
    public readonly         global::Brineria.Game.MapBuildZone zone;
    public                  GameObject              root;

    public RuntimeZoneHighlighterTicket(Brineria.Game.MapBuildZone zone)
    {
        this.zone = zone;
        var gridHighlighterTicket = new GridHighlightTicket();
        // The grid ticket is created hidden, and its highlighters are taken over by this object,
        // which controls their visibility from then on.
        gridHighlighterTicket.Hidden = true;
        gridHighlighterTicket.AddCells(zone.Area, new Color(0, 255, 0, 0.15f),
                                       (cell) => TerrainManager.StaticHeight(cell.Pivot));

        highlightableObjects = gridHighlighterTicket.highlighters.Values.ToList();

        root = new GameObject("Root of " + zone.AreaPurpose);
        highlightableObjects.ForEach((item) => item.GameObject.transform.parent = root.transform);

        // Static batching merges the highlighter renderers under root, so each zone draws as
        // combined geometry.
        StaticBatchingUtility.Combine(
            gridHighlighterTicket.highlighters.Values.Select(item => item.Renderer.gameObject).ToArray(), root);
    }

    public void SetVisible(bool state)
    {
        if (highlightableObjects == null)
        {
            Debug.Log("HIGHLIGHTABLE OBJECTS ARE SO NULL");
            return;
        }

        highlightableObjects.ForEach((item) =>
                                         {
                                             // Null entries are skipped, since destroyed
                                             // highlighters may remain in the list.
                                             if (item != null)
                                                item.GameObject.SetActive(state);
                                         });
    }

    public void Release()
    {
        highlightableObjects.ForEach(item => item.Release());
    }
}

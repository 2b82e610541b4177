/*
 * Shows territory borders for the active player's city. SpawnTerritoryDelimiter2 rebuilds a parent
 * object holding pole instances along each edge between different territories where a side is
 * locked. UpdateTerritoryDelimiterSmooth wraps that rebuild in a fade out and fade in. Other
 * static helpers highlight one territory's border and feed a camera view the raised centers of a
 * territory's cells, optionally only those in a build zone of a given purpose. They also display
 * locked-territory or locked-quest messages. Awake stores the instance in a static field, and the
 * static members that need it return early while it is null.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Managers;
using DG.Tweening;
using Brineria;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

public class TerritoryDelimiterManager : MonoBehaviour
{
    protected static TerritoryDelimiterManager mono;

    public static TerritoryDelimiterManager Mono => mono;

    [SerializeField]
    protected GameObject poll_1x_resource;
    public GameObject landPollBase;

    private void Awake()
    {
        mono = this;
    }

    public void SpawnTerritoryDelimiter2(Player player)
    {
        if (landPollBase != null)
        {
            // The previous poles are destroyed first, so repeated calls replace the set instead of
            // stacking duplicates.
            landPollBase.Destroy();
            landPollBase = null;
        }

        var city = player.City;
        // The bounds come from every territory cell and are widened by one on each side, so rim
        // cells get compared with their outside neighbours. For example, X from 3 to 10 gives a
        // loop over 2..10, and the loop compares up to x+1 = 11.
        var cellRange = city.Map.Territories
            .SelectMany(x => x.Value.Area)
            .ToList();
           
        var minX = cellRange.GetMin(x => x.X) - 1;
        var minY = cellRange.GetMin(x => x.Y) - 1;
        var maxX = cellRange.GetMax(x => x.X) + 1;
        var maxY = cellRange.GetMax(x => x.Y) + 1;
        var cellSize = GridManager.CellSize;

        var points = new List<Vector3>();

        for (var x = minX; x < maxX; ++x)
        for (var z = minY; z < maxY; ++z)
        {
            // Each cell is compared only with its +x and +z neighbours, so every shared edge is
            // visited once.
            var territory = city.Map.GetTerritory(x, z);
            var hasTerritoryLocker = city.IsTerritoryUnlocked(territory) == false;

            var otherX = city.Map.GetTerritory(x + 1, z);
            var otherZ = city.Map.GetTerritory(x, z + 1);

            bool IsOtherLocked(MapTerritory t)
            {
                return t != null && !city.IsTerritoryUnlocked(t);
            }

            // An edge gets a pole when this cell's territory exists and is locked, or when the
            // differing neighbour exists and is locked.
            var hasBorder = territory != null && hasTerritoryLocker;
            if (territory != otherX)
            {
                if (hasBorder || IsOtherLocked(otherX))
                {
                    // The pole sits at the middle of the shared edge. With a cellSize of 2, cell
                    // (3,4) puts the +x pole at (8, h, 9), where h is the StaticHeight without
                    // water.
                    var position = new Vector3((x + 1) * cellSize, 0, (z + .5f) * cellSize);
                    var height = TerrainManager.StaticHeight(position);
                    points.Add(new Vector3(position.x, height, position.z));
                }
            }

            if (territory != otherZ)
            {
                if (hasBorder || IsOtherLocked(otherZ))
                {
                    var position = new Vector3((x + .5f) * cellSize, 0, (z + 1f) * cellSize);
                    var height = TerrainManager.StaticHeight(position);
                    points.Add(new Vector3(position.x, height, position.z));
                }
            }
        }

        landPollBase = new GameObject("Landpolls");

        for (int i = 0; i < points.Count; i++)
        {
            var p = points[i];
            var item = Instantiate(poll_1x_resource);
            item.transform.position = p;
            item.transform.parent = landPollBase.transform;
        }

        // Runs after every pole is parented, so all of them are statically batched under
        // landPollBase.
        StaticBatchingUtility.Combine(landPollBase);
    }

    public static BorderHighlighter HighlightTerritory(TerritoryEntity mapTerritory)
    {
        var player = GameService.ActivePlayer;
        if (player == null)
            return null;

        // The entity is resolved in the active player's city map. A null player or an unmatched
        // territory returns null.
        var territory = player.City.Map.GetTerritory(mapTerritory);
        if (territory == null)
            return null;

        return HighlightTerritory(territory);
    }

    public static BorderHighlighter HighlightTerritory(MapTerritory mapTerritory)
    {
        var area = mapTerritory.Area;
        if (area == null)
            return null;

        // An edge is drawn where exactly one of its two cells belongs to the area. The bounds are
        // expanded by one cell so that cells just outside the area are included and the outer
        // edges can be tested.
        var border = new BorderHighlighter(area, (cell1, cell2) => area.Contains(cell1) != area.Contains(cell2));
        var bounds = new CellArea(area);
        bounds.Expand(1, 1);

        border.DrawBorder(bounds.GridCells);

        border.TweenShow();

        return border;
    }

    public static void OpenTerritoryEffect(TerritoryEntity territory)
    {
    }

    public static void UpdateTerritoryDelimiterSmooth()
    {
        var delimiterManager = Mono;
        if (delimiterManager == null) return;

        var pollBase = delimiterManager.landPollBase;

        if (pollBase != null)
        {
            var time = 0.3f;
            // Fades the old poles out, then rebuilds in the callback and fades the new object in.
            // pollBase is re-read because the rebuild replaces the object.
            AlphaComponent.Fade(pollBase, 1, 0, time, () =>
            {
                delimiterManager.SpawnTerritoryDelimiter2(GameService.ActivePlayer);

                pollBase = delimiterManager.landPollBase;

                if (pollBase != null)
                    AlphaComponent.Fade(pollBase, 0f, 1f, time, null, false);
            }, false);
        }
        else
        {
            // With no poles present, the set is built immediately and faded in from zero.
            delimiterManager.SpawnTerritoryDelimiter2(GameService.ActivePlayer);

            pollBase = delimiterManager.landPollBase;

            if (pollBase != null)
                AlphaComponent.Fade(pollBase, 0, 1, 0.30f);
        }
    }

    /// <summary>
    /// Returns -1 without a CameraControl, -2 without an area, and 0 on success. The view's
    /// direction is cleared and its size limits are set before new points are given.
    /// </summary>
    public static int FocusTerritory(CameraPointViewByLivePoints byBounds, MapTerritory mapTerritory, float min = 0.1f, float max = 1f)
    {
        var cm = CameraControl.Mono;
        if (cm == null)
            return -1;

        var area = mapTerritory.Area;
        if (area == null)
            return -2;

        byBounds.Direction = null;
        byBounds.SetMinMaxSize(min, max);

        var list = DynamicArray<Vector3>.Lazy.Get();
        foreach (var cell in area)
        {
            if(cell == null)
                continue;

            var center = cell.Center;
            center.y += 2;
            list.Add(center);
        }

        // The pooled list is copied to an array before it is returned to the pool, so the view
        // keeps its own points.
        byBounds.points.UseConstant(list.ToArray());
        DynamicArray<Vector3>.Lazy.Return(list);

        return 0;
    }

    public static int FocusTerritoryAndBuildZone(CameraPointViewByLivePoints byBounds, MapTerritory mapTerritory, AreaPurpose areaPurpose, float min = .1f, float max = 1)
    {
        var cm = CameraControl.Mono;
        if (cm == null)
            return -1;

        var area = mapTerritory.Area;
        if (area == null)
            return -2;

        byBounds.Direction = null;
        byBounds.SetMinMaxSize(min, max);

        var list = DynamicArray<Vector3>.Lazy.Get();
        foreach (var cell in area)
        {
            if (cell == null)
                continue;

            // Build zones are looked up in the active player's city map. Only cells whose zone
            // matches areaPurpose contribute, so if none match, the view receives an empty array.
            var buildZone = GameService.ActivePlayer.City.Map.GetBuildingZone(cell.X, cell.Y);
            if(buildZone == null || buildZone.AreaPurpose != areaPurpose)
                continue;

            var center = cell.Center;
            center.y += 2;
            list.Add(center);
        }

        byBounds.points.UseConstant(list.ToArray());
        DynamicArray<Vector3>.Lazy.Return(list);

        return 0;
    }

    public static void LockedTerritoryMessage(MapTerritory territory)
    {
        var mapTerritory = territory?.TerritoryEntity;
        // A positive quest id shows the quest message. A null territory makes this comparison
        // false and falls to the generic text, and a positive level replaces that text with the
        // localized level message.
        if (mapTerritory?.questID > 0)
        {
            var quest = GameData.Quests.GetByID(mapTerritory.questID);
            LockedQuestMessage(quest);
        }
        else
        {
            var message = "Territory is locked";
            if (mapTerritory != null && mapTerritory.level > 0)
                message = string.Format(Lang.GetText("LAND_AVAILABLE", "Land unlocks at level {0}"), mapTerritory.level);

            WindowService.FlyText.EmitByMouse(message);
            GameNotify.Display(message);
        }
    }

    public static void LockedQuestMessage(IQuestEntity quest)
    {
        // A null quest falls back to a fixed name inside the localized sentence.
        var questName = quest != null ? Lang.GetText(quest.Name) : "Moana challenge";
        var message = string.Format(Lang.GetText("BUILDING_AVAILABLE", "This will be available once you finish the {0}"), questName);

        WindowService.FlyText.EmitByMouse(message);
        GameNotify.Display(message);
    }
}

/*
 * Editor-mode tool for a city map: on enable it loads the default map config and picks the map
 * entry whose name matches the loaded scene. Gui then draws immediate-mode panels for it: a
 * build-zone column and a territory column, plus, while a ZoneEditor session is open, a left-hand
 * column of edit controls. Clicking a zone discards any open session and starts a new ZoneEditor
 * on that zone; Accept writes its cells back into the map entity and Discard drops them. Both
 * "show all" modes draw their overlays through the shared mTickets list, so switching either one
 * on disposes whatever overlay was shown before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Grid;
using Brineria.Game;
using BRARIMEX.Collections;
using UnityEngine;
using GridCell = CityBuilder.Grid.GridCell;

[RequireEditor(typeof(MapEditor))]
[ExecuteInEditMode]
public class MapEditor : MonoBehaviour
{
    /// <summary>
    /// Height in world units added to the terrain height under each cell, so highlight overlays sit
    /// above the ground instead of inside it.
    /// </summary>
    const int TERRAIN_OFFSET = 5;

    /// <summary>
    /// Set in OnEnable from MapConfigStorage.Default(); it supplies the maps list that is searched
    /// and reported on, and the per-purpose highlight colours.
    /// </summary>
    MapConfig config;
    [HideInInspector]
    public MapEntity currentMapEntity;
    /// <summary>
    /// Null whenever no zone is being edited; Gui, the show-all methods and OnDisable all close the
    /// session by setting it back to null.
    /// </summary>
    [HideInInspector]
    public ZoneEditor currentZoneEditor;
    public bool dragging;
    [HideInInspector]
    public Vector3? draggingStartPos;
    public ZoneEditor.Operation currentOperation;
    [HideInInspector]
    Vector3? mTerrainHit;
    /// <summary>
    /// One ticket per highlighted zone while a show-all overlay is on, and null when neither
    /// overlay is shown.
    /// </summary>
    public List<GridHighlightTicket> mTickets;

    public bool showAllBuildZones;
    public bool showAllTerritories;

    public enum EditMode
    {
        None = 0,
        Pencil = 1,
        Square = 2,
    }

    void OnEnable()
    {
        config = MapConfigStorage.Default();

        string mLevelName = Application.loadedLevelName;
        // Reduces a path to its bare file name, so "Scenes/City.unity" gives "City".
        mLevelName = mLevelName.Split('/').LastOrDefault().Split('.').FirstOrDefault();
        Debug.Log("Current level " + mLevelName);
        currentMapEntity = config.maps.FirstOrDefault(item => item.name == mLevelName);

        if (currentMapEntity == null)
        {
            Debug.Log("Unable to find map entity for the current scene. You should probably create one");
            return;
        }
    }

    /// <summary>
    /// Drops the edit session and map reference and clears the grid highlighter pool, if one
    /// exists, so no overlays stay on screen after the component is turned off.
    /// </summary>
    void OnDisable()
    {
        currentZoneEditor = null;
        currentMapEntity   = null;
        if (GridHighlighterPool.creator != null)
        {
            GridHighlighterPool.creator.Clear ( );
        }
    }

    /// <summary>
    /// Must run inside Unity's GUI pass, because it uses GUILayout. It returns true when this
    /// frame's input changed the edit state or started a new session.
    /// </summary>
    public bool Gui()
    {
        // Without a map entry for the scene, nothing is drawn.
        if (currentMapEntity == null)
        {
            return false;
        }

        // The left-hand panel of edit controls appears only while a zone is being edited.
        if (currentZoneEditor != null)
        {
            GUILayout.BeginArea(new Rect(0, 0, 150, 300));

            bool editChanged = false;
            if (GUILayout.Button("Add"))
            {
                currentOperation = ZoneEditor.Operation.Add;
                editChanged = true;
            }

            if (GUILayout.Button("Remove"))
            {
                currentOperation = ZoneEditor.Operation.Remove;
                editChanged = true;
            }

            if (GUILayout.Button("None"))
            {
                currentOperation = ZoneEditor.Operation.None;
                editChanged = true;
            }

            GUILayout.Label("\nBuilding zone editing");

            if (GUILayout.Button("Undo"))
            {
                currentZoneEditor.Undo();
                editChanged = true;
            }

            if (GUILayout.Button("Accept changes"))
            {
                currentZoneEditor.Accept();
                currentZoneEditor = null;
                editChanged       = true;
            }

            if (GUILayout.Button("Discard changes"))
            {
                currentZoneEditor.Discard();
                currentZoneEditor = null;
                editChanged       = true;
            }

            if (GUILayout.Button("Report"))
            {
                ReportAreas();
            }

            GUILayout.EndArea();

            // Returning here skips drawing the two zone columns for this frame, so the next frame
            // redraws them from the updated state.
            if (editChanged)
            {
                return true;
            }
        }

        // The two 150-wide columns sit against the right edge. With Screen.width 1024, the
        // build-zone column starts at 1024 - 300 - 5 = 719 and the territory column at 1024 - 150
        // = 874.
        int uiWidth              = 150;
        bool uiHighlightedChange = false;
        GUILayout.BeginArea(new Rect(Screen.width - uiWidth * 2 - 5, 0, uiWidth, Screen.height));
        // The label shows the value a click will switch to, e.g. "Show all True" while the overlay
        // is off.
        if (GUILayout.Button("Show all " + !showAllBuildZones))
        {
            ShowAllBuildZones(!showAllBuildZones);
        }

        GUILayout.Label(string.Empty);

        for (int i = 0; i < currentMapEntity.BuildZones.Count; i++)
        {
            BuildZoneEntity item     = currentMapEntity.BuildZones [ i ];
            // Every build-zone button gets the open session's highlight colour, or white when no
            // session is open.
            Color           useColor = currentZoneEditor != null ? currentZoneEditor.highlightColor : Color.white;
            if (GUILayout.Button(item.purpose.ToString ( ), new GUIStyle(GUI.skin.button)
            {
                onNormal = new GUIStyleState()
                {
                    textColor = useColor
                }
            }))
            {
                // Any open session is discarded without saving before switching, which also
                // removes its highlight.
                if (currentZoneEditor != null)
                {
                    currentZoneEditor.Discard();
                }

                StartEditing(item);
                uiHighlightedChange = true;
            }
        }

        GUILayout.EndArea();


        GUILayout.BeginArea(new Rect(Screen.width - uiWidth, 0, uiWidth, Screen.height));
        if (GUILayout.Button("Show all " + !showAllTerritories))
        {
            ShowAllTerritories(!showAllTerritories);
        }

        GUILayout.Label(string.Empty);

        for (int i = 0; i < currentMapEntity.Territories.Count; i++)
        {
            TerritoryZoneEntity item = currentMapEntity.Territories [ i ];

            var button = new GUIStyle(GUI.skin.button);
            // Each territory button is filled with its territory colour; a new 2x2 texture is made
            // for it on every Gui call.
            button.normal.background = MakeTex(2, 2, item.Color);

            if (GUILayout.Button(String.Format("{0} element:{1}", item.territoryId, i), button))
            {
                if (currentZoneEditor != null)
                {
                    currentZoneEditor.Discard();
                }

                StartEditing(item);
                uiHighlightedChange = true;
            }
        }

        GUILayout.EndArea();

        return uiHighlightedChange;
    }


    /// <summary>
    /// Logs, for every map in the config, each territory's count of cells per build-zone purpose.
    /// Cells are matched on territory id and on the purpose bit in their buildZones mask.
    /// </summary>
    void ReportAreas()
    {
        var builder = StringBuilderPool.Lazy.Get();
        foreach (var mapEntity in config.maps)
        {
            builder.AppendLine("City: " + mapEntity.name);
            foreach (var territory in mapEntity.Territories)
            {
                string indent          = "  ";
                int    territoryIdCache     = territory.territoryId;
                builder.AppendLine(indent + "Territory: " + territoryIdCache);
                indent = "    ";
                foreach (var buildZone in mapEntity.BuildZones)
                {
                    // Each purpose maps to one bit, e.g. purpose value 3 gives mask 1 << 3 = 8,
                    // and a cell counts only when that bit is set.
                    int purpose = 1 << (int) buildZone.purpose;
                    var cells =
                        mapEntity.Cells.Count(entity => entity.territoryId == territoryIdCache && (entity.buildZones & purpose) == purpose);
                    builder.AppendLine(indent + buildZone.purpose + ": " + cells);
                }

                builder.AppendLine();
            }

            builder.AppendLine("-----------------------------");
        }

        // The builder is taken from StringBuilderPool and its text is read back through the same
        // pool.
        Debug.Log(StringBuilderPool.Lazy.GetTextBeforeReturn(builder));
    }


    /// <summary>
    /// Makes a width x height texture filled with one colour; Apply pushes the filled pixels to the
    /// texture before it is used as a button background.
    /// </summary>
    Texture2D MakeTex(int width, int height, Color col)
    {
        Color [ ] pix = new Color [ width * height ];

        for (int i = 0; i < pix.Length; i++)
            pix [ i ] = col;

        Texture2D result = new Texture2D(width, height);
        result.SetPixels(pix);
        result.Apply();

        return result;
    }


    /// <summary>
    /// Closes any edit session, then either rebuilds one highlight ticket per build zone or
    /// disposes the current tickets, and finally records the new state.
    /// </summary>
    public void ShowAllBuildZones(bool state)
    {
        if (currentZoneEditor != null)
        {
            currentZoneEditor.Discard();
        }

        currentZoneEditor = null;
        if (state)
        {
            if (mTickets != null)
            {
                // Tickets left over from either show-all mode are disposed before being replaced,
                // so overlays do not pile up.
                mTickets.ForEach(item => item.Dispose());
            }
            mTickets = new List<GridHighlightTicket>();
            for (int i = 0; i < currentMapEntity.BuildZones.Count; i++)
            {
                var               mZone = currentMapEntity.BuildZones [ i ];
                GridHighlightTicket ticket = new GridHighlightTicket();

                Color buildColor = Color.white;

                // Retrieve the highlight color from the configs
                MapConfig.ZoneHighlight color = config.highlightColors.FirstOrDefault(item => item.purpose == mZone.purpose);
                if (color != null)
                {
                    buildColor = color.highlightColor;
                }

                // Cells come from the map entity's bitmask query and are drawn TERRAIN_OFFSET
                // above the terrain height at each cell's pivot.
                ticket.AddCells(currentMapEntity.GetBuildZoneCells(mZone.purpose).Select(item => GridCell.Get(item.x, item.y)), buildColor, 
                                (cell) => TerrainManager.StaticHeight(cell.Pivot) + TERRAIN_OFFSET);
                mTickets.Add(ticket);
            }
        }
        else if (mTickets != null)
        {
            mTickets.ForEach(item => item.Dispose());
            mTickets = null;
        }

        showAllBuildZones = state;
    }

    /// <summary>
    /// Same flow as ShowAllBuildZones, but with one ticket per territory, coloured with that
    /// territory's own Color.
    /// </summary>
    public void ShowAllTerritories(bool state)
    {
        if (currentZoneEditor != null)
        {
            currentZoneEditor.Discard();
        }

        currentZoneEditor = null;
        if (state)
        {
            if (mTickets != null)
            {
                mTickets.ForEach(item => item.Dispose());
            }
            mTickets = new List<GridHighlightTicket>();
            for (int i = 0; i < currentMapEntity.Territories.Count; i++)
            {
                var               mTerritory = currentMapEntity.Territories [ i ];
                GridHighlightTicket ticket     = new GridHighlightTicket();
                ticket.AddCells(currentMapEntity.GetCells(mTerritory).Select(item => GridCell.Get(item.x, item.y)), mTerritory.Color, 
                                (cell) => TerrainManager.StaticHeight(cell.Pivot) + TERRAIN_OFFSET);
                mTickets.Add(ticket);
            }
        }
        else if (mTickets != null)
        {
            mTickets.ForEach(item => item.Dispose());
            mTickets = null;
        }

        showAllTerritories = state;
    }

    /// <summary>
    /// The zone must be a BuildZoneEntity or TerritoryZoneEntity for the map entity to resolve its
    /// cells. Any earlier session is not discarded here; the Gui handlers do that first.
    /// </summary>
    public void StartEditing(object zone)
    {
        // Editing highlights are placed by cell Center, while the show-all overlays use cell
        // Pivot.
        currentZoneEditor = new ZoneEditor(currentMapEntity, zone, (cell) => TerrainManager.StaticHeight(cell.Center) + TERRAIN_OFFSET);
    }

    /// <summary>
    /// Unlike the Gui "Accept changes" button, this saves but keeps currentZoneEditor set.
    /// </summary>
    public void AcceptChanges()
    {
        currentZoneEditor.Accept();
    }

    /// <summary>
    /// Casts a ray from the main camera through a GUI mouse position and returns the terrain hit
    /// point, or null when the terrain is not hit within 9001 units.
    /// </summary>
    public Vector3? TerrainHit(Vector2 mousePosition)
    {
        // GUI coordinates count y from the top of the screen, but ScreenPointToRay counts from the
        // bottom. With a 768-high screen, GUI y 100 becomes 668.
        mousePosition.y = Screen.height - mousePosition.y;
        Ray       ray = Camera.main.ScreenPointToRay(mousePosition);
        RaycastHit hit;

      
        // Draws the ray in grey for five seconds in the scene view.
        Debug.DrawRay(ray.origin, ray.direction * 9000, Color.gray, 5);
        if (TerrainManager.Raycast(ray, out hit, 9001f))
        {
            return hit.point;
        }

        return null;
    }
}

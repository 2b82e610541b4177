/*
 * Removes terrain grass under placed buildings and brings it back where it should return. It works
 * with world-space rectangles that bound each building's occupied grid cells. Awake registers the
 * instance as a service, and Start fetches the managers and watches the scene editor's edit mode.
 * When edit mode ends with edited buildings, a full recalculation is scheduled shortly after: all
 * grass is restored, then cleared under every non-forest building. ClearCells,
 * RestoreConstructionGrass and ConstructionComplete share previousCells, the footprint last
 * cleared for construction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using Brineria;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using Promises;
using BRARIMEX.ServiceLocation;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using CityBuilder.Grid;
using CityBuilder.Building.Editing;
using Brineria.Game.Events;

public partial class BuildingGrassTracker : MonoBehaviour
{
	protected GridCellManager gridCellManager;
	protected IBuildingManager buildingManager;
    /// <summary>
    /// With a width of 0, PaddedRect returns its input unchanged.
    /// </summary>
    public static readonly float PaddingWidth = 0;
    private EditMode currentMode;

	public List<IBuildingMovementResult> toRestore = new List<IBuildingMovementResult>();
	public List<IBuildingMovementResult> toClear = new List<IBuildingMovementResult>();
	protected List<GridCell> previousCells = new List<GridCell>();

	public List<GridCell> LastClearedCells
	{
		get { return previousCells; }
	}

    private void Awake()
    {
        // Binding in Awake registers the instance before any Start method runs.
        Services.Bind<BuildingGrassTracker>().ToConstant(this);
    }
    

	// Use this for initialization
	private void Start()
	{
		gridCellManager = Services.Get<GridCellManager>();
		buildingManager = Services.Get<IBuildingManager>();

		var sceneBuildingEditor = Services.Get<INewSceneBuildingEditor>();
        SceneBuildingEditorWatch.InEditMode(sceneBuildingEditor, OnEditModeChanged, false);
	}

    private void OnEditModeChanged(object sender, PropertyChangedEventArgs e)
    {
        var sceneBuildingEditor = (sender as INewSceneBuildingEditor);

        var inEditMode = sceneBuildingEditor.InEditMode;
        // While editing, only the mode is recorded and the grass is left alone.
        if (inEditMode)
        {
            currentMode = sceneBuildingEditor.EditMode;
            return;
        }

        // Past this check the edited list is non-empty, so every exit from edit mode with edited
        // buildings schedules the recalculation.
        if (sceneBuildingEditor.ObservableEditedBuildings.IsNullOrEmpty()) return;

        if (currentMode == EditMode.Building || !sceneBuildingEditor.ObservableEditedBuildings.IsNullOrEmpty())
        {
            Promises.PromiseHelpers.Delay(0.01f).Done(() =>
            {
                FullGrassRecalculation();
            });
        }

        currentMode = sceneBuildingEditor.EditMode;
    }

	public void FullGrassRecalculation()
    {
        if (TerrainGrass.instance == null)
            return;

        // Restoring everything first brings back grass under buildings that have moved away before
        // the current footprints are cleared.
        TerrainGrass.instance.FullyRestore();

        Rect rect;
        var rects = ListPool<Rect>.Lazy.Get();
        
        var buildings = buildingManager.PlacedBuildings;

        for (int i = 0, count = buildings.Count; i < count; i++)
        {
            var placedBuilding = buildings[i];
            var building = placedBuilding.BuildingEntity;
            // Forest-tagged buildings keep the grass under them.
            if(building.HasTag(GameTags.FOREST)) continue;
            var result = placedBuilding.BuildingMovementResult;
            if (GetRect(result.OccupiedCells, out rect))
                rects.Add(rect);
        }

        // A null add list with these rects as the remove list, matching the argument order that
        // ChangeGrass(remove, add) uses.
        TerrainGrass.ModifyRange(null, rects);
        ListPool<Rect>.Lazy.Return(rects);
    }

    public void ChangeGrass(List<IBuildingMovementResult> restore, List<IBuildingMovementResult> clear)
    {
        var rects = ListPool<Rect>.Lazy.Get();
        var restoreRects = ListPool<Rect>.Lazy.Get();

        Rect rect;

        // Rects from restore go into rects, which is passed as the add list. Padded rects from
        // clear go into restoreRects, which is passed as the remove list.
        for (int i = 0, count = restore.Count; i < count; i++)
        {
            var movement = restore[i];
            if (movement == null){ continue; }

            if (GetRect(movement.OccupiedCells, out rect))
                rects.Add(rect);
        }
        for (int i = 0, count = clear.Count; i < count; i++)
        {
            var movement = clear[i];
            if (movement == null) { continue; }

            if (GetRect(movement.OccupiedCells, out rect))
                restoreRects.Add(PaddedRect(rect));
        }
        
            ChangeGrass(restoreRects, rects);

        ListPool<Rect>.Lazy.Return(rects);
        ListPool<Rect>.Lazy.Return(restoreRects);
    }

    public Rect PaddedRect(Rect input)
    {
		// Example: with a padding of 0.5, the rect (2,2,4,4) becomes (1.5,1.5,5,5).
		return new Rect(
			input.x  - PaddingWidth,
			input.y     - PaddingWidth,
			input.width + PaddingWidth + PaddingWidth,
			input.height    + PaddingWidth + PaddingWidth);
	}

	public Rect? GetRect(IBuildingMovementResult result)
    {
		return GetRect(result.OccupiedCells);
	}

	public Rect? GetRect(List<GridCell> cells)
    {
        Rect rect;
        // Returns null for a null or empty cell list.
        return GetRect(cells, out rect) ? rect : (Rect?) null;
    }

	public bool GetRect(List<GridCell> cells, out Rect rect)
	{
		rect = default(Rect);
		if (cells == null || cells.Count < 1)
			return false;

		// The bounds are inclusive, hence the +1 in the width and height. Example: cells (2,3),
		// (4,3) and (3,5) with CellSize 2 give the rect (4,6,6,6).
		int minX = cells[0].X, minY = cells[0].Y, maxX = minX, maxY = minY;
		for (int i = 1, count = cells.Count; i < count; i++)
		{
			minX = Mathf.Min(minX, cells[i].X);
			minY = Mathf.Min(minY, cells[i].Y);
			maxX = Mathf.Max(maxX, cells[i].X);
			maxY = Mathf.Max(maxY, cells[i].Y);
		}

		var size = GridManager.CellSize;
		rect = new Rect(minX * size, minY * size, (maxX - minX + 1) * size, (maxY - minY + 1) * size);
		return true;
	}

    public void ChangeGrass(List<Rect> remove, List<Rect> add)
    {
		TerrainGrass.ModifyRange(add, remove);
	}

	/// <summary>
	/// Highlights the old cells in red and the new ones in green at terrain height for five
	/// seconds, then disposes the highlight.
	/// </summary>
	System.Collections.IEnumerator TestCoroutine(List<GridCell> oldCells, List<GridCell> newCells)
	{
		var highlightTicket = new GridHighlightTicket();
		highlightTicket.AddCells(oldCells, Color.red, (cell) => TerrainManager.StaticHeight(cell.Pivot));
		highlightTicket.AddCells(newCells, Color.green, (cell) => TerrainManager.StaticHeight(cell.Pivot));
        yield return new WaitForSeconds(5.0f);
		highlightTicket.Dispose();
	}

	public void RestoreConstructionGrass()
    {
        if (previousCells.Count < 1) return;

		var buildings = gridCellManager.confirmedBuildings;
		
		// Going backwards keeps RemoveAt from skipping entries. Cells now held by confirmed
		// buildings are dropped so that their grass stays cleared.
		for(int i = previousCells.Count -1; i >= 0; --i)
		{
			if(buildings.ContainsKey(previousCells[i]))
				previousCells.RemoveAt(i);
		}

		Rect rect;
		if(GetRect(previousCells, out rect))
			TerrainGrass.Restore(rect);

		// The footprint is forgotten once it has been restored.
		previousCells.Clear();
	}
	
	public void ClearCells(List<GridCell> cells)
	{
		// It is cleared before the check, so an empty list forgets the old footprint without
		// touching the grass.
		previousCells.Clear();

		Rect rect;
		if(!GetRect(cells, out rect)) return;

		TerrainGrass.Clear(rect);
		previousCells.AddRange(cells);
	}

	public void ConstructionComplete()
	{
		// Forgetting the footprint stops a later RestoreConstructionGrass from bringing grass back
		// under the finished building.
		previousCells.Clear();
	}
}

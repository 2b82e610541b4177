/*
 * Serializable settings for autonomous city generation: collected buildings and roads, the allowed
 * cell area, area size bounds and a progress value.
 */
using System;
using System.Collections.Generic;
using CityBuilder.Grid;
using Brineria.Game;

[Serializable]
public class AutonomousGenerationParameters
{
    public List<PlayerBuilding> playerBuildingEntities = new List<PlayerBuilding>();
    public List<GridCell> roads = new List<GridCell>();
    public ICellArea allowedCells;
    public bool roadAroundCity;
    public int minAreaSize = 5;
    public int maxAreaSize = 8;
    public float progress;
}

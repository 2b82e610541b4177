/*
 * Carries IslandGenerator's input and output: the save whose city buildings are read and pruned,
 * per-entity counts to place, pairs mapping a building ID to a replacement ID, the resulting
 * buildings, and a progress fraction written while filling.
 */
using CityBuilder.Building;
using CityBuilder.Grid;
using CityBuilder.Managers;
using System.Collections.Generic;
using UnityEngine;
using Brineria.Game.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using BRARIMEX.Extensions;
using Brineria.Game;
using BRARIMEX;
using BRARIMEX.Collections;
using CityBuilder.Buildings.Data;
using BRARIMEX.IO;
using Promises;

public class IslandGenerationParameters
{
    public PlayerSave save;
    public DynamicArray<GameEntityCount> buildingEntities;
    public DynamicArray<BRARIMEX.KeyValue<int, int>> restorations;
    public List<PlayerBuilding> playerBuildingEntities = new List<PlayerBuilding>();
    public float progress;
}

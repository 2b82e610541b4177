/*
 * Plain data: a named list of building entities with a flag for including them in generation.
 */
using UnityEngine;
using System.Collections.Generic;
using Brineria.Game;
using Promises;
using Brineria.Game.Network;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.IO;

public class RuntimeBuildingCategory
{
    public List<BuildingEntity> buildings;
    public string name;
    public bool includeToGeneration;
}

/*
 * Plain data holder for a building placement search: entity, start position, result test, allowed
 * cells and rotation.
 */
using System;
using CityBuilder.Buildings.Data;
using Brineria.Game;
using UnityEngine;

public class BuildingPositionSearchParameters
{
    public BuildingEntity buildingEntity;
    public Vector3 startPos;
    public Predicate<IBuildingMovementResult> test;
    public ICellArea allowedCells;
    public PlacableRotation preserveRoation;
}

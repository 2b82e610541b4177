/*
 * Mutable record of a building placement or edit. It holds the entity, floor count, rotation and
 * lists of added, removed and moved runtime modules. Construction and minimalBuildingModules
 * resolve through Wrapper, then placingBuilding, then PlayerBuildingEntity, and return null as
 * soon as any link is null.
 */
using System.Collections.Generic;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using UnityEngine;

namespace Brineria.Game
{
	public class BuildingRequest
	{
		/// <summary>
		/// Reads straight from buildingEntity, so it throws if buildingEntity is still null.
		/// </summary>
		public ComplexConstructionType constructionType
		{
			get
			{
				return this.buildingEntity.buildingConstructionType;
			}
		}
		public PlacingWrapper Wrapper { get; internal set; }
		public PlayerBuilding Construction
		{
			get
			{
				PlacingWrapper wrapper = this.Wrapper;
				if (wrapper == null)
				{
					return null;
				}
				IPlacingBuilding placingBuilding = wrapper.placingBuilding;
				if (placingBuilding == null)
				{
					return null;
				}
				return placingBuilding.PlayerBuildingEntity;
			}
		}
		public ComplexBuilding complexBuilding;
		public BuildingEntity buildingEntity;
		public int floors;
		public Vector3 movedEulers;
		public List<RuntimeBuildingModule> addedModules = new List<RuntimeBuildingModule>();
		public List<RuntimeBuildingModule> removedModules = new List<RuntimeBuildingModule>();
		public List<RuntimeBuildingModule> movedModules = new List<RuntimeBuildingModule>();
		/// <summary>
		/// Positions for moved modules, kept as a list separate from movedModules.
		/// </summary>
		public List<Vector3> movedPositions = new List<Vector3>();
		public List<PlayerBuildingModule> minimalBuildingModules
		{
			get
			{
				PlayerBuilding construction = this.Construction;
				if (construction == null)
				{
					return null;
				}
				return construction.Layout.Modules;
			}
		}
	}
}

/*
 * Packages a construction event for ConstructionObjective to match. It holds a building's entity
 * ID wrapped as a construction GameEntity, an optional placed-building object and a
 * ConstractionAction. The factory methods return null when no building can be resolved, so callers
 * must handle a null result.
 */
using CityBuilder.Buildings.Data;
using Brineria.Game.UI;
using UnityEngine;

namespace Brineria.Game
{
	public class ConstructionAdvanceData : IAdvanceData
	{
		public GameEntity Entity { get; protected set; }

		public IPlacingBuilding PlacingBuilding { get; protected set; }

		public ConstractionAction Action { get; protected set; }

		public ConstructionAdvanceData()
		{

		}

		public ConstructionAdvanceData( ConstractionAction action )
		{
			Action = action;
		}

		public override string ToString()
		{
			return string.Format( "ConstructionAdvanceData {0} : {1}", Action, Entity );
		}

		public static ConstructionAdvanceData FromBuilding( IPlacingBuilding placing, 
			ConstractionAction action )
		{
			if( placing == null )
			{
				return null;
			}

			if( placing.BuildingEntity == null)
			{
				return null;
			}

			return new ConstructionAdvanceData()
			{
				Entity = GameEntity.Construction( placing.BuildingEntity.ID ),
				PlacingBuilding = placing,
				Action = action
			};
		}

		/// <summary>
		/// Looks up the UI control for the player's building first; no control means null. If the
		/// control has no placed object, it falls back to the building's data entity and leaves
		/// PlacingBuilding null.
		/// </summary>
		public static ConstructionAdvanceData FromBuilding( PlayerBuilding playerByBuilding, ConstractionAction action )
		{
			UIBuildingControl bld = UIBuildingControl.ByEntity(playerByBuilding);
			if(bld == null)
			{
				return null;
			}
			IPlacingBuilding building = bld.BuildingObject;
			if ( building == null )
			{
				return FromBuildingEntity(playerByBuilding.Building, action);
			}
			return FromBuilding( building, action );
		}

		protected static ConstructionAdvanceData FromBuildingEntity( BuildingEntity entity, ConstractionAction action )
		{
			if( entity == null )
			{
				return null;
			}

			return new ConstructionAdvanceData()
			{
				Entity = GameEntity.Construction( entity.ID ),
				PlacingBuilding = null,
				Action = action
			};

		}



		/// <summary>
		/// Here the entity ID holds the building class value, not a building ID.
		/// ConstructionObjective compares that value directly for BuildByCategory.
		/// </summary>
		public static IAdvanceData BuildByCategory( BuildingClass buildingClass )
		{
			return new ConstructionAdvanceData()
			{
				Entity = GameEntity.Construction((int)buildingClass),
				Action = ConstractionAction.BuildByCategory
			};

		}
	}
}

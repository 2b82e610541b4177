/*
 * Defines a construction objective that checks ConstructionAdvanceData events against a target
 * construction ID and action, and returns how many steps an event advances it. Each factory method
 * fixes the action, and the meaning of the ID depends on it; for BuildByCategory it is a building
 * class value. Most actions yield 1 or 0. BuildingsCount instead recounts the player's city and
 * storage and returns the gap from the step already recorded.
 */
using System;
using CityBuilder.Buildings.Data;
using UnityEngine;

namespace Brineria.Game
{
	public sealed class ConstructionObjective : AdvanceableBase
	{
		public ConstractionAction Action { get; protected set; }

		public ConstructionObjective( int buildingEntityId, ConstractionAction action )
		{
			Entity = GameEntity.Construction( buildingEntityId );
			Action = action;
		}

		public override string ToString()
		{
			return string.Format( "ConstructionObjective {0} : {1}", Action, Entity.ID );
		}
		
		public static ConstructionObjective Build( int buildingEntityId )
		{
			return new ConstructionObjective( buildingEntityId, ConstractionAction.Build );
		}

		public static ConstructionObjective BuildFactory( int buildingEntityId )
		{
			return new ConstructionObjective( buildingEntityId, ConstractionAction.BuildFactory );
		}

		public static ConstructionObjective BuildByCategory( int buildingEntityId )
		{
			return new ConstructionObjective( buildingEntityId, ConstractionAction.BuildByCategory );
		}
		
		public static ConstructionObjective Open( int buildingEntityId )
		{
			return new ConstructionObjective( buildingEntityId, ConstractionAction.Open );
		}

		public static ConstructionObjective Upgrade( int buildingEntityId )
		{
			return new ConstructionObjective( buildingEntityId, ConstractionAction.Upgrade );
		}

		public static ConstructionObjective LaunchContract( int buildingEntityId )
		{
			return new ConstructionObjective( buildingEntityId, ConstractionAction.LaunchContract );
		}

		public static ConstructionObjective CollectContractReward( int buildingEntityId )
		{
			return new ConstructionObjective( buildingEntityId, ConstractionAction.CollectContractReward );
		}

		public static ConstructionObjective LaunchTradeContract( int buildingEntityId )
		{
			return new ConstructionObjective( buildingEntityId, ConstractionAction.LaunchTradeContract );
		}

		public static ConstructionObjective CleanUp( int buildingEntityId )
		{
			return new ConstructionObjective( buildingEntityId, ConstractionAction.CleanUp );
		}

		public static ConstructionObjective CleanUpTree( int buildingEntityId )
		{
			return new ConstructionObjective( buildingEntityId, ConstractionAction.CleanUpTree );
		}

		public static ConstructionObjective BuildingsCount( int buildingID )
		{
			return new ConstructionObjective( buildingID, ConstractionAction.BuildingsCount );
		}

		public override int Advance( IAdvanceData advanceData, Player player, int currentStep = 0 )
		{
			ConstructionAdvanceData data = advanceData as ConstructionAdvanceData;

			if( data == null )
			{
				return 0;
			}

			ConstractionAction currentAction = data.Action;

			if( currentAction != Action )
			{
				return 0;
			}

			switch( currentAction )
			{
				case ConstractionAction.BuildByCategory:
				{
					// Compares the class value carried in the event's entity ID. Here a target of
					// 0 matches only an event built from class value 0; there is no wildcard.
					return data.Entity.ID == Entity.ID ? 1 : 0;
				}
				case ConstractionAction.BuildingsCount:
				{
					// Adds the placed buildings with the target ID to those held in the matching
					// inventory storage, then subtracts currentStep so only the increase is
					// reported. Example: 3 placed and 1 stored with currentStep 2 gives 4 - 2 = 2.
					// A drop below currentStep gives a negative result.
					var city = player.City;
					var construction = Entity;
					int count = city.Entity.GetBuildingCount( construction.ID );
					PlayerInventory inv = player.Inventory;
					PlayerStorage storage = inv.GetStorage( construction );
					count += storage.Count( construction );
					return count - currentStep;
				}
				default:
				{
					// A target ID of zero or less accepts an event for any building.
					if( Entity.ID > 0 )
					{
						// Prefers the entity of the placed object. Events built from a bare
						// building entity have no PlacingBuilding, so the code falls back to the
						// event's entity converted with AsConstruction.
						BuildingEntity buildingEntity = data.PlacingBuilding != null
														? data.PlacingBuilding.BuildingEntity : null;

						if (buildingEntity == null)
						{
							buildingEntity = data.Entity.AsConstruction();
						}

						// A building that cannot be resolved is treated as a mismatch.
						if( buildingEntity == null || buildingEntity.ID != Entity.ID )
						{
							return 0;
						}
					}

					return 1;
				}
			}
		}
	}
}

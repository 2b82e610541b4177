/*
 * Defines a city objective that counts one step when a CityAdvanceData event with the same action
 * arrives. The target is always stored as a city entity built from an ID, and a target ID of zero
 * or less matches an event for any entity.
 */
using System;
using UnityEngine;

namespace Brineria.Game
{
	public sealed class CityObjective : AdvanceableBase
	{
		public CityAction Action { get; protected set; }

		private CityObjective( int id, CityAction cityAction )
		{
			Entity = GameEntity.City( id );
			Action = cityAction;
		}

		public static CityObjective OpenTerritory(int territoryId)
		{
			return new CityObjective(territoryId, CityAction.OpenTerritory);
		}

		public static CityObjective VisitIsland(int id)
		{
			return new CityObjective(id, CityAction.VisitIsland);
		}

		public static CityObjective CompleteVisitIsland(int id)
		{
			return new CityObjective(id, CityAction.CompleteVisitIsland);
		}

		public static CityObjective SwitchTime(int id)
		{
			return new CityObjective(id, CityAction.SwitchTime);
		}

		public static CityObjective VisitPlayer( int id )
		{
			return new CityObjective( id, CityAction.VisitPlayer );
		}

		public override int Advance( IAdvanceData advanceData, Player player, int currentStep = 0 )
		{
			CityAdvanceData data = advanceData as CityAdvanceData;

			if( data == null )
			{
				return 0;
			}

			if( data.Action != Action )
			{
				return 0;
			}

			// Example: VisitIsland(5) returns 1 for a VisitIsland event on entity ID 5 and 0 for
			// ID 6. VisitIsland(0) returns 1 for both.
			if( Entity.ID > 0 )
			{
				if( data.Entity.ID != Entity.ID )
				{
					return 0;
				}
			}

			return 1;
		}
	}

}

/*
 * Carries a city event to objectives: the game entity involved and the CityAction that happened,
 * which objectives compare against their own target. Each static helper builds one instance for
 * one action and stores the given entity unchanged.
 */
using UnityEngine;

namespace Brineria.Game
{
	public class CityAdvanceData : IAdvanceData
	{
		public GameEntity Entity { get; protected set;}

		public CityAction Action { get; set; }

		public CityAdvanceData( GameEntity entity, CityAction action )
		{
			Entity = entity;
			Action = action;
		}

		/// <summary>
		/// The territory entity is stored as given. CityObjective compares only its ID, so the
		/// entity's type does not matter for matching.
		/// </summary>
		public static IAdvanceData OpenTerritory( GameEntity territory )
		{
			return new CityAdvanceData( territory, CityAction.OpenTerritory );
		}

		public static IAdvanceData VisitIsland(GameEntity city)
		{
			return new CityAdvanceData(city, CityAction.VisitIsland);
		}

		public static IAdvanceData CompleteVisitIsland( GameEntity city )
		{
			return new CityAdvanceData( city, CityAction.CompleteVisitIsland );
		}

		public static IAdvanceData SwitchTime(GameEntity city)
		{
			return new CityAdvanceData(city, CityAction.SwitchTime);
		}

		public static IAdvanceData VisitPlayer( GameEntity gameEntity )
		{
			return new CityAdvanceData( gameEntity, CityAction.VisitPlayer );
		}

		public static IAdvanceData CompleteVisitPlayer( GameEntity gameEntity )
		{
			return new CityAdvanceData( gameEntity, CityAction.CompleteVisitPlayer );
		}

		public override string ToString()
		{
			return string.Format( "CityAdvanceData {0} : {1}", Action, Entity );
		}
	}
}

/*
 * Serializable record linking a player building, building entity, drop entity and event price,
 * tagged with an entryType of PlayerBuilding or List.
 */
using System;

namespace Brineria.Game
{
	[System.Serializable]
	public class ItemFinderEntry
	{
		public PlayerBuilding playerBuilding;
		public BuildingEntity building;
		public DropEntity action;
		public long eventPrice;
		public Type entryType;

		public enum Type
		{
			PlayerBuilding,
			List,
		}
	}
}

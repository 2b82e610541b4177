using BRARIMEX.Utility;
using UG = UnityEngine;

namespace Brineria.Game.UI
{
	/// <summary>
	/// Turns a placed player building or a building entity into a localized display name, and
	/// returns null when nothing is available.
	/// </summary>
	public class ConstructionViewTools
	{
		public string GetDisplayName(BuildingEntity construction)
		{
			if (construction == null) return null;

			return construction.Localize();
		}

		public string GetDisplayName(PlayerBuilding construction)
		{
			if (construction == null) return null;

			string displayName = null;
			BuildingEntity baseConstruction = construction.Building;
			if (baseConstruction != null) displayName = baseConstruction.Localize();

			return displayName;
		}

		public string GetDisplayName(PlayerBuilding construction, BuildingEntity baseConstruction)
		{
			// The player building's name wins. For example, with no Building set it falls back to
			// baseConstruction, and it is null only if both give null.
			return this.GetDisplayName(construction) ?? this.GetDisplayName(baseConstruction);
		}
	}

}

/*
 * Sorts level settings by ascending level, with null entries first. Default is a shared instance;
 * the comparer keeps no state.
 */
using System.Collections.Generic;

namespace Brineria.Game
{
	/// <summary>
	/// Orders level settings by ascending level.
	/// </summary>
	public class BuildingLevelSettingsEntityComparer : IComparer<BuildingLevelSettingsEntity>
	{
		public static readonly BuildingLevelSettingsEntityComparer Default = new BuildingLevelSettingsEntityComparer();

		public int Compare(BuildingLevelSettingsEntity x, BuildingLevelSettingsEntity y)
		{
			// Two nulls compare equal, and a null sorts before any entry.
			if (x == null) return y == null ? 0 : -1;
			if (y == null) return 1;
			return x.level.CompareTo(y.level);
		}
	}
}

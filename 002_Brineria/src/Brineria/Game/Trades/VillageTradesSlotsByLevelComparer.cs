/*
 * Orders village slot configs by ascending level. Default is one shared instance, since the
 * comparer keeps no state.
 */
using System.Collections.Generic;

namespace Brineria.Game.Trades
{
	public class VillageTradesSlotsByLevelComparer : IComparer<VillageTradesSlotConfig>
	{
		public static readonly VillageTradesSlotsByLevelComparer Default = new VillageTradesSlotsByLevelComparer();

		public int Compare(VillageTradesSlotConfig x, VillageTradesSlotConfig y)
		{
			return x.level.CompareTo(y.level);
		}
	}
}

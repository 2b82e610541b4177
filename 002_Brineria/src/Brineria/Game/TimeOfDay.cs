/*
 * Bit flags for time of day; Any is Day | Night, value 3.
 */
using System;

namespace Brineria.Game
{
	[Flags]
	public enum TimeOfDay
	{
		None = 0,
		Day = 1,
		Night = 2,
		Any = Day | Night
	}
}

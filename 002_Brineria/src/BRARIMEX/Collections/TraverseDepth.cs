using System;

namespace BRARIMEX.Collections
{
	/// <summary>
	/// What a level-by-level walk visits: the root, its children, and with BreadthFirst every level
	/// below them. The named depths are the combinations callers ask for; the walk itself does not
	/// count levels.
	/// </summary>
	[Flags]
	public enum TraverseDepth
	{
		None = 0,
		IncludingSelf = 1 << 0,
		IncludingChildren = 1 << 1,
		BreadthFirst = 1 << 2,

		Children = IncludingChildren,
		SecondLevel = IncludingChildren,
		DownToGrandchildren = IncludingChildren | BreadthFirst,
		Depth6 = IncludingChildren | BreadthFirst,
		Depth7 = IncludingChildren | BreadthFirst,
		Level6 = IncludingChildren | BreadthFirst,
		Level7 = IncludingChildren | BreadthFirst,
		Eight = IncludingChildren | BreadthFirst,
		Inclusive = IncludingSelf | IncludingChildren | BreadthFirst,
		All = IncludingSelf | IncludingChildren | BreadthFirst
	}
}

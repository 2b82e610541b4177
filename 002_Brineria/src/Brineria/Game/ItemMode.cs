using System;

namespace Brineria.Game
{
	/// <summary>
	/// Whether an item is looked for to be collected, spent, or both.
	/// </summary>
	[Flags]
	public enum ItemMode
	{
		None = 0,
		Collect = 1,
		Spend = 2
	}
}

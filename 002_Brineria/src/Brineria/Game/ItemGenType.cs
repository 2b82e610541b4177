using System;

namespace Brineria.Game
{
	/// <summary>
	/// Which trade generators may offer an item: world market, village orders, or neither of them
	/// (Others).
	/// </summary>
	[Flags]
	public enum ItemGenType
	{
		World = 1,
		Village = 2,
		Others = 4,
		All = World | Village | Others
	}
}

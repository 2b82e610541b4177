using System;

namespace Brineria.Game
{
	/// <summary>
	/// Where to look for interaction points (on modules, on decor), which points (empty or with an
	/// interaction), and, on a result, what kind of point was found.
	/// </summary>
	[Flags]
	public enum InteractionFlags : byte
	{
		None = 0,
		OnModule = 1,
		OnDecor = 2,
		InteractionPoint = 4,
		DecorPoint = 8,
		EmptyInteraction = 16,
		FilledInteraction = 32,
		OtherZoneDependency = 64,
		WithInteraction = FilledInteraction,
		InteractionsEverywhere = OnModule | OnDecor | EmptyInteraction | FilledInteraction,
		All = 0xFF
	}
}

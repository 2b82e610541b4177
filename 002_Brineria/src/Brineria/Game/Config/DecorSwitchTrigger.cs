/*
 * Flags for what switches a decor: None is 0 and OnFinish is 1.
 */
using System;

namespace Brineria.Game.Config
{
	[Flags]
	public enum DecorSwitchTrigger
	{
		None,
		OnFinish
	}
}

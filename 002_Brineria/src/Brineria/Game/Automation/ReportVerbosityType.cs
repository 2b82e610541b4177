/*
 * Combinable flags for how much detail a report holds.
 */
using System;

namespace Brineria.Game.Automation
{
	[Flags]
	public enum ReportVerbosityType
	{
		Summary = 1,
		Details = 2,
		Verbose = 4
	}
}

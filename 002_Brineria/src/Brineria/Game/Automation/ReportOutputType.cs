/*
 * Flags for where a report goes; All sets both Console and File.
 */
using System;

namespace Brineria.Game.Automation
{
	[Flags]
	public enum ReportOutputType
	{
		Nothing = 0,
		Console = 1,
		File = 2,
		All = Console | File
	}
}

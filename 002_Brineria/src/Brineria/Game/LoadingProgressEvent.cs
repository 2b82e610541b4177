/*
 * Sequential-layout loading report: sequence and phase integers plus a float progress.
 */
using System.Runtime.InteropServices;


namespace Brineria.Game
{
	[StructLayout(LayoutKind.Sequential)]
	public struct LoadingProgressEvent
	{
		public int sequence;
		public int phase;
		public float progress;
	}
}

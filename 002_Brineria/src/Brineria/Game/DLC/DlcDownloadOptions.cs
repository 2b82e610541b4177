/*
 * Sequential-layout pair of a download type and its progress for DLC downloads.
 */
using System.Runtime.InteropServices;


namespace Brineria.Game.DLC
{
	[StructLayout(LayoutKind.Sequential)]
	public struct DlcDownloadOptions
	{
		public DlcDownloadType downloadType;
		public DlcDownloadProgress progress;
	}
}

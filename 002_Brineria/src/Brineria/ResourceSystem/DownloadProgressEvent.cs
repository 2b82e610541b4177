/*
 * Progress snapshot of a download: bytes received so far and total bytes expected.
 */
namespace Brineria.ResourceSystem
{
	public struct DownloadProgressEvent
	{
		public long bytesReceived;
		public long totalBytesToReceive;
		
		public DownloadProgressEvent(long bytesReceived, long totalBytesToReceive)
		{
			this.bytesReceived			= bytesReceived;
			this.totalBytesToReceive	= totalBytesToReceive;
		}
	}
}

/*
 * Holds the signal that download code raises with each progress event.
 */
using Brineria.MVCS;
using Brineria.ResourceSystem;

namespace Brineria.Game.DLC {
	public class DlcDownloadProgress {
		public Signal<DownloadProgressEvent> downloadProgressChanged;
	}
} // namespace Brineria.Game.DLC

using System.Collections;
using System.Collections.Generic;


namespace SwrveUnity
{
	/// <summary>
	/// The IAssetsManager interface can be implemented in order to support customized 
	/// downloading methods for assets (i.e. texture files).
	/// 
	/// This is particullarly useful to apply platform-specific features like caching or
	/// use very high-level downloading tools available in game engines like Unity3d.
	/// 
	/// Subclassing the default available AssetsManager class may help implementing this.
	/// </summary>
	public interface ISwrveAssetsManager
	{
		/// <summary>
		/// Base locations for image and font downloads.
		/// </summary>
		string CdnImages { get; set; }
        
		string CdnFonts { get; set; }
        
		/// <summary>
		/// Remote files that are already on disk are kept track of through this object.
		/// 
		/// When the method ReqsForQueue() is invoked, the remote file location will be added
		/// to the local file cache and will be subsequently cleared with the method CleanupCache()
		/// so that if the remote file changes on the server the local file will be re-downloaded
		/// again when the next campaign is loaded.
		/// </summary>
		HashSet<string> AssetsOnDisk { get; set; }
        
		/// <summary>
		/// Downloads remote files in an assets queue. Method implementations are encouraged to use
		/// a Coroutine (calling yield return this.StartCoroutine(...)).
		/// </summary>
		/// <returns>IEnumerator type to be handled inside a Coroutine.</returns>
		IEnumerator DownloadAssets(HashSet<SwrveAssetsQueueItem> assetsQueue, System.Action callBack);
	}
}

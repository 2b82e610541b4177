/*
 * Helpers that start downloads through a request from UnityWebRequestUtility and return a future
 * of a string. Each helper sets the timeout, starts the transfer, then maps the finished request
 * to its text or to its local file path. That future is handed to Promise.Using together with the
 * request.
 */
using System;
using System.IO;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public static class WebUtils
	{
		public static readonly Func<IWebRequest, string>	FILE_TRANSFORM	= x => x.File;
		public static readonly Func<IWebRequest, string>	TEXT_TRANSFORM	= x => x.Text;
		
		public static IWebRequest 		Get()
		{
			return UnityWebRequestUtility.Get();
		}
		
		public static IFuture<string>			DownloadString(string uri, bool async = true, int timeout = 0)
		{
			var instance		= Get();
			
			instance.Timeout	= timeout;
			instance.DownloadString(uri, async);
			
			return Promise.Using<string>(((IThenable<IWebRequest>)instance).Then().Transform<string>(TEXT_TRANSFORM), instance);
		}

		/// <summary>
		/// Downloads file at URI and puts it in the local file system
		/// </summary>
		public static IFuture<string>				DownloadFile(string uri, string filename, bool async = true, int timeout = 0)
		{
			var instance		= Get();
			
			instance.Timeout	= timeout;
			
			// The target folder is created first so the download has a folder to write into.
			var dir = Path.GetDirectoryName(filename);
			if(!Directory.Exists(dir))
				Directory.CreateDirectory(dir);

			instance.DownloadFile(uri, filename, async);
			
			return Promise.Using<string>(((IThenable<IWebRequest>)instance).Then().Transform<string>(FILE_TRANSFORM), instance);

		}
		
		public static IFuture<string>				DownloadFile(string uri, bool async = true, int timeout = 0)
		{
			// Without a filename, the file goes to a new path under the temporary cache.
			return DownloadFile(uri, GetTemporaryPath(), async, timeout);
		}

        public static string GetTemporaryPath()
        {
            // A new GUID as the name keeps each temporary path distinct.
            return FileUtility.PathCombine(ResourceUtility.TemporaryCachePath, Guid.NewGuid().ToString());
        }

        public static AssetUrl GetTemporaryUrl()
        {
            // Same GUID naming as GetTemporaryPath, but built as a file-scheme asset URL.
            return new AssetUrl("file", null, ResourceUtility.TemporaryCachePath, Guid.NewGuid().ToString(), null, null);
        }
	}
}

/*
 * Static helpers that download a string or a file through UnityWebRequestUtility and return a
 * future. In async mode the request is started; if it has not finished, the utility is set to
 * dispose itself on completion and its promise is mapped to the text or file name. Otherwise,
 * including synchronous mode, a using block releases the utility and the result is returned as an
 * already settled future.
 */
using System;
using System.IO;
using BRARIMEX;

namespace Brineria.ResourceSystem
{
	public static class WebRequestUtility
	{
		public static UnityWebRequestUtility Get()
		{
			return UnityWebRequestUtility.Get();
		}
		public static IFuture<string> DownloadString(string uri, bool async = true, int timeout = 2000)
		{
			// If the async call finishes at once, this flag makes the using block read that result
			// without issuing the request a second time.
			bool completeIsPassed = false;
			UnityWebRequestUtility utility = UnityWebRequestUtility.Get();
			utility.SetTimeout(timeout);
			if (async)
			{
				utility.DownloadString(uri);
				completeIsPassed = utility.IsComplete;
				if (!completeIsPassed)
				{
					utility.disposeOnComplete = true;
					return utility.Then().Transform(x=> x.Text);
				}
			}
			using (utility)
			{
				if (!completeIsPassed)
				{
					utility.DownloadString(uri, false);
				}
				Object error = utility.Error;
				if (error == null)
				{
					return Promise.Resolve(utility.Text);
				}
				return Promise.Reject<String>(error);
			}
		}

		public static IFuture<string> DownloadFile(string uri, string filename, bool async = true, int timeout = 2000)
		{
			bool completeIsPassed = false;
			UnityWebRequestUtility utility = UnityWebRequestUtility.Get();
			utility.SetTimeout(timeout);
			// The target folder is created first, so the download can write the file into a new
			// directory.
			string dir = Path.GetDirectoryName(filename);
			if (!Directory.Exists(dir))
			{
				Directory.CreateDirectory(dir);
			}
			if (async)
			{
				utility.DownloadFile(uri, filename);
				completeIsPassed = utility.IsComplete;
				if (!completeIsPassed)
				{
					utility.disposeOnComplete = true;
					return utility.Then().Transform(x=> x.Filename);
				}
			}
			using (utility)
			{
				if (!completeIsPassed)
				{
					utility.DownloadFile(uri, filename, false);
				}
				Object error = utility.Error;
				if (error == null)
				{
					return Promise.Resolve(utility.Filename);
				}
				return Promise.Reject<String>(error);
			}
		}

		public static IFuture<string> DownloadFile(string uri, bool async = true, int timeout = 2000)
		{
			// A new GUID under the temporary cache root keeps separate downloads from overwriting
			// each other.
			string temporaryPath = ResourceUtility.TemporaryCachePath;
			temporaryPath = FileUtility.PathCombine(
					temporaryPath,
					Guid.NewGuid().ToString()
				);
			return DownloadFile(uri, temporaryPath, async, timeout);
		}
	}
}

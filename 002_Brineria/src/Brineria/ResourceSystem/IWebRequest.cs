/*
 * Disposable, chainable web request that downloads either a string or a file, asynchronously
 * unless async is false. It exposes timeout, idle time, completion, error, progress and the result
 * as a file path, bytes or text, and raises an event when download progress changes.
 */
using System;
using BRARIMEX;


namespace Brineria.ResourceSystem
{
	public interface IWebRequest : IDisposable, IThenable<IWebRequest>, IThenable
	{
		event Action<IWebRequest, DownloadProgressEvent> DownloadProgressChanged;

		int Timeout { get; set; }
		TimeSpan IdleTime { get; }
		string Url { get; }
		bool IsDone { get; }
		object Error { get; }
		string File { get; }
		byte[] Data { get; }
		string Text { get; }
		float Progress { get; }

		void DownloadString(string uri, bool async = true);
		void DownloadFile(string uri, string filename, bool async = true);
		void Cancel(object reason = null);
	}
}

/*
 * Start does all the work inside the call. It resets the state, opens a WWW (a POST when a body is
 * given), takes its bytes or its error, writes the bytes to disk for a file download, and calls
 * Complete. Complete marks the request done, raises DownloadProgressChanged on success, and
 * settles the future if Then has already made one. A Then made after completion settles its new
 * future itself, so callers get the outcome either way.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BRARIMEX;
using UnityEngine;

namespace Brineria.ResourceSystem
{
	/// <summary>
	/// Web request over the engine's WWW. Requests finish as soon as they start, whether async or
	/// not: local paths and file:// urls are read, any other url fails, so no server is reached.
	/// With disposeOnComplete the request disposes itself once its callbacks have run.
	/// </summary>
	public class UnityWebRequestUtility : IWebRequest, IThenable<UnityWebRequestUtility>
	{
		public bool disposeOnComplete;

		public readonly Dictionary<string, string> RequestHeaders = new Dictionary<string, string>();

		public event Action<IWebRequest, DownloadProgressEvent> DownloadProgressChanged;

		/// <summary>
		/// Created lazily by Then; until then Complete has nothing to settle.
		/// </summary>
		private Future<UnityWebRequestUtility> future;
		private string url;
		private string file;
		private byte[] data;
		private object error;
		private bool isDone;
		private bool disposed;
		private DateTime startTime = DateTime.UtcNow;

		public static UnityWebRequestUtility Get()
		{
			return new UnityWebRequestUtility();
		}

		public int Timeout { get; set; }

		public TimeSpan IdleTime
		{
			// Once done, the idle time reads zero; before that it counts from the last Start.
			get { return isDone ? TimeSpan.Zero : DateTime.UtcNow - startTime; }
		}

		public string Url { get { return url; } }
		public bool IsDone { get { return isDone; } }
		public bool IsComplete { get { return isDone; } }
		public object Error { get { return error; } }
		public string File { get { return file; } }
		public string Filename { get { return file; } }
		public byte[] Data { get { return data; } }
		/// <summary>
		/// Decoded as UTF-8 on each read; null before any data, or after a failure.
		/// </summary>
		public string Text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
		/// <summary>
		/// Progress is only ever 0 or 1, because nothing reports partial progress.
		/// </summary>
		public float Progress { get { return isDone ? 1f : 0f; } }

		public void SetTimeout(int timeout)
		{
			Timeout = timeout;
		}

		public void DownloadString(string uri, bool async = true)
		{
			Start(uri, null, null);
		}

		public void DownloadFile(string uri, string filename, bool async = true)
		{
			Start(uri, null, filename);
		}

		public UnityWebRequestUtility Post(string uri, byte[] body)
		{
			// A null body becomes an empty array, so Start still takes the POST constructor.
			Start(uri, body ?? new byte[0], null);
			return this;
		}

		public void Cancel(object reason = null)
		{
			// A finished request ignores Cancel, so its result is kept.
			if (isDone)
				return;
			error = reason ?? "Request cancelled";
			Complete();
		}

		public IFuture<UnityWebRequestUtility> Then()
		{
			if (future == null)
			{
				future = new Future<UnityWebRequestUtility>();
				// A request that is already done settles the new future at once.
				if (isDone)
					Settle();
			}
			return future;
		}

		IFuture<IWebRequest> IThenable<IWebRequest>.Then()
		{
			return Then().Transform<IWebRequest>(x => x);
		}

		IFuture IThenable.Then()
		{
			return Then();
		}

		public void Dispose()
		{
			disposed = true;
		}

		private void Start(string uri, byte[] body, string filename)
		{
			url = uri;
			file = filename;
			// Clearing the previous result lets the same object run another request.
			data = null;
			error = null;
			isDone = false;
			startTime = DateTime.UtcNow;

			using (var www = body == null ? new WWW(uri) : new WWW(uri, body, RequestHeaders))
			{
				if (www.error != null)
				{
					error = www.error;
				}
				else
				{
					data = www.bytes;
					// The file is written only on success, with the same bytes that Data returns.
					if (filename != null)
						System.IO.File.WriteAllBytes(filename, data);
				}
			}
			Complete();
		}

		private void Complete()
		{
			isDone = true;
			// Raised only without an error, because data is not set on failure; it reports the
			// full length as both values.
			if (error == null && DownloadProgressChanged != null)
				DownloadProgressChanged(this, new DownloadProgressEvent(data.Length, data.Length));
			if (future != null)
				Settle();
			// The disposed check keeps a request that was already disposed from being disposed
			// again.
			if (disposeOnComplete && !disposed)
				Dispose();
		}

		private void Settle()
		{
			// The future is rejected with the stored error object, or else it is resolved with
			// this request.
			if (error != null)
				future.Reject(error);
			else
				future.Resolve(this);
		}
	}
}

/*
 * Runs downloads of a file, raw bytes or a string through System.Net.WebClient, either blocking or
 * asynchronous, and reports the outcome through a lazily created promise. Get hands out pooled
 * instances from a static stack, and disposing a pooled instance resets it and pushes it back.
 * Each request goes through PrepareNextRequest (reset, mark active, register with the timeout
 * tracker). WebClient then calls GetWebRequest, where SetupRequest starts the stopwatch and
 * records the request. The completion event handlers route to NotifySuccess or NotifyError, and
 * OnSuccess or OnError mark the instance complete, deregister it and settle the promise. A static
 * tracker checks the registered instances on each late update and cancels any whose elapsed time
 * passes the request timeout plus 500 ms.
 */
using System;
using System.Net;
using System.Threading;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using BRARIMEX;
using BRARIMEX.IO;
using BRARIMEX.Collections;

namespace Brineria.ResourceSystem
{
	public class WebClientUtility :
			IDisposable,
			IThenable,
			IThenable<WebClientUtility>
	{
		/// <summary>
		/// In milliseconds. SetupRequest copies the pending value to the request and then restores
		/// this default, so a SetTimeout call applies only to the next request.
		/// </summary>
		public const int DEFAULT_TIMEOUT = 2000;
		/// <summary>
		/// The status field holds 0 when idle, STATUS_ACTIVE while a request runs and
		/// STATUS_COMPLETE after success or error.
		/// </summary>
		private const int STATUS_ACTIVE = 1;
		private const int STATUS_COMPLETE = 2;
		/// <summary>
		/// Holds pooled WebClientUtilityOfCache instances. Get pops from it and the subclass's
		/// Dispose pushes onto it.
		/// </summary>
		private static readonly Stack cache = new Stack();
		/// <summary>
		/// The completion methods are stored once as delegates so that queuing onto a process with
		/// NextTick does not create a new delegate each time.
		/// </summary>
		private static readonly Action<WebClientUtility> onError = OnError;
		private static readonly Action<WebClientUtility> onComplete = OnSuccess;
		private static readonly TimeoutTracker tracker = new TimeoutTracker();
		protected bool toFile;
		protected int status;
		protected float progress = 0.0f;
		protected int timeout = DEFAULT_TIMEOUT;
		/// <summary>
		/// After a request ends, data holds the file name for file downloads, a byte[] for data
		/// downloads and a string for string downloads.
		/// </summary>
		protected object error;
		protected object data;
		protected string lazyTextData;
		protected Process process;
		protected NativeStopwatch watch;
		protected Future<WebClientUtility> promise;
		private WebRequest _activeRequest;
		protected WebClientWithTimeout webClient;
		protected DownloadProgressChangedEventArgs downloadProgress;
		[Obsolete("replace with signal")]
		public bool disposeOnComplete = false;

		/// <summary>
		/// Registers the http and https prefixes with a creator that calls WebRequest.CreateHttp,
		/// puts the shared timeout tracker into the runtime, and registers a factory that builds
		/// plain instances.
		/// </summary>
		static WebClientUtility()
		{
			WebRequest.RegisterPrefix(
					"http",
					HttpRequestCreator.Default
				);
			WebRequest.RegisterPrefix(
					"https",
					HttpRequestCreator.Default
				);
			Runtime.Submit(tracker);
			Factory.Initialize<WebClientUtility>(()=> new WebClientUtility());
		}

		public WebClientUtility()
		{
			// UTF-8 is used by WebClient to decode string downloads and by Text to decode
			// downloaded bytes.
			webClient = new WebClientWithTimeout(this) { Encoding = System.Text.Encoding.UTF8 };
			webClient.DownloadFileCompleted += DowloadFileCompleted;
			webClient.DownloadDataCompleted += DownloadDataCompleted;
			webClient.DownloadStringCompleted += DownloadStringCompleted;
			webClient.DownloadProgressChanged += DownloadProgressChanged;
		}

		IFuture IThenable.Then()
		{
			return Then();
		}

		public static WebClientUtility Get()
		{
			WebClientUtilityOfCache ret;
			if (cache.Count < 1)
			{
				ret = new WebClientUtilityOfCache();
			}
			else
			{
				ret = cache.Pop() as WebClientUtilityOfCache;
			}
			// Setting reusable to 1 makes the next Dispose return the instance to the pool instead
			// of disposing its WebClient.
			ret.reusable = 1;
			// Reset cancels anything still running from a previous user and clears the old results
			// before the instance is handed out.
			ret.Reset();
			return ret;
		}

		public string RequestUri
		{
			get
			{
				// The request is recorded by SetupRequest and cleared by OnCompleting, so this
				// property is non-null only while a request is in flight.
				return _activeRequest == null ? null : _activeRequest.RequestUri.AbsoluteUri;
			}
		}

		public bool IsComplete { get { return status == STATUS_COMPLETE; } }

		public object Error { get { return error; } }

		public float GetProgress()
		{
			switch (status)
			{
				case STATUS_COMPLETE:
					return 1.0f;
				case STATUS_ACTIVE:
					// Active progress is capped at 0.99 so that 1.0 is reported only once the
					// status is complete. For example, 1000 of 1000 bytes received still reads
					// 0.99 until the completion handler runs.
					if (progress < .99f)
					{
						return progress;
					}
					if (webClient.IsBusy)
					{
						return .99f;
					}
					return .99f;
				default:
					return 0.0f;
			}
		}

		public string Filename { get { return toFile ? data as string : null; } }

		public byte[] Data { get { return data as byte[]; } }

		public string Text
		{
			get
			{
				// File downloads have no text. Bytes are decoded on the first read and cached in
				// lazyTextData until the next Reset.
				if (toFile)
				{
					return null;
				}
				if (lazyTextData != null)
				{
					return lazyTextData;
				}
				if (data is string)
				{
					return data as string;
				}
				if (!(data is byte[]))
				{
					return null;
				}
				lazyTextData = webClient.Encoding.GetString(data as byte[]);
				return lazyTextData;
			}
		}

		public WebClientUtility DownloadFile(string uri, string filename, bool async = true)
		{
			try
			{
				// Building a Uri from a malformed string throws. The exception is reported as an
				// error rather than rethrown, and the instance is returned so the caller can
				// inspect Error or call Then.
				return DownloadFile(new Uri(uri), filename, async);
			}
			catch (Exception te)
			{
				NotifyError(te);
				return this;
			}
		}

		public WebClientUtility DownloadFile(Uri uri, string filename, bool async = true)
		{
			try
			{
				// PrepareNextRequest runs first because its Reset clears data and toFile, which
				// are set for this request on the next lines.
				PrepareNextRequest();
				data = filename;
				toFile = true;
				if (async)
				{
					webClient.DownloadFileAsync(uri, filename);
				}
				else
				{
					webClient.DownloadFile(uri, filename);
					// The blocking download raises no completion event, so success is reported
					// here. The check skips it when an error was already reported while the
					// request was being set up.
					if (!IsComplete)
					{
						NotifySuccess(filename);
					}
				}
			}
			catch (Exception te)
			{
				NotifyError(te);
			}
			return this;
		}

		public WebClientUtility DownloadData(Uri uri, bool async = true)
		{
			try
			{
				PrepareNextRequest();
				if (async)
				{
					webClient.DownloadDataAsync(uri);
				}
				else
				{
					// In the blocking path the result is stored directly; NotifySuccess stores the
					// same value again.
					data = webClient.DownloadData(uri);
					if (!IsComplete)
					{
						NotifySuccess(data);
					}
				}
			}
			catch (Exception te)
			{
				NotifyError(te);
			}
			return this;
		}

		public WebClientUtility DownloadString(string uri, bool async = true)
		{
			try
			{
				return DownloadString(new Uri(uri), async);
			}
			catch(Exception te)
			{
				NotifyError(te);
				return this;
			}
		}

		public WebClientUtility DownloadString(Uri uri, bool async = true)
		{
			try
			{
				PrepareNextRequest();
				if (async)
				{
					webClient.DownloadStringAsync(uri);
				}
				else
				{
					data = webClient.DownloadString(uri);
					if (!IsComplete)
					{
						NotifySuccess(data);
					}
				}
			}
			catch (Exception te)
			{
				NotifyError(te);
			}
			return this;
		}

		public WebClientUtility SetTimeout(int value)
		{
			timeout = value;
			return this;
		}

		public void Cancel(Object reason = null)
		{
			try
			{
				// Only an active request is acted on. Idle and complete instances are left as they
				// are.
				switch (status)
				{
					case 0:
						break;
					case STATUS_ACTIVE:
						if (webClient.IsBusy)
						{
							webClient.CancelAsync();
						}
						// Status is checked again after CancelAsync, so an error is reported only
						// if cancelling did not already complete the request. A null reason
						// becomes ERR_CANCEL.
						if (status == STATUS_ACTIVE)
						{
							NotifyError(reason ?? ResourceError.ERR_CANCEL);
						}
						break;
					case STATUS_COMPLETE:
						break;
					default:
						break;
				}
			}
			catch (Exception te)
			{
				// Failures while cancelling are logged to standard error and then rethrown to the
				// caller.
				System.Console.Error.WriteLine(te);
				throw;
			}
		}

		public IFuture<WebClientUtility> Then()
		{
			// Repeated calls return the same promise.
			if (promise != null)
			{
				return promise;
			}
			// The calling process is captured so that a completion arriving later on another
			// thread is queued back onto it.
			process = Process.Current;
			promise = Promise.Create<WebClientUtility>();
			// If the request has already finished, the new promise is settled at once, with an
			// error taking precedence over success.
			if (error != null)
			{
				promise.Reject(error);
			}
			else if (status == STATUS_COMPLETE)
			{
				promise.Resolve(this);
			}
			return promise;
		}

		public virtual void Dispose()
		{
			// Cancelling with ERR_DISPOSE rejects any pending promise before the WebClient is
			// released. Setting webClient to null makes a repeated Dispose skip the release.
			Cancel(ResourceError.ERR_DISPOSE);
			if (webClient == null)
			{
				return;
			}
			webClient.Dispose();
			webClient = null;
		}

		~WebClientUtility()
		{
			Dispose();
		}

		protected void PrepareNextRequest()
		{
			// Order matters: Reset cancels and clears the previous request, the instance is then
			// marked active, and only then registered with the tracker. The certificate callback
			// is installed on the first request only.
			Reset();
			status = STATUS_ACTIVE;
			tracker.Submit(this);
			InitializeSertification();
		}

		protected void Reset()
		{
			Cancel();
			status = 0;
			progress = 0;
			toFile = false;
			disposeOnComplete = false;
			data = null;
			lazyTextData = null;
			error = null;
			promise = null;
			process = null;
			_activeRequest = null;
			watch.Reset();
		}

		protected void NotifyError(WebException exception)
		{
			// An HTTP error that has a response is turned into text, for example "Server Response:
			// 404 Not Found". Failures without an HttpWebResponse, such as name resolution errors,
			// keep the exception object itself.
			HttpWebResponse response = exception.Response as HttpWebResponse;
			if (response == null)
			{
				NotifyError((Object)exception);
				return;
			}
			using (var writer = MemoryWriter.Get())
			{
				writer.Write("Server Response: ");
				writer.Write((int)response.StatusCode);
				writer.Write(' ');
				writer.Write(response.StatusDescription);
				NotifyError(writer.AsText());
			}
		}

		protected void NotifyError(Exception exception)
		{
			// Sends WebExceptions to the overload that formats the server response; all other
			// exceptions are stored as they are.
			if (exception is WebException)
			{
				NotifyError(exception as WebException);
				return;
			}
			NotifyError((Object)exception);
		}

		protected void NotifyError(object errorObject)
		{
			error = errorObject;
			// With no promise yet, or when running on the process that called Then, the error is
			// handled at once. Otherwise it is queued onto that process with NextTick. Either way
			// the status ends as complete, so a later Then rejects immediately.
			if (promise == null || Process.Is(process))
			{
				OnError(this);
			}
			else
			{
				process.NextTick(onError, this);
			}
		}

		protected void NotifySuccess(Object result)
		{
			data = result;
			// Handles success the same way as NotifyError: at once when there is no promise or on
			// the owning process, otherwise queued onto the captured process.
			if (promise == null || Process.Is(process))
			{
				OnSuccess(this);
			}
			else
			{
				process.NextTick(onComplete, this);
			}
		}

		protected void SetupRequest(WebRequest request)
		{
			if (_activeRequest != null)
			{
				System.Console.Error.WriteLine("Active request is not null!");
			}
			// The stopwatch started here is what the timeout tracker compares against the
			// request's Timeout.
			watch = NativeStopwatch.StartNew();
			request.Timeout = timeout;
			_activeRequest = request;
			timeout = DEFAULT_TIMEOUT;
		}

		private void DowloadFileCompleted(object o, AsyncCompletedEventArgs e)
		{
			try
			{
				// Each completion handler checks for an error first, then for cancellation, and
				// reports success only otherwise. The file handler passes the file name stored
				// before the request started.
				if (e.Error != null)
				{
					NotifyError(e.Error);
				}
				else if (e.Cancelled)
				{
					NotifyError(ResourceError.ERR_CANCEL);
				}
				else
				{
					NotifySuccess(data);
				}
			}
			catch(Exception te)
			{
				NotifyError(te);
			}
		}

		private void DownloadDataCompleted(object o, DownloadDataCompletedEventArgs e)
		{
			try
			{
				if (e.Error != null)
				{
					NotifyError(e.Error);
				}
				else if (e.Cancelled)
				{
					NotifyError(ResourceError.ERR_CANCEL);
				}
				else
				{
					// For data downloads the byte array arrives only in the event arguments and is
					// stored by NotifySuccess.
					NotifySuccess(e.Result);
				}
			}
			catch(Exception te)
			{
				NotifyError(te);
			}
		}

		private void DownloadStringCompleted(object o, DownloadStringCompletedEventArgs e)
		{
			try
			{
				if (e.Error != null)
				{
					NotifyError(e.Error);
				}
				else if (e.Cancelled)
				{
					NotifyError(ResourceError.ERR_CANCEL);
				}
				else
				{
					// For string downloads the decoded string arrives in the event arguments and
					// is stored by NotifySuccess.
					NotifySuccess(e.Result);
				}
			}
			catch (Exception te)
			{
				NotifyError(te);
			}
		}

		private void DownloadProgressChanged(object o, DownloadProgressChangedEventArgs e)
		{
			downloadProgress = e;
			var total = e.TotalBytesToReceive;
			// TotalBytesToReceive is -1 when the server sends no length. In that case the last
			// progress value is kept. With a length, 250 of 1000 bytes gives 0.25.
			if (total <= 0)
			{
				return;
			}
			progress = (float)((double)e.BytesReceived / total);
		}

		private static void OnError(WebClientUtility instance)
		{
			// Completion first stops the watch, clears the request, marks the instance complete
			// and deregisters it. The promise is settled next, and disposal runs last if
			// disposeOnComplete is set.
			OnCompleting(instance);
			Promise.Reject(instance.promise, instance.error);
			OnComplete(instance);
		}

		private static void OnSuccess(WebClientUtility instance)
		{
			OnCompleting(instance);
			Promise.TryResolve(instance.promise, instance);
			OnComplete(instance);
		}

		private static void OnCompleting(WebClientUtility instance)
		{
			instance.watch.Stop();
			instance._activeRequest = null;
			instance.status = WebClientUtility.STATUS_COMPLETE;
			tracker.Remove(instance);
		}

		private static void OnComplete(WebClientUtility instance)
		{
			if (instance.disposeOnComplete)
			{
				instance.Dispose();
			}
		}

		private static bool _isCertificateInitialized;
		private static void InitializeSertification()
		{
			if (_isCertificateInitialized)
			{
				return;
			}
			// The callback is process-wide in ServicePointManager and stays installed for all
			// later HTTPS connections.
			System.Net.ServicePointManager.ServerCertificateValidationCallback = ServerCertificateValidation;
			_isCertificateInitialized = true;
		}

		public static bool ServerCertificateValidation(Object sender, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
		{
			// A certificate is accepted only when no SSL policy error was found.
			return errors == System.Net.Security.SslPolicyErrors.None;
		}

#region Requests

		/// <summary>
		/// Overriding GetWebRequest sends every request WebClient creates through SetupRequest. If
		/// the base creation throws, the error is logged and null is returned. If setup fails, the
		/// error is reported, but the request is still returned.
		/// </summary>
		protected sealed class WebClientWithTimeout : WebClient
		{
			public readonly WebClientUtility creator;

			public WebClientWithTimeout(WebClientUtility creator)
			{
				this.creator = creator;
			}

			protected override WebRequest GetWebRequest(Uri uri)
			{
				WebRequest request;
				try
				{
					request = base.GetWebRequest(uri);
				}
				catch (Exception te)
				{
					Console.Error.WriteLine("GetWebRequest.Error: " + te);
					return null;
				}
				try
				{
					creator.SetupRequest(request);
				}
				catch (Exception te)
				{
					Console.Error.WriteLine("Error while request setup!\n" + te);
					creator.NotifyError(te);
				}
				return request;
			}
		}

		private sealed class HttpRequestCreator : IWebRequestCreate
		{
			public static readonly WebClientUtility.HttpRequestCreator Default = new WebClientUtility.HttpRequestCreator();

			public WebRequest Create(Uri uri)
			{
				return WebRequest.CreateHttp(uri);
			}
		}

		/// <summary>
		/// reusable is 1 while handed out, so Dispose resets the instance and pools it. It is then
		/// set to 2, so further Dispose calls do nothing until Get sets it back to 1. Any other
		/// value disposes the instance for real.
		/// </summary>
		private sealed class WebClientUtilityOfCache : WebClientUtility
		{
			public byte reusable = 0;

			public override void Dispose()
			{
				switch (reusable)
				{
					case 1:
						Reset();
						cache.Push(this);
						reusable = 2;
						break;
					case 2:
						break;
					default:
						base.Dispose();
						break;
				}
			}
		}

#endregion

		private sealed class TimeoutTracker : RuntimeComponent, ILateUpdateComponent, IInitializeComponent
		{
			/// <summary>
			/// The registry compares by reference, so distinct instances are never merged. It is
			/// shared between the threads that call Submit and Remove and the late-update pass, and
			/// _sync guards it.
			/// </summary>
			private readonly HashSet<WebClientUtility> _registry;
			private readonly DynamicArray<WebClientUtility> _buffer;
			private readonly Object _sync = new Object();

			public TimeoutTracker() : base(false)
			{
				_buffer = new DynamicArray<WebClientUtility>();
				_registry = new HashSet<WebClientUtility>(ReferenceEquality<WebClientUtility>.Default);
			}

			public void Submit(WebClientUtility instance)
			{
				lock (_sync)
				{
					_registry.Add(instance);
				}
			}

			public void Remove(WebClientUtility instance)
			{
				lock (_sync)
				{
					_registry.Remove(instance);
				}

			}

			public void OnLateUpdate()
			{
				_buffer.size = 0;
				lock (_sync)
				{
					// The registry is copied into the buffer while the lock is held and walked
					// after it is released. Cancel reaches OnCompleting, which calls Remove and
					// takes the lock again.
					_buffer.AddRange(_registry);
				}
				for (int i = 0; i < _buffer.size; i++)
				{
					WebClientUtility ins = _buffer.array[i];
					// Each buffer slot is cleared as it is read, so the buffer keeps no instance
					// alive between passes.
					_buffer.array[i] = null;
					WebRequest request = ins._activeRequest;
					if (request == null)
					{
						continue;
					}
					// A request is given 500 ms of grace: with the default 2000 ms timeout, it is
					// forced to cancel once 2500 ms have passed.
					if (ins.watch.Milliseconds < request.Timeout + 500)
					{
						continue;
					}
					Remove(ins);
					ins.Cancel("Request have not exited by timeout so it was canceled forcibly!");
				}
			}
		}
	}
}

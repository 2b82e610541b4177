/*
 * Runs a background DLC update check as a process attached to the current Process. Each due tick,
 * and each resume after a pause, asks the DLC service to refresh the remote pack list, then
 * downloads mandatory packs behind a queued update popup and silent packs after that. The
 * fromLastCheck stopwatch is the shared state that spaces checks out; each check and each
 * CONFIG_SAVED event restarts it. Loading code uses separate entry points to fetch mandatory
 * updates, warn about low disk space and download packs with progress shown on the loading screen.
 */
using System;
using BRARIMEX;
using BRARIMEX.IO;
using Brineria;
using Brineria.UI;
using Brineria.Data;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.Collections;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using Brineria.Game.UI.Dlc;
using Brineria.Game.UI.uGUI.Windows;
using Project.Game.DLC;
using Project.Game.Services;
using Common.Logging;
using UnityEngine;
using DlcPatchesCollection = System.Collections.Generic.IList<Brineria.Game.DLC.DlcPackInfo>;

namespace Brineria.Game.DLC {
	public class DlcController : TinyDisposableObject, IApplicationContextAware, IInjectable, IExtension, IInitializingService, IProcess, IService {
		
		/// <summary>
		/// Minimum gap between periodic checks made from Tick, in the tick units that
		/// TimeUnit.Ticks produces.
		/// </summary>
		protected static readonly long UPDATE_INTERVAL = TimeUnit.Ticks(2, TimeUnitType.Minutes);
		/// <summary>
		/// Shorter gap used on resume: coming back from a pause at least one minute after the last
		/// check starts a new one.
		/// </summary>
		protected static readonly long UNPAUSE_INTERVAL = TimeUnit.Ticks(1, TimeUnitType.Minutes);


		
		protected Process process;
		protected Runtime runtime;
		/// <summary>
		/// Measures time since the last check or config save; CheckForUpdates and
		/// OnCofigurationUpdated restart it.
		/// </summary>
		protected NativeStopwatch fromLastCheck;
		protected DlcService dlcService;
		protected INativeActivity nativeActivity;
		protected LoadingController loadingController;
		/// <summary>
		/// Both lazy UI services get their context through the ApplicationContext setter, which
		/// must happen before their Service is read.
		/// </summary>
		protected LazyService<DlcUpdatePopup> lazyUpdateUI;
		protected LazyService<InfoDialogWindow> lazyDialogUI;
		
		
		#region ApplicationContextAware

		/// <summary>
		/// Passes the application context to both lazy UI services so their Service properties can
		/// resolve windows.
		/// </summary>
		public IApplicationContext ApplicationContext {
			set {
				lazyUpdateUI.Context = value;
				lazyDialogUI.Context = value;
			}
		}

		#endregion

		
		#region IInjectable

		public void Inject(IContext context) {
			context.AutoWire(ref dlcService);
			context.AutoWire(ref runtime);
			context.AutoWire(ref nativeActivity);
			context.AutoWire(ref loadingController);
		}

		#endregion


		#region IExtension

		public void Extend(IContext context) {
			// A saved DLC packs config counts as a fresh check, so it restarts the stopwatch and
			// delays the next periodic check.
			context.Tie<DlcPacksFile>(DlcEvent.CONFIG_SAVED, OnCofigurationUpdated);
			// Resume handling hangs off the runtime's pause callback, so runtime must already be
			// wired by Inject when Extend runs.
			runtime.OnPause += OnApplicationPause;
		}

		#endregion


		#region IInitializingService

		public void AfterPropertiesSet(IContext context) {
			// Outside play mode the controller is not attached to the process, so Tick is not
			// driven from here.
			if (!Application.isPlaying) { return; }

			process = Process.Current;
			// Registers this IProcess with the current Process; Dispose detaches it again.
			process.AttachProcess(this);
		}

		#endregion


		#region IProcess

		public void Tick() {
			// Compare returning >= 0 means at least two minutes have passed since the stopwatch
			// was last restarted; before the first check it has not been started, and the first
			// tick checks.
			if (!fromLastCheck.Active || fromLastCheck.Compare(UPDATE_INTERVAL) >= 0) {
				CheckForUpdates();
			}
		}

		#endregion


		#region Process flow

		/// <summary>
		/// Starts a mandatory download through the options-only service overload, with no popup or
		/// progress hookup.
		/// </summary>
		public IFuture FetchMandatoryUpdates() {
			DlcDownloadOptions options = new DlcDownloadOptions {
				downloadType = DlcDownloadType.Mandatory
			};
			return dlcService.DownloadPacks(options);
		}

		public void CheckForUpdates() {
			// Restarting before the refresh starts means the next Tick waits the full interval,
			// however the refresh ends.
			fromLastCheck.Restart();

			// Tap attaches OnConfigRefreshComplete to the refresh future; that handler decides
			// what gets downloaded.
			Promise.Tap(
				dlcService.RefreshRemote(true),
				OnConfigRefreshComplete
			);
		}

		public IFuture CheckFreeSpace() {
			long space = GetAvailableSpace(Application.persistentDataPath);
			// GetAvailableSpace returns -1 when the native activity is missing or throws, and the
			// warning is skipped rather than blocking.
			if (space < 0) {
				return Promise.Resolve();
			}

			/*
			 * Show a critical error popup when less than 200MB of free space is available.
			 */
			if (space < 200L * 1024 * 1024) {
				// The threshold is 200 * 1024 * 1024 = 209,715,200 bytes; this future resolves
				// only when the player presses OK.
				return Promise.Create((resolve, reject) => {
					var window = lazyDialogUI.Service;
					// The dialog is taken over only when it has no owner or already belongs to
					// this controller.
					if (window.HasOwner() && !window.HasOwner(this)) { return; }

					// Clear resets the shared dialog before it is filled again for this message.
					window.Clear();
					window.SetOwner(this);

					window.SetTexts(
						GameLang.GAME_CRITICAL_ERROR_TITLE,
						GameLang.GAME_ERROR_LOW_SPACE
					);
					window.SetButton(
						ButtonType.Orange,
						GameLang.BUTTON_OK,
						() => {
							// Closing before resolve means code waiting on the future continues
							// with the dialog already gone.
							window.Close(true);
							resolve();
						}
					);

					window.Open(true);
				});
			}



			return Promise.Resolve();
		}
		
		/// <summary>
		/// Downloads the config's packs and reports progress on the loading screen for this
		/// sequence and phase; resolves at once when nothing needs downloading.
		/// </summary>
		public IFuture DownloadPacksUI(DlcPacksFile dlcPacksFile, DlcDownloadOptions options, LoadingSequence sequence, int phase) {
			if (!dlcService.HasPacksToDownload(dlcPacksFile, options)) {
				return Promise.Resolve();
			}

			// A new progress object replaces any the caller put on options, so only the handler
			// below receives events.
			options.progress = new DlcDownloadProgress();

			options.progress.downloadProgressChanged += e => {
				var text = loadingController.ResolveInfoText(sequence.sequenceID, phase);
				// Fraction of bytes received, with a guard for an unknown total: 5,242,880 of
				// 10,485,760 bytes gives 0.5, and a total of 0 gives 0.0.
				var progress = e.totalBytesToReceive > 0
					? (double)e.bytesReceived / (double)e.totalBytesToReceive
					: 0.0;

				// Appends the byte counts to the phase text, then reports both the text and the
				// fraction for this sequence.
				text += " " + loadingController.GetProgressText((float)progress, e.bytesReceived, e.totalBytesToReceive);

				loadingController.ReportProgress(sequence.sequenceID, text, (float)progress);
			};

			return dlcService.DownloadPacks(dlcPacksFile, options);
		}

		/// <summary>
		/// Starts the download of the selected packs; for mandatory downloads it also queues the
		/// update popup and keeps it in step with progress.
		/// </summary>
		protected IFuture DownloadPacks(
			DlcPacksFile config, DlcPatchesCollection packs, DlcDownloadOptions options
		) {
			// Holds the latest progress event seen before the popup opens, so the popup can start
			// from the current values rather than zero.
			DownloadProgressEvent progressEvent = default(DownloadProgressEvent);
			
			
			bool showUi = options.downloadType == DlcDownloadType.Mandatory;


			// A progress object supplied by the caller is reused; only when none exists is one
			// created whose listener records the last event.
			if (showUi && options.progress == null) {
				options.progress = new DlcDownloadProgress();
				options.progress.downloadProgressChanged += e => {
					progressEvent = e;
				};
			}


			
			// The download starts before the popup is queued, so progress can arrive before the
			// popup is visible.
			var downloadFuture = dlcService.DownloadPacks(config, packs, options);

			if (showUi) {
				var popup = lazyUpdateUI.Service;
				var queueObject = new GameQueueObject {
					Priority = -10000,
					Func = x => {
						popup.SetVisible(true);
						popup.ReportDownloadProgress(progressEvent.bytesReceived, progressEvent.totalBytesToReceive);

						options.progress.downloadProgressChanged += e => {
							popup.ReportDownloadProgress(e.bytesReceived, e.totalBytesToReceive);
						};
					}
				};

				Brineria.UI.WindowSystem.Mono.Queue.Enqueue(queueObject);
				
				// Once the download settles, the queue entry is completed so the window queue can
				// move on, and the popup is closed.
				downloadFuture.Always(queueObject.Complete);
				downloadFuture.Always(() => {
					popup.Close(true);
				});
			}

			return downloadFuture;
		}

		#endregion


		#region Helpers

		/**
		 * Returns the number of free bytes on the file system and -1 on error.
		 */
		private long GetAvailableSpace(string path) {
			// A missing native activity yields -1, which CheckFreeSpace treats as unknown space.
			if (nativeActivity == null) {
				return -1;
			}

			try {
				return nativeActivity.GetAvailableSpace(path);
			}
			catch(Exception e) {
				Log.Exception(e);
				return -1;
			}
		}


		/// <summary>
		/// Called after a remote refresh: selects mandatory packs from LatestPacks and downloads
		/// them first, then chains any silent download after that future.
		/// </summary>
		private void OnConfigRefreshComplete() {
			var packs = dlcService.LatestPacks;
			
			
			
			// Starts as an already-resolved future so silent packs can still be chained when there
			// is no mandatory download.
			IFuture mandatoryDownloadFuture = Promise.Resolve();

			// Pooled array taken with Get; the finally block returns it through Dispose even if
			// selection or the download start throws.
			DynamicArray<DlcPackInfo> mandatoryPacks = DynamicArray<DlcPackInfo>.Get();
			try {
				DlcDownloadOptions options = new DlcDownloadOptions {
					downloadType = DlcDownloadType.Mandatory
				};
				
				dlcService.SelectPacksToDownload(packs, options, mandatoryPacks);
				// When no mandatory pack is selected nothing starts, and the resolved future stays
				// in place.
				if (mandatoryPacks.size > 0) {
					mandatoryDownloadFuture = DownloadPacks(packs, mandatoryPacks, options);
				}
			}
			finally {
				mandatoryPacks.Dispose();
			}


			/*
			 * If update contains silent packs we should download it after mandatory download.
			 */
			var silentOptions = new DlcDownloadOptions {
				downloadType = DlcDownloadType.Silent
			};
			if (dlcService.HasPacksToDownload(packs, silentOptions)) {
				// The silent download uses the options-only overload, and its future is not kept.
				Promise.Tap(mandatoryDownloadFuture, () => { dlcService.DownloadPacks(silentOptions); });
			}
		}
		
		#endregion


		#region Events
		

		private void OnCofigurationUpdated(DlcPacksFile packs) {
			fromLastCheck.Restart();
		}
		
		
		/// <summary>
		/// Only resume is handled; the pause itself does nothing.
		/// </summary>
		private void OnApplicationPause(bool pause) {
			if (pause) {
				return;
			}

			// Example: resuming 90 seconds after the last check passes the one-minute gate and
			// checks now, instead of waiting for the two-minute tick interval.
			if (fromLastCheck.Compare(UNPAUSE_INTERVAL) >= 0) {
				CheckForUpdates();
			}
		}

		#endregion


		#region TinyDisposableObject

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
			if (!disposing) {
				return;
			}

			// Detaching only on managed disposal removes this object from the process so Tick is
			// no longer driven by it.
			if (process != null) { process.DetachProcess(this); }
			process = null;
		}
	
		#endregion
	}
} // namespace Brineria.Game.DLC

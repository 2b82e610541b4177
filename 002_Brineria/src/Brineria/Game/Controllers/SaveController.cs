/*
 * Decides when a serialized game save is also uploaded to a remote endpoint, and performs that
 * upload. Game transfers, slot purchases and forced contracts ask for local saves with a priority.
 * Level-ups, player switches and payments set a flag, so the next SAVE_SERIALIZED result is
 * uploaded. Other uploads are throttled to one per 15 minutes through the player's
 * saveSentUnixTime. SaveToNetwork gzips the text and builds a query URL from cached player prefs
 * and the game version. It posts on the next tick, and lastNetworkSave tracks the latest status.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using Brineria.Game.Events;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.IO;
using static BRARIMEX.Process;
using BRARIMEX.Runtime.Serialization;
using Project.Game.Configuration;

namespace Brineria.Game.Controllers
{
	/// <summary>
	/// Triggers game saves and uploads them to the network.
	/// </summary>
	public class SaveController : PlayerAwareService
	{
		/*
		 * ------------------------------------------------------
		 * NETWORK
		 * ------------------------------------------------------
		 */
		
		public struct NetworkSaveState
		{
			public System.DateTime time;
			/// <summary>
			/// Holds the current status: the string Sending, the exception caught while preparing,
			/// the request error, or the response text.
			/// </summary>
			public object info;
			public string saveText;
			/// <summary>
			/// Compressed byte count, or 0 when preparing the upload failed.
			/// </summary>
			public int size;
			
			public NetworkSaveState(object info, int size, string saveText)
			{
				this.info = info;
				this.size = size;
				this.saveText = saveText;

				this.time = System.DateTime.Now;
			}
			
			/// <summary>
			/// Returns a modified copy, since the struct is a value type; size and saveText carry
			/// over, while info and time change.
			/// </summary>
			public NetworkSaveState WithInfo(object value)
			{
				NetworkSaveState state = this;

				state.info = value;
				state.time = System.DateTime.Now;

				return state;
			}
		}

		/// <summary>
		/// These are refreshed from the player on each upload or switch, so an upload made with no
		/// player still sends the last known ID, level and payment count.
		/// </summary>
		protected readonly PlayerPref<string> prefsUserID = "project.save.user.id";
		protected readonly PlayerPref<int> prefsUserLevel = "project.save.user.level";
		protected readonly PlayerPref<int> prefsUserPays = "project.save.user.pays";
		
		/// <summary>
		/// Set by level-up, player switch and payment transfers. The next serialized save outside
		/// QA-or-lower environments consumes it and uploads regardless of the 15-minute throttle.
		/// </summary>
		protected bool scheduleSaveToNetwork;
		
		protected SwrveService swrveService;
		protected GameSaveService saveService;

        protected NetworkSaveState lastNetworkSave;

        public NetworkSaveState LastNetworkSave
        {
            get { return this.lastNetworkSave; }
        }

		protected readonly System.Action<SavePostInfo> doPostSave;
		protected readonly System.Action<UnityWebRequestUtility> onSaveSentSuccess;
		
		/// <summary>
		/// Method groups become delegates once here, so each NextTick and Tap call reuses the same
		/// instance.
		/// </summary>
		public SaveController() : base()
		{
			this.doPostSave = this.PostSave;
			this.onSaveSentSuccess = this.SaveSentSuccess;
		}
		
		public override void Inject(IContext context)
		{
			base.Inject(context);

			context.AutoWire(ref this.saveService);
			context.AutoWire(ref this.swrveService);
		}
					
		public override void InjectEvents(IEventDispatcher dispatcher)
		{
			base.InjectEvents(dispatcher);
			
			dispatcher.TieRef(GameTransferLink.SUCCESS, this.OnGameTransfer).Priority(int.MinValue).Subscribe();
			dispatcher.TieRef(ContractSlotEvent.BUY, this.OnUnlockSlot).Priority(int.MinValue).Subscribe();
			dispatcher.TieRef<GameContract>(GameContract.FORCE_COMPLETE, this.OnForceContract).Priority(int.MinValue).Subscribe();

			dispatcher.TieRef(Player.LEVEL_UP, this.ScheduleSaveToNetwork).Priority(int.MinValue).Subscribe();
			
			dispatcher.Tie<GameSavePriority, string>(GameSaveEvent.SAVE_SERIALIZED, this.OnSaveSerialzied);
			dispatcher.Tie<string>(GameSaveEvent.SAVE_BROKEN, this.OnBrokenSave);
		}
		
		private void ScheduleSaveToNetwork()
		{
			this.scheduleSaveToNetwork = true;
		}
		
		protected override void OnPlayerSwitch(Player value)
		{
			this.ScheduleSaveToNetwork();
			
			if (value != null)
			{
				this.UpdatePrefs(value);
			}

			base.OnPlayerSwitch(value);
		}
		
		/// <summary>
		/// A transfer on another player's subject is logged and ignored; a default subject is
		/// logged but still handled.
		/// </summary>
		private void OnGameTransfer(GameTransferLink transferLink)
		{
			if(!transferLink.IsPlayerSubject)
				return;

			if (transferLink.subject.IsDefault)
			{
				UnityEngine.Debug.LogError("WARNING! avoid transfers with empty subject! " + transferLink);
			}
			else if (!this.player.IsSubjectOf(transferLink))
			{
				UnityEngine.Debug.LogError("WARNING! Non-main player subject detected! " + transferLink);
				return;
			}

			GameTransfer transfer = transferLink.transfer;

			// A payment also forces the next serialized save to upload, on top of the
			// High-priority save requested below.
			if (transfer.genesis == GameTransferGenesis.Payment)
			{
				this.ScheduleSaveToNetwork();
			}

			// Genesis values not listed here request no save.
			switch (transfer.genesis)
			{
				case GameTransferGenesis.Game:

					GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.Normal);
					break;

				case GameTransferGenesis.Bank:
				case GameTransferGenesis.Payment:
				case GameTransferGenesis.Compensation:

					GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.High);
					break;
			}
		}

		private void OnUnlockSlot()
		{
			GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.High);
		}

		private void OnForceContract(GameContract contract)
		{
			GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.Normal);
		}

		/// <summary>
		/// A broken save is uploaded at once with status broken, skipping the environment check and
		/// the throttle.
		/// </summary>
		private void OnBrokenSave(string save)
		{
			this.SaveToNetwork(save, "broken");
		}

		private void OnSaveSerialzied(GameSavePriority priority, string data)
		{
			var env = GameEnv.DeployEnv;

			// QA and any environment ordered below it never upload; the scheduled flag stays set
			// in that case.
			if (env <= DeployEnvironment.QA)
			{
				return;
			}

			var scheduled = this.scheduleSaveToNetwork;

			if (!scheduled)
			{
				var playerMisc = this.player == null ? null : this.player.misc;

				if (playerMisc != null)
				{
					// Example: if the last upload was at T, a save at T+10 min is skipped and one
					// at T+15 min or later is sent.
					var sent = BRARIMEX.TimeUtils.UnixTime;
					var recent = playerMisc.saveSentUnixTime + System.TimeSpan.FromMinutes(15);

                    scheduled = (sent >= recent);
				}
			}

			// The flag is cleared whether or not the upload happens, so one schedule covers
			// exactly one serialized save.
			this.scheduleSaveToNetwork = false;
			
			if (scheduled)
			{
				this.SaveToNetwork(data, null);
			}
		}

		private void UpdatePrefs(Player player)
		{
			var userID = player.OfflineID;
			var userLevel = player.Level;
			var userPays = player.vault.history.payments.Count;

			this.prefsUserID.SetValue(userID);
			this.prefsUserPays.SetValue(userPays);
			this.prefsUserLevel.SetValue(userLevel);
		}

		public void SaveToNetwork(string data, string status)
		{
			try
			{
                byte[] compressed;

                // The gzip stream is disposed before ToArray so its trailer is written;
                // MemoryStream.ToArray still works after the stream is closed.
                using (var stream = new MemoryStream())
                {
                    using (var gzip = new GZipOutputStream(stream))
                    {
                        FileUtils.Write(data, gzip, Encoding.UTF8);
                    }

                    compressed = stream.ToArray();
                }

				string url;

				var swrveID = this.swrveService.UserID;
				var version = GameInfo.Version;
				var env = GameEnv.DeployEnv;
				var platform = GameEnv.ApplicationPlatform;

				if (this.player != null)
				{
					this.UpdatePrefs(this.player);

					if (this.player.misc != null)
					{
						// The time is stamped before the post is queued, so the throttle counts
						// from the attempt, not from a successful upload.
						this.player.misc.saveSentUnixTime = BRARIMEX.TimeUtils.UnixTime;
					}
				}

				// Values are read back from prefs so that, with no current player, the values
				// stored earlier are used.
				var userID = this.prefsUserID.GetValue();
				var userLevel = this.prefsUserLevel.GetValue();
				var userPays = this.prefsUserPays.GetValue();

				// The four version parts are written into a writer, which is passed as the v
				// parameter value.
				using (MemoryWriter writer = MemoryWriter.Get())
				{
					writer.Write(version.major);
					writer.Write(version.minor);
					writer.Write(version.build);
					writer.Write(version.revision);

				    url = GetSavePostUrl(
				        userID,
				        swrveID,
				        writer,
				        env.ToString(),
				        platform,
				        status,
				        userLevel,
				        userPays > 0
				    );
				}

				// The request starts on the next tick, but lastNetworkSave shows Sending right
				// away.
				Process.Main.NextTick(doPostSave, new SavePostInfo(url, compressed));
				
				var saveState = new NetworkSaveState("Sending", compressed.Length, data);
				this.NotifyNetworkSaveState(saveState);
			}
			catch (System.Exception exception)
			{
				Log.Exception(exception, null);

				var saveState = new NetworkSaveState(exception, 0, data);
				this.NotifyNetworkSaveState(saveState);
			}
		}
		
		protected struct SavePostInfo
		{
			public readonly string url;
			public readonly byte[] data;
			
			public SavePostInfo(string url, byte[] data)
			{
				this.url = url;
				this.data = data;
			}
		}

		/// <summary>
		/// On success, info becomes the response text; on failure, it becomes the error. Both keep
		/// the size and saveText that lastNetworkSave holds when the request completes.
		/// </summary>
		private void PostSave(SavePostInfo info)
		{
			var request = UnityWebRequestUtility.Get();

			request.disposeOnComplete = true;
			request.RequestHeaders["Content-Type"] = "application/octet-stream";

			request.Post(info.url, info.data);
			var then = request.Then();
			
			then.Tap(this.onSaveSentSuccess);

			then.Catch(
				error =>
				{
					var state = this.lastNetworkSave.WithInfo(error);
					this.NotifyNetworkSaveState(state);
				}
			);
		}

	    private void NotifyNetworkSaveState(NetworkSaveState state)
	    {
            this.lastNetworkSave = state;
	    }

		private void SaveSentSuccess(UnityWebRequestUtility request)
		{
			var saveState = this.lastNetworkSave.WithInfo(request.Text);
			this.NotifyNetworkSaveState(saveState);
		}

		private static string GetSavePostUrl(object userID, object swrveID, object version, object env, string platform, string status, int level, bool pays)
		{
			using(var writer = MemoryWriter.Get())
			{
				var query = new QueryBuilder(writer, "https://saves.example/prod");

				query.Param("oui", userID);
				// A null ID is replaced by a fixed placeholder, so the parameter is always
				// present.
				query.Param("swrveid", swrveID ?? "0000000000000");
				query.Param("v", version);
				query.Param("env", env);
				query.Param("level", level);
				// True once the cached payment count is above 0.
				query.Param("pays", pays);
				query.Param("platform", platform);
				query.Param("status", status);

				// The writer's buffer and size are escaped in place before being turned into the
				// URL string.
				WebUtility.Escape(ref writer.data, ref writer.size);

				return writer.ToString();
			}
		}
	}
}

/*
 * Applies downloaded DLC packs as configuration patches, but only after the initial configuration
 * completes: downloads that arrive earlier wait on a future resolved by
 * INITIAL_CONFIGURATION_COMPLETE. A set of cache URIs makes each pack patch at most once. Packs
 * reported as applied elsewhere are added to the set, so they are not patched again.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;
using BRARIMEX.ServiceLocation;
using BRARIMEX;
using Brineria;
using Brineria.Game.Config;
using Brineria.Game.DLC;
using Brineria.IO;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.Jobs;
using Project.Game.DLC;


namespace Project.Game.Configuration {
	public class ConfigurationController : IApplicationContextAware, IExtension, IService {
		public IApplicationContext ApplicationContext { private get; set; }

		protected readonly BRARIMEX.Future initialConfiguration;
		protected readonly HashSet<CacheUri> appliedPacks;
		
		public ConfigurationController() {
			this.initialConfiguration = Promise.Create();
			this.appliedPacks = new HashSet<CacheUri>(CacheUriEquality.Default);
		}

		public void Extend(IContext context) {
			context.Tie<DlcPackInfo>(DlcEvent.PACK_DOWNLOAD_DONE, OnPackDownloaded);
			context.Tie<DlcPackInfo>(DlcEvent.PACK_APPLIED, OnPackApplied);
			context.Tie(ConfigurationEvent.INITIAL_CONFIGURATION_COMPLETE, OnInitialConfigurationComplete);
		}
		
		protected bool ApplyPatch(DlcPackInfo info) {
			CacheUri uri = info.GetCacheUri();
			// A pack whose cache URI is already in the set returns false without patching.
			if (!appliedPacks.Add(uri))
				return false;
			
			ConfigurationFlow flow = ApplicationContext.GetObject< ConfigurationFlow >();
			// Patch failures are caught and dropped; the URI stays in the set, so a failed pack is
			// not retried.
			Promise.Catch(
				flow.PatchConfiguration(info, true), 
				(_) => { });
			return true;
		}

		private void OnInitialConfigurationComplete() {
			initialConfiguration.Resolve();
		}
		
		private void OnPackDownloaded(DlcPackInfo info) {
			Promise.Tap(initialConfiguration, () => {
				ApplyPatch(info);
			});
		}
		
		private void OnPackApplied(DlcPackInfo info) {
			CacheUri uri = info.GetCacheUri();
			appliedPacks.Add(uri);
		}
	}

	public class ConfigurationEvent {
		static readonly IEventScope events = EventScopeFactory.OfType(typeof(ConfigurationEvent), null);
		/// <summary>
		/// Emitted to release the downloaded packs held back in ConfigurationController.
		/// </summary>
		public static readonly EventTemplate INITIAL_CONFIGURATION_COMPLETE = events.Require("INITIAL_CONFIGURATION_COMPLETE");
		
	}
}

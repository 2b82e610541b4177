using System;
using System.Collections.Generic;

using UnityEngine.Assertions;

using Brineria.IO;
using Brineria.MVCS;
using Brineria.Data;
using Brineria.ResourceSystem;
using Brineria.Game.ResourceSystem;
using Brineria.Game.DLC;
using Brineria.Game.Config;

using BRARIMEX;
using BRARIMEX.Collections;


namespace Project.Game.Configuration {
	public class ContentConfigService : IInjectable, IInitializingService {

		/// <summary>
		/// Each entry ties a config ID to the XML filename looked up in packs and to the
		/// XmlDataConfig field used as its text data source. Entries marked optional may be absent
		/// without failing the load. Filenames are matched as written, including their
		/// capitalisation.
		/// </summary>
		public static readonly ContentConfigMap ConfigMap = new ContentConfigMap() {
			new ConfigInfo(ContentConfigID.Decors) { filename = "decors", source = x => x.decors },
			new ConfigInfo(ContentConfigID.Buildings) { filename = "buildings", source = x => x.buildings },
			new ConfigInfo(ContentConfigID.BuildingModules) { filename = "buildingModules", source = x => x.modules },
			new ConfigInfo(ContentConfigID.Collections) { filename = "collections", source = x => x.collections },
			new ConfigInfo(ContentConfigID.DynamicConfig) { filename = "dynamicConfig", source = x => x.dynamicConfig },
			new ConfigInfo(ContentConfigID.Contracts) { filename = "contracts", source = x => x.contracts, optional = true },
			new ConfigInfo(ContentConfigID.InteractionWaypoints) { filename = "interactionWaypoints", source = x => x.interactionWaypoints },
			new ConfigInfo(ContentConfigID.Effects) { filename = "effects", source = x => x.effects, optional = true },
			new ConfigInfo(ContentConfigID.CameraSettings) { filename = "cameraSettings", source = x => x.cameraSettings },
			new ConfigInfo(ContentConfigID.Language) { filename = "lang", source = x => x.language },
			new ConfigInfo(ContentConfigID.Quests) { filename = "quests", source = x => x.quests },
			new ConfigInfo(ContentConfigID.Achievements) { filename = "achievements", source = x => x.achievements },
			new ConfigInfo(ContentConfigID.PeopleIcons) { filename = "peopleIcons", source = x => x.peopleIcons },
			new ConfigInfo(ContentConfigID.PeopleItems) { filename = "peopleItems", source = x => x.peopleItems },
			new ConfigInfo(ContentConfigID.Vehicles) { filename = "vehicles", source = x => x.vehicles },
			new ConfigInfo(ContentConfigID.VehicleCategories) { filename = "vehicleCategories", source = x => x.vehicleCategories },
			new ConfigInfo(ContentConfigID.OutfitTextures) { filename = "outfitTextures", source = x => x.outfitTextures },
			new ConfigInfo(ContentConfigID.OutfitEntities) { filename = "OutfitEntities", source = x => x.npcOutfits },
			new ConfigInfo(ContentConfigID.NpcEntities) { filename = "npcEntities", source = x => x.npcEntities },
			new ConfigInfo(ContentConfigID.Cities) { filename = "cities", source = x => x.cities },
			new ConfigInfo(ContentConfigID.Interactions) { filename = "interactions", source = x => x.interactions },
			new ConfigInfo(ContentConfigID.Jobs) { filename = "jobs", source = x => x.jobs },
			new ConfigInfo(ContentConfigID.Eras) { filename = "eras", source = x => x.eras, optional = true },
			new ConfigInfo(ContentConfigID.ConstructionSites) { filename = "ConstructionSites", source = x => x.constructionSites },
			new ConfigInfo(ContentConfigID.Tools) { filename = "tools", source = x => x.tools },
			new ConfigInfo(ContentConfigID.Pets) { filename = "pets", source = x => x.pets },
			new ConfigInfo(ContentConfigID.Items) { filename = "itemsConfig", source = x => x.itemsConfig },
			new ConfigInfo(ContentConfigID.LevelUp) { filename = "levelUpConfig", source = x => x.levelUpConfig },
			new ConfigInfo(ContentConfigID.Storages) { filename = "storageConfig", source = x => x.storagesConfig },
			new ConfigInfo(ContentConfigID.Chests) { filename = "chests", source = x => x.chests },
			new ConfigInfo(ContentConfigID.Traders) { filename = "traders", source = x => x.traders },
			new ConfigInfo(ContentConfigID.Dialogs) { filename = "dialogs", source = x => x.dialogs },
			new ConfigInfo(ContentConfigID.VillageTrades) { filename = "villageTradesConfig", source = x => x.villageTradesConfig },
			new ConfigInfo(ContentConfigID.DynamicConfig2) { filename = "DynamicConfig2", source = x => x.dynamicConfig2 },
			new ConfigInfo(ContentConfigID.Offers) { filename = "offers", source = x => x.offers },
			new ConfigInfo(ContentConfigID.WorldTrades) { filename = "worldTradesConfig", source = x => x.worldTradesConfig },
			new ConfigInfo(ContentConfigID.Routes) { filename = "routes", source = x => x.routes },
			new ConfigInfo(ContentConfigID.Challenges) { filename = "challenges", source = x => x.challengesConfig },
			new ConfigInfo(ContentConfigID.VisitTraders) { filename = "visitTradersConfig", source = x => x.visitTradersConfig },
			new ConfigInfo(ContentConfigID.ChestsConfig) { filename = "chestsConfig", source = x => x.chestsConfig },
			new ConfigInfo(ContentConfigID.WildLife) { filename = "wildLifeConfig", source = x => x.wildLifeConfig },
			new ConfigInfo(ContentConfigID.Bank) { filename = "bankConfig", source = x => x.bankConfig },
			new ConfigInfo(ContentConfigID.Flow) { filename = "flows", source = x => x.flowConfig },
			new ConfigInfo(ContentConfigID.Discounts) { filename = "discounts", source = x => x.discounts, optional = true },
		};

		//
		// Instance
		//
		protected DlcService dlcService;
		protected CultureService cultureService;
		protected DlcVersionFlow versionFlow;

		protected XmlDataConfig xmlDataConfig;

		protected readonly EventDispatchQueue configEventQueue;

		//
		// Public
		//
		public ContentConfigService() {
			// Created in the constructor so events can be queued by configuration flows before
			// they are flushed to a dispatcher.
			configEventQueue = new EventDispatchQueue();
		}

		public void Inject(IContext context) {
			context.AutoWire(ref dlcService);
			context.AutoWire(ref versionFlow);
			context.AutoWire(ref cultureService);
		}
		public void AfterPropertiesSet(IContext context) {
			// Loaded after injection so the map's text data sources can be resolved from it.
			xmlDataConfig = ConfigFile<XmlDataConfig>.SafeLoad();
		}

		/// <summary>
		/// An ID with no mapping counts as optional, so a missing entry never blocks loading.
		/// </summary>
		public bool IsOptional(ContentConfigID configID) {
			ConfigInfo info;
			if( !ConfigMap.GetInfo(configID, out info) ) {
				return true;
			}

			return info.optional;
		}

		/// <summary>
		/// With no dispatcher given, queued events go to the application dispatcher.
		/// </summary>
		public void FlushEvents(IEventDispatcher dispatcher = null) {
			configEventQueue.Flush(dispatcher ?? Domain.App);
		}

		[Obsolete("", true)]
		public IFuture<string> GetXml(ContentConfigID configID, ConfigSourceType sourceType, bool async) {
			ConfigInfo config;
			if( !ConfigMap.GetInfo(configID, out config) ) {
				return Promise.Reject<string>("Can't find mapping for config type: " + configID);
			}

			TextDataSource textRef;
			ConfigMap.GetTextDataSource(configID, xmlDataConfig, out textRef);

			// Order of precedence: the caller's source type, then the player's source type from
			// XmlDataConfig, then the source declared by the text data source, and finally Local.
			if( sourceType == ConfigSourceType.Default ) {
				sourceType = XmlDataConfig.PlayerSourceType;
			}
			if( sourceType == ConfigSourceType.Default && textRef != null ) {
				sourceType = textRef.Source;
			}

			if( sourceType == ConfigSourceType.Remote && textRef != null ) {
				if( async ) {
					// A remote load still pending is chained to fall back to the local copy if it
					// fails. One already rejected falls through to the local path below.
					var loadFuture = textRef.LoadAsyncBySourceType(ConfigSourceType.Remote, false, 3000);
					if( Promise.IsPending(loadFuture) ) {
						return loadFuture.CatchThen(e => GetLocalXml(configID));
					}
					if( Promise.IsResolved(loadFuture) ) {
						return loadFuture;
					}
				} else {
					// The blocking load returns null on failure, which drops through to the local
					// fallback.
					string remoteText = textRef.LoadBySourceType(ConfigSourceType.Remote, 3000);
					if( remoteText != null ) {
						return Promise.Resolve(remoteText);
					}
				}

				//  remote fallback
				sourceType = ConfigSourceType.Local;
			}

			if( sourceType == ConfigSourceType.Default ) {
				sourceType = ConfigSourceType.Local;
			}

			if( sourceType == ConfigSourceType.Local ) {
				string localText = GetLocalXml(configID);
				if( localText != null ) {
					return Promise.Resolve(localText);
				}
			}

			return Promise.Reject<string>("Unable to load configuration from any source! " + configID);
		}

		/// <summary>
		/// Reads one configuration file straight from a pack that is already loaded. The returned
		/// future is always settled: it is resolved with the text, or rejected when the pack is
		/// null, the ID has no mapping, or the file is missing.
		/// </summary>
		public IFuture<string> GetXmlPatches(ContentConfigID configID, BinaryPack pack, string packname, string xmlFileNameOverride, int userGroup) {
			if( pack == null) {
				return Promise.Reject<string>("Already pack is null: " + packname);
			}

			ConfigInfo info;
			if( !ConfigMap.GetInfo(configID, out info) ) {
				return Promise.Reject<string>("Unable to load configuration from any source! " + configID);
			}

			// userGroup 1 reads from the "_XML_ALT_" folder and every other value from "_XML_".
			// Only an empty override falls back to the mapped filename; a null override is used as
			// given.
			AssetUri uri = new AssetUri(userGroup == 1 ? "_XML_ALT_" : "_XML_", xmlFileNameOverride == string.Empty ? info.filename : xmlFileNameOverride, "xml");

			string data = pack.GetText(uri);

			if( data != null ) {
				return Promise.Resolve(data);
			}

			return Promise.Reject<string>("Unable to load configuration from any source! " + configID);
		}

		/// <summary>
		/// Search for the given filename in the most recent XML file among DLC pack and embedded pack caches
		/// </summary>
		/// <param name="filename">The name of the XML file to search for without directory and extension, as set in ResourceCache</param>
		/// <returns>A string containing the content of the searched XML file</returns>
		[Obsolete("Use configuration flow", true)]
		public string GetXmlFileOfPack(string filename) {
			// Looks across both the downloaded DLC cache and the embedded packs, and returns the
			// newest pack that holds the file.
			DlcPacksFile dlcRef = dlcService.DlcPacks.Index;
			DlcPacksFile embeddedRef = dlcService.EmbeddedPacks.Index;

			using( DynamicArray<DlcPackInfo> packs = DynamicArray<DlcPackInfo>.Get() )
			using( DynamicArray<DlcPackInfo> dlcPacks = DynamicArray<DlcPackInfo>.Get() )
			using( DynamicArray<DlcPackInfo> embeddedPacks = DynamicArray<DlcPackInfo>.Get() ) {
				//  fetch the packs containing XMLs from the two caches
				GetPacksOfType(dlcRef, "xml", null, dlcPacks);
				GetPacksOfType(embeddedRef, "xml", null, embeddedPacks);

				//  join the arrays and sort by timestamp
				packs.AddRange(embeddedPacks);
				packs.AddRange(dlcPacks);
				packs.Sort(DlcPackInfoByUnixTime.Default);

				//  iterate through the sorted packs and return the first one
				//  not null and containing the searched XML
				for( int i = packs.size - 1; i >= 0; 
					--i ) {
					DlcPackInfo info = packs.array[i];
					// An embedded pack is read through the embedded cache and any other pack
					// through the DLC cache, so the lookup must match the list the pack came from.
					bool embedded = embeddedPacks.Contains(info);

					string text = embedded ? GetXmlFileOfEmbeddedPacks(embeddedRef, info, filename) : GetXmlFileOfCachePacks(dlcRef, info, filename);

					//  skip the entry if an XML is not found
					if( !string.IsNullOrEmpty(text) ) {
						return text;
					}
				}

				return null;
			}
		}

		[Obsolete("", true)]
		public string GetXmlFileName(ContentConfigID configID) {
			ConfigInfo info;
			if( !ConfigMap.GetInfo(configID, out info) ) {
				return null;
			}

			return info.filename;
		}

		/// <summary>
		/// Search for the given filename in the most recent XML file amon cache (non-embedded) packs
		/// </summary>
		/// <param name="config">The pack index file (cache version)</param>
		/// <param name="filename">The name of the XML file to search for without directory and extension, as set in ResourceCache</param>
		/// <returns>A string containing the content of the searched XML file</returns>
		[Obsolete("", true)]
		public string GetXmlFileOfCachePacks(DlcPacksFile config, string filename) {
			// Same newest-first search as above, but limited to the DLC cache. An empty file is
			// treated as missing.
			using( DynamicArray<DlcPackInfo> packs = DynamicArray<DlcPackInfo>.Get() ) {
				//  fetch the packs containing XMLs from the cache
				GetPacksOfType(config, "xml", null, packs);
				packs.Sort(DlcPackInfoByUnixTime.Default);

				for( int i = packs.size - 1; i >= 0; --i ) {
					DlcPackInfo info = packs.array[i];

					string text = GetXmlFileOfCachePacks(config, info, filename);
					if( string.IsNullOrEmpty(text) ) {
						continue;
					}

					return text;
				}

			}
			return null;
		}

		/// <summary>
		/// Search for the given filename in the given package (from the cache DLC pack list)
		/// </summary>
		/// <param name="config">The pack index file (cache version)</param>
		/// <param name="info">The information of the searched package</param>
		/// <param name="filename">The name of the XML file to search for without directory and extension, as set in ResourceCache</param>
		/// <returns>A string containing the content of the searched XML file</returns>
		[Obsolete("", true)]
		public string GetXmlFileOfCachePacks(DlcPacksFile config, DlcPackInfo info, string filename) {
			BinaryPack pack;
			CacheUri uri = info.GetCacheUri();
			// A pack listed in the index but not present in the cache gives null rather than an
			// error.
			if( !dlcService.DlcPacks.GetPack(uri, out pack) ) {
				return null;
			}

			AssetUri fileUri = GetXmlFileUri(filename);
			string data = pack.GetText(fileUri);

			return data;
		}

		/// <summary>
		/// Search for the given filename in the most recent XML file among embedded packages
		/// </summary>
		/// <param name="config">The pack index file (embedded version)</param>
		/// <param name="filename">The name of the XML file to search for without directory and extension, as set in ResourceCache</param>
		/// <returns>A string containing the content of the searched XML file</returns>
		[Obsolete("", true)]
		public string GetXmlFileOfEmbeddedPacks(DlcPacksFile config, string filename) {
			// Same newest-first search, limited to the embedded packs.
			using( DynamicArray<DlcPackInfo> packs = DynamicArray<DlcPackInfo>.Get() ) {
				//  fetch the embedded packs supporting XML files
				GetPacksOfType(config, "xml", null, packs);
				packs.Sort(DlcPackInfoByUnixTime.Default);

				//  find in packs for the desired file
				for( int i = packs.size - 1; i >= 0; --i ) {
					DlcPackInfo info = packs.array[i];

					string text = GetXmlFileOfEmbeddedPacks(config, info, filename);
					if( string.IsNullOrEmpty(text) ) {
						continue;
					}

					return text;
				}

				return null;
			}
		}

		/// <summary>
		/// Search for the given filename in the given embedded package
		/// </summary>
		/// <param name="config">The pack index file (embedded version)</param>
		/// <param name="info">The information of the searched package</param>
		/// <param name="filename">The name of the XML file to search for without directory and extension, as set in ResourceCache</param>
		/// <returns>A string containing the content of the searched XML file</returns>
		[Obsolete("", true)]
		public string GetXmlFileOfEmbeddedPacks(DlcPacksFile config, DlcPackInfo info, string filename) {
			BinaryPack pack;
			if( !dlcService.EmbeddedPacks.GetPack(info, out pack) ) {
				return null;
			}

			AssetUri uri = GetXmlFileUri(filename);
			string text = pack.GetText(uri);

			return text;
		}

		[Obsolete("", true)]
		public string GetLocalXml(ContentConfigID configID) {
			ConfigInfo info;
			if( ConfigMap.GetInfo(configID, out info) ) {
				// Packs take priority over the local text data source. Empty text from a pack
				// falls through to the local source.
				string packText = GetXmlFileOfPack(info.filename);
				if( !string.IsNullOrEmpty(packText) ) {
					return packText;
				}
			}

			TextDataSource textRef;
			if( ConfigMap.GetTextDataSource(configID, xmlDataConfig, out textRef) ) {
				// The local source is read with the same 3000 limit used for remote loads.
				string streamingText = textRef.LoadBySourceType(ConfigSourceType.Local, 3000);
				if( !string.IsNullOrEmpty(streamingText) ) {
					return streamingText;
				}
			}

			return null;
		}

		/// <summary>
		/// versionFlow is shared state and is reset on every call, so calls must not overlap.
		/// Without the reset, the type or minimum time from the previous call would leak into this
		/// one.
		/// </summary>
		protected void GetPacksOfType(DlcPacksFile config, string packType, uint? minUnixTime, IList<DlcPackInfo> results) {
			versionFlow.Reset();
			versionFlow.packType = packType;
			if( minUnixTime.HasValue ) {
				versionFlow.minUnixTime = minUnixTime.Value;
			}
			versionFlow.Submit(config);
			// Results are appended to the caller's list, which is not cleared first.
			versionFlow.GetRecentVersions(results);
		}

		static AssetUri GetXmlFileUri(string filename) {
			return new AssetUri("_XML_", filename, "xml");
		}

		// Utilities
		public ConfigurationFlow CreateConfigurationFlow() {
			// Every call builds a new configurator and flow, but all of them share this service's
			// event queue, so their events wait until FlushEvents is called.
			GameConfigurator GC = new GameConfigurator();
			return new ConfigurationFlow(GC, dlcService, cultureService, xmlDataConfig) {
				eventQueue = configEventQueue
			};
		}
	}
}

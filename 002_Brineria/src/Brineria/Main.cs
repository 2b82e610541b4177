/*
 * Runs the game's startup and holds static helpers that load content configs and scenes. Run
 * builds the game context, restarts the load stopwatch and calls Initialize on the Main instance
 * it gets from that context. Initialize starts InitializeRoutine, a coroutine that plays an
 * optional intro and then steps through user group, file server, DLC index, content configs,
 * language, update prompts, routes, sound and the saved game. Each stage waits on its promise
 * frame by frame and reports progress to a four-step loading sequence. The service fields are
 * filled by Inject before the routine dereferences them, and LoadXmlConfig turns raw config text
 * for one ContentConfigID into GameData stores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Serialization;
using Behave.Runtime;
using Brineria.Game;
using Brineria.Game.Automation;
using Brineria.Game.Config;
using Brineria.Game.DLC;
using Brineria.Game.Loading;
using Brineria.Game.Network;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.IO;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Project.Game.Configuration;
using Project.Game.Services;

using Resources = UnityEngine.Resources;
using XmlLoading = Brineria.Game.Loading.XmlLoading;

namespace Brineria
{
	public partial class Main : IApplicationContextAware, IEventInjection, IInjectable
	{
		/// <summary>
		/// Restarted in Run once the context exists and read at the end of InitializeRoutine, so
		/// the logged load time leaves out context creation.
		/// </summary>
		public static BRARIMEX.NativeStopwatch timeOfLoading = new BRARIMEX.NativeStopwatch();

		/// <summary>
		/// Exclusive upper bound for the int cast of ContentConfigID in the LoadXmlPatches loop,
		/// which starts at Decors.
		/// </summary>
		private const int ContentConfigCount = 45;

		/// <summary>
		/// Retry type passed to GameResources.RequireByUri when LoadLevelAsync requests a scene
		/// asset.
		/// </summary>
		private const JobRetryType SceneLoadingRetryType = (JobRetryType)144;

		//##############################################################################
		// Fields
		//

		protected IApplicationContext appContext;

		/// <summary>
		/// This and the other service fields up to updateGameController are filled by AutoWire in
		/// Inject, except languageService and fileServer, which InitializeRoutine and
		/// InitFileServer assign.
		/// </summary>
		protected ABService abService;

		protected DlcService dlcService;

		protected ContentConfigService configService;

		/// <summary>
		/// Not wired in Inject; InitializeRoutine takes it from Context.app just before refreshing
		/// the language.
		/// </summary>
		protected LanguageService languageService;

		protected GameSfxService sfxService;

		protected GameRoutesService gameRoutesService;

		/// <summary>
		/// Created by InitFileServer and handed to GameService.Active.Server before the saved game
		/// is loaded.
		/// </summary>
		protected GameFileServer fileServer;

		protected SfxFabricController sfxController;

		protected LoadingController loadingController;

		/// <summary>
		/// Only used in the VERIFY_SUCCESS handler, which checks it for null first.
		/// </summary>
		protected PaymentService paymentService;

		protected UpdateGameContoller updateGameController;

		//##############################################################################
		// Getters and Setters

		public static JobRetryType LoadingType
		{
			// A non-default value in config wins. During the primary tutorial tutorialLoadingType
			// is tried first, then loadingType, then Now. With no active player and both settings
			// left at the enum default, the result is Now.
			get
			{
				var type = default(JobRetryType);

				var player = GameService.ActivePlayer;

				if (player != null)
				{
					if (player.Tutorial.IsPrimaryTutorial())
					{
						type = ConfigFile<MiscConfig>.Lazy.tutorialLoadingType;

						// A default tutorial setting falls through to the general loadingType
						// rather than returning.
						if (type != default(JobRetryType)) return type;
					}
				}

				type = ConfigFile<MiscConfig>.Lazy.loadingType;
				if (type != default(JobRetryType)) return type;

				return JobRetryType.Now;
			}
		}

		/// <summary>
		/// Write-only; the context is stored in appContext, which the rest of this class never
		/// reads.
		/// </summary>
		public IApplicationContext ApplicationContext
		{
			set { this.appContext = value; }
		}

		//##############################################################################
		// Public/Internal

		public static void Run()
		{
			// Main is taken from the built context instead of being constructed here, so its
			// injected fields come from that context.
			var context = Domain.Run<GameContext>();

			timeOfLoading.Restart();

			context.GetObject<Main>()
				.Initialize();
		}

		//##############################################################################
		// Constructors/Destructors
		//

		public Main()
		{
		}

		//##############################################################################
		// Initialization
		//

		public void Inject(IContext context)
		{
			// Each AutoWire fills the field it is given by reference from the context.
			context.AutoWire(ref dlcService);
			context.AutoWire(ref configService);
			context.AutoWire(ref abService);
			context.AutoWire(ref sfxService);
			context.AutoWire(ref sfxController);
			context.AutoWire(ref gameRoutesService);
			context.AutoWire(ref loadingController);
			context.AutoWire(ref paymentService);
			context.AutoWire(ref updateGameController);
		}

		/// <summary>
		/// Ties restoring delayed payment transactions to a successful date-of-birth check.
		/// </summary>
		public void InjectEvents(IEventDispatcher dispatcher)
		{
			((IEventContainer)dispatcher).Tie(DateOfBirthEvent.VERIFY_SUCCESS, () =>
			{
				if (paymentService != null)
				{
					paymentService.RestoreDelayedTransactions();
				}
			});
		}

		protected void Initialize()
		{
			// The routine runs across frames, so the uGUI hooks are set up while loading is still
			// going on rather than after it ends.
			RoutineScheduler.Default.StartRoutine(InitializeRoutine());
			uGUIHooks.Intialize();
		}

		protected IEnumerator InitializeRoutine()
		{
			var startup = GameStartup.Config;
			// The frame rate comes from the startup config before any loading starts.
			Application.targetFrameRate = startup.Game.FrameRate;
			Debug.Log("Main::Initialize => " + startup + "\nversion " + GameInfo.Version);
			// Only writes a fixed log line.
			DumpDefines();
			PlayerAutomation.Initialize();
			// Marked Conditional, so this call disappears from builds that define neither DEBUG
			// nor UNITY_EDITOR.
			DebugAutomation();

			// With NoIntro set, both the movie and the splash are skipped. Otherwise the routine
			// waits for the movie coroutine, then polls the splash promise once per frame.
			if (!startup.Game.NoIntro)
			{
				Debug.Log("Main::Initialize => splash");
				yield return PlayMovieCoroutine();
				var splash = WindowService.Splash;
				if (splash != null)
				{
					var shown = splash.ShowCyteraSplash();
					while (Promise.IsPending(shown)) yield return null;
				}
			}

			// Step indexes 0 to 3 match the four labels. Report(i, 1f) marks a step done: 0 after
			// the file server, 1 after content, 2 after language, 3 after the game loads.
			var sequence = new LoadingSequence(0, "LOADING_USER", "LOADING_CONTENT", "LOADING_LANGUAGE", "LOADING_CITY");
			loadingController.StartSequence(sequence);
			Debug.Log("Main::Initialize => loading screen");

			// The user group is set up before anything else loads, so IsUserGroupModified and
			// GetUserGroup see it, and any modifications are applied first.
			abService.InitializeUserGroup();
			if (abService.IsUserGroupModified)
			{
				abService.ApplyUserGroupModifications();
			}
			Debug.Log("Main::Initialize => user group " + abService.GetUserGroup());

			// The file server must exist before the game loads, because it is assigned to
			// GameService.Server further down.
			InitFileServer();
			sequence.Report(0, 1f);

			// The routine continues whether or not the DLC index arrives; the log line only
			// records whether LatestPacks is null.
			var packs = dlcService.FetchRemote();
			while (Promise.IsPending(packs)) yield return null;
			Debug.Log("Main::Initialize => DLC index " + (dlcService.LatestPacks != null ? "received" : "unavailable"));

			// Loads every content config except Language. Errors are caught and logged inside
			// LoadXmlAsync2, and the loop only waits while the promise is pending, so a failure
			// does not stop startup.
			var content = LoadXmlAsync2(ConfigSourceType.Default, true);
			while (Promise.IsPending(content)) yield return null;
			// Pending config events are flushed after each config stage, here and again after the
			// language refresh.
			configService.FlushEvents();
			sequence.Report(1, 1f);
			Debug.Log("Main::Initialize => content configs loaded");

			languageService = Context.app.GetObject<LanguageService>();
			var language = languageService.RefreshLanguage();
			while (Promise.IsPending(language)) yield return null;
			configService.FlushEvents();
			sequence.Report(2, 1f);
			Debug.Log("Main::Initialize => language " + languageService.Locale);
			// The soft update window is shown only when the forced one is not.
			if (!updateGameController.ShowForceUpdateGameWindow())
			{
				updateGameController.ShowSoftUpdateGameWindow();
			}

			// Fetching routes is not awaited; the routine goes straight on.
			gameRoutesService.FetchRouter();
			Debug.Log("Main::Initialize => routes");

			sfxService.UpdateExternalMusicStatus();
			AmplifyService.Initialize();
			Debug.Log("Main::Initialize => sound");

			// The completion flag is subscribed before LoadGame is called, so a load that
			// completes synchronously inside LoadGame still sets it.
			var gameService = GameService.Active;
			gameService.Server = fileServer;
			var loaded = false;
			Action onLoaded = () => loaded = true;
			gameService.OnLoadGameComplete += onLoaded;

			// The player logger is attached only around the LoadGame call and removed right after,
			// so later player switches are not logged.
			Action<GameService> onPlayer = service => Debug.Log("Main::Initialize => player " + service.Player.ID + " (" + service.Player.OfflineID + "), level " + service.Player.Level + ", city " + service.Player.City.Entity.SceneName);
			GameService.SystemEvents.AddEvent(GameService.GameServiceEvent.MainPlayerSwitch, onPlayer);
			LoadGame();
			GameService.SystemEvents.RemoveEvent(GameService.GameServiceEvent.MainPlayerSwitch, onPlayer);

			while (!loaded) yield return null;
			// The handler is removed after the wait, so later game loads do not touch this
			// routine's local flag.
			gameService.OnLoadGameComplete -= onLoaded;
			sequence.Report(3, 1f);
			// A null sequence ends the loading screen sequence started above.
			loadingController.StartSequence(null);

			Debug.Log("Main::Initialize => load complete in " + timeOfLoading.Milliseconds + " ms");
		}

		//##########################################################################
		// Debugging

		private void DebugAutomationRunner()
		{
		}

		/// <summary>
		/// Compiled in only for DEBUG or UNITY_EDITOR. It records FPS, with or without memory, when
		/// RecordFps is on, and submits a terminator component when one is configured.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
		private void DebugAutomation()
		{
			var recordFps = GameStartup.Config.Automation.RecordFps;
			var recordMemory = GameStartup.Config.Automation.RecordMemory;

			if (recordFps)
			{
				// RecordMemory matters only when RecordFps is true.
				Runtime.Submit(recordMemory
					? BotInfoRecoder.CreateDefault()
					: BotInfoRecoder.CreateDefaultWithoutMemoryRecording()
				);
			}

			if (GameStartup.Config.Game.HasTerminator)
			{
				var terminator = GameStartup.Config.Game.Terminator;
				Runtime.Aux.SubmitComponent(terminator.GetBotTerminator());
			}
		}
		//##########################################################################

		private static void DumpDefines()
		{
			Debug.Log("Extra dump define");
		}

		/// <summary>
		/// The movie is played full screen, can be cancelled by input and is scaled with AspectFit.
		/// The coroutine then waits four end-of-frames and one more frame, logging the real time
		/// since startup before and after.
		/// </summary>
		public static IEnumerator PlayMovieCoroutine()
		{
			Debug.Log("PlayMovieCoroutine >> player video, time since launch = " + Time.realtimeSinceStartup);
			Handheld.PlayFullScreenMovie(
				"videos/gi_fade_dino_logo_16x9.mp4",
				Color.black,
				FullScreenMovieControlMode.CancelOnInput,
				FullScreenMovieScalingMode.AspectFit
			);

			// ждем окончания инициализации плеера видео
			for (int i = 0; i < 4; i++)
			{
				yield return new WaitForEndOfFrame();
			}

			Debug.Log("PlayMovieCoroutine >> end, time since launch = " + Time.realtimeSinceStartup);

			yield return null;
		}

		/// <summary>
		/// Always loads the most recent game and then saves the player's OfflineID in PlayerPrefs.
		/// It does not go through the save action logic in LoadGameDebug.
		/// </summary>
		public static void LoadGame()
		{
			var gameService = GameService.Active;

			gameService.LoadRecentGame();

			Debug.Log("LoadGame complete");

			// Reads gameService.Player right after LoadRecentGame, so it expects a player to exist
			// once that call returns.
			PlayerPrefs.SetString("SettingsInformationUserID", gameService.Player.OfflineID);
		}

		/// <summary>
		/// Compiled in only for UNITY_EDITOR or DEBUG. It picks how to start from the save action
		/// in the startup config, with a one-shot PlayerPrefs flag that can override it.
		/// </summary>
		[System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
		public static void LoadGameDebug()
		{
			var gameService = GameService.Active;
			var saveAction = GameStartup.Config.Save.Action;

			var newGame = PlayerPrefs.GetInt("SettingsNextLaunchNewGame", 0);
			// A flag value of 1 forces a new game and is reset to 0 at once, so it applies to one
			// launch only.
			if (newGame == 1)
			{
				Debug.Log("Main::LoadGame => newGame == 1. Force new game behaviour.");
				saveAction = Brineria.Game.SaveStartupConfig.SaveAction.NewGame;
				PlayerPrefs.SetInt("SettingsNextLaunchNewGame", 0);
			}

			Debug.Log("Main::LoadGame => action " + saveAction);

			switch (saveAction)
			{
				// Each SaveAction value has a branch; any other value throws.
				case Brineria.Game.SaveStartupConfig.SaveAction.None:
					Debug.Log("Main::LoadGame => load recent game");
					gameService.LoadRecentGame();
					break;
				case Brineria.Game.SaveStartupConfig.SaveAction.NewGame:
					Debug.Log("Main::LoadGame => start new game");
					gameService.NewGame();
					break;
				case Brineria.Game.SaveStartupConfig.SaveAction.LoadGame:
					Debug.Log("Main::LoadGame => " + GameStartup.Config.Save.SaveName);

					// The save is a text asset under the saves resource folder, named by the
					// startup config.
					var asset = Resources.Load("saves/" + GameStartup.Config.Save.SaveName);
					var saveAsset = asset as TextAsset;

					// A missing or non-text resource falls back to a new game and clears the
					// next-launch flag.
					if (saveAsset == null)
					{
						Debug.Log("Main::LoadGame => save resource == null");
						Debug.Log("Main::LoadGame => start new game");
						gameService.NewGame();
						PlayerPrefs.SetInt("SettingsNextLaunchNewGame", 0);
						return;
					}

					DebugWindowContent.LoadSaveByText(saveAsset.text, false);
					// The asset is unloaded only after its text has been passed to LoadSaveByText.
					Resources.UnloadAsset(asset);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}


		//##########################################################################
		// Load game configuration

		protected void InitFileServer()
		{
			// The new server is both stored in the field and made the global active server.
			fileServer = GameFileServer.Active = new GameFileServer();

			var config = ConfigFile<Brineria.Game.Config.NetworkConfig>.SafeLoad();
			// The host directory comes from the localServer section of the network config.
			string hostPath = config.localServer.GetHostDirectory();

			fileServer.Init(hostPath);

			// MaxPlayerID only grows. With a server value of 10 and PlayerUID.Last of 25, it
			// becomes 25; with 30 and 25, it stays 30.
			fileServer.MaxPlayerID = Mathf.Max(fileServer.MaxPlayerID, Player.PlayerUID.Last);

			Debug.Log("SERVER::File Server initialized by path: " + fileServer.RootDirectory);
			Debug.Log("SERVER::MaxPlayerID: " + fileServer.MaxPlayerID);
		}

		public static void LoadXml(ConfigSourceType sourceType)
		{
			// Blocks on the non-async flow with a 10000 timeout.
			Promise.Wait(LoadXmlAsync2(sourceType, false), 10000);
		}

		/// <summary>
		/// Marked obsolete with error set to true, so any call to it fails to compile. For each
		/// valid pack that is not of type xml and matches the user's group, it reads the cached
		/// binary pack and applies XML patches for each config ID.
		/// </summary>
		[Obsolete("", true)]
		protected static void LoadXmlPatches()
		{
			var app = Domain.App;
			var abTestService = app.GetObject<ABService>();
			var dlcPackService = app.GetObject<DlcService>();
			var language = app.GetObject<LanguageService>();
			var contentConfigService = app.GetObject<ContentConfigService>();

			var userGroup = abTestService.GetUserGroup();

			var index = dlcPackService.DlcPacks.Index;
			if (index == null)
			{
				return;
			}

			var packs = index.Packs;

			for (int i = 0, n = packs.Count; i < n; i++)
			{
				var packInfo = packs[i];

				// Packs are skipped when null, when Validate fails, when they are of type xml,
				// when their user group differs, or when no cached pack is found.
				if (packInfo == null) continue;
				if (!packInfo.Validate()) continue;
				if (packInfo.IsPackType("xml")) continue;
				if (packInfo.userGroup != userGroup) continue;

				Brineria.Game.ResourceSystem.BinaryPack pack;
				var cacheUri = packInfo.GetCacheUri();

				if (!(bool)dlcPackService.DlcPacks.GetPack(cacheUri, out pack)) continue;

				// Walks IDs from Decors up to 44 by int value and skips the listed IDs.
				for (var configID = ContentConfigID.Decors; (int)configID < ContentConfigCount; configID++)
				{
					switch (configID)
					{
						case ContentConfigID.CameraSettings:
						case ContentConfigID.PeopleItems:
						case ContentConfigID.PeopleIcons:
						case ContentConfigID.Vehicles:
						case ContentConfigID.VisitTraders:
						case ContentConfigID.ChestsConfig:
						case ContentConfigID.WildLife:
						case ContentConfigID.Flow:
						case ContentConfigID.Discounts:
							continue;
					}

					var fileName = string.Empty;
					// Only Language gets a file name, taken from the language service; every other
					// ID passes an empty name.
					if (configID == ContentConfigID.Language)
					{
						fileName = language.XmlFileName;
					}

					var patches = contentConfigService.GetXmlPatches(configID, pack, cacheUri.uri.AsText(true, true, true), fileName, userGroup);

					// A rejected patch promise skips that one config ID; the rest are still
					// applied.
					if (Promise.IsRejected(patches)) continue;

					LoadXmlConfig(configID, patches.Result);
				}
			}
		}

		/// <summary>
		/// Language is excluded here because InitializeRoutine loads it separately through
		/// RefreshLanguage. Errors from the flow are logged through Promise.Catch.
		/// </summary>
		public static IFuture LoadXmlAsync2(ConfigSourceType sourceType, bool @async)
		{
			var contentConfigService = Context.app.GetObject<ContentConfigService>();

			var flow = contentConfigService.CreateConfigurationFlow();
			flow.UseAllConfigs();
			flow.Exclude(ContentConfigID.Language);

			return Promise.Catch(flow.Run(@async), (object e) =>
			{
				Debug.LogError(string.Format("Error while loading configurations: {0}", e));
			});
		}

		/// <summary>
		/// Parses raw text for one config ID and stores the result in GameData. The XmlLoading
		/// instance is disposed when the switch ends, and any ID without a case throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static void LoadXmlConfig(ContentConfigID configID, string raw)
		{
			using (var xml = new XmlLoading())
			{
				switch (configID)
				{
					case ContentConfigID.Decors:
						xml.LoadDecors(raw);
						GameData.Decors.SaveMany(xml.decorEntities);
						break;
					case ContentConfigID.Buildings:
						xml.LoadConstructions(raw);
						GameData.Buildings.SaveMany(xml.constructions);
						break;
					case ContentConfigID.BuildingModules:
						xml.LoadConstructionModules(raw);
						GameData.BuildingModules.SaveMany(xml.constructionModules);
						break;
					case ContentConfigID.Collections:
						xml.LoadCollections(raw);
						GameData.Items.SaveMany(xml.items);
						GameData.Collections.SaveMany(xml.itemCollections);
						break;
					case ContentConfigID.DynamicConfig:
						xml.LoadDynamicSettings(raw);
						GameData.Settings.Populate(xml.gameSettings.Context);
						GameData.BuildingSettings.SaveMany(xml.constructionSettings);
						break;
					case ContentConfigID.Contracts:
						xml.LoadContracts(raw);
						GameData.Contracts.SaveMany(xml.contracts);
						break;
					case ContentConfigID.InteractionWaypoints:
						xml.LoadInteractionWaypoints(raw);
						GameData.InteractionWaypoints.SaveMany(xml.interationWaypoints);
						break;
					case ContentConfigID.Effects:
						xml.LoadEffects(raw);
						GameData.Effects.SaveMany(xml.effects);
						GameData.EffectEvents.SaveMany(xml.effectEvents);
						break;
					case ContentConfigID.CameraSettings:
						// CameraSettings, PeopleItems, PeopleIcons, Vehicles and VehicleCategories
						// are handed straight to GameData loaders without going through the
						// XmlLoading parser.
						GameData.LoadCameraSettings(raw);
						break;
					case ContentConfigID.Language:
						xml.LoadLanguage(raw);
						// Populates the existing GameData.Language, while LoadLanguage below
						// replaces it with a new object.
						GameData.Language.Populate(xml.language);
						break;
					case ContentConfigID.Quests:
						xml.LoadQuests(raw);
						GameData.Quests.SaveMany(xml.quests);
						break;
					case ContentConfigID.Achievements:
						xml.LoadAchievements(raw);
						GameData.UpdateAchievements(xml.achievements);
						break;
					case ContentConfigID.PeopleItems:
						GameData.LoadPeopleItems(raw);
						break;
					case ContentConfigID.PeopleIcons:
						GameData.LoadPeopleIcons(raw);
						break;
					case ContentConfigID.Vehicles:
						GameData.LoadVehicles(raw);
						break;
					case ContentConfigID.VehicleCategories:
						GameData.LoadVehicleCategories(raw);
						break;
					case ContentConfigID.OutfitTextures:
						xml.LoadOutfitTextures(raw);
						GameData.OutfitTextureEntities.SaveMany(xml.outfitTextureEntities);
						break;
					case ContentConfigID.OutfitEntities:
						xml.LoadOutfitEntities(raw);
						GameData.OutfitEntities.SaveMany(xml.outfitEntities);
						break;
					case ContentConfigID.NpcEntities:
						xml.LoadNpcEntities(raw);
						GameData.CreatureEntities.SaveMany(xml.npcEntities);
						break;
					case ContentConfigID.Cities:
						xml.LoadCities(raw);
						GameData.Cities.SaveMany(xml.citiEntities);
						break;
					case ContentConfigID.Interactions:
						xml.LoadInteractions(raw);
						GameData.Interactions.SaveMany(xml.interactions);
						break;
					case ContentConfigID.Jobs:
						xml.LoadJobs(raw);
						GameData.Jobs.SaveMany(xml.jobEntities);
						break;
					case ContentConfigID.Eras:
						xml.LoadEras(raw);
						GameData.Eras.SaveMany(xml.eraEntities);
						break;
					case ContentConfigID.ConstructionSites:
						xml.LoadConstructionSiteEntities(raw);
						GameData.ConstructionSiteEntities.SaveMany(xml.constructionSites);
						break;
					case ContentConfigID.Tools:
						xml.LoadTools(raw);
						GameData.Tools.SaveMany(xml.tools);
						break;
					case ContentConfigID.Pets:
						xml.LoadPets(raw);
						GameData.Pets.SaveMany(xml.pets);
						break;
					case ContentConfigID.Items:
						xml.LoadItemsConfig(raw);
						GameData.ItemsConfig.SaveMany(xml.itemConfigs);
						break;
					case ContentConfigID.LevelUp:
						xml.LoadLevelUpConfig(raw);
						GameData.LevelUpConfig.SaveMany(xml.levelUpConfig);
						break;
					case ContentConfigID.Storages:
						xml.LoadStoragesConfig(raw);
						GameData.StorageConfig.SaveMany(xml.storagesConfig);
						break;
					case ContentConfigID.Chests:
						xml.LoadChests(raw);
						GameData.Chests.SaveMany(xml.chests);
						break;
					case ContentConfigID.Traders:
						xml.LoadTraders(raw);
						GameData.Traders.SaveMany(xml.traders);
						break;
					case ContentConfigID.Dialogs:
						xml.LoadDialogs(raw);
						GameData.Dialogs.SaveMany(xml.dialogs);
						break;
					case ContentConfigID.VillageTrades:
						xml.LoadVillageTradesConfig(raw);
						// Village, world, visit-trader, chest and wildlife configs replace the
						// GameData object as a whole instead of being saved entry by entry.
						GameData.VillageTradesConfig = xml.villageTradesConfig;
						break;
					case ContentConfigID.DynamicConfig2:
						xml.LoadDynamicConfig(raw);
						// Unpacks into the existing GameData.DynamicConfig object instead of
						// replacing it.
						PackUtils.Unpack<DynamicConfig>(GameData.DynamicConfig, (IPackReadOnly)xml.dynamicConfig.pack);
						break;
					case ContentConfigID.Offers:
					{
						xml.LoadOffers(raw);

						DynamicArray<OfferEntity> offers = new DynamicArray<OfferEntity>();
						DynamicArray<PaymentBountyEntity> specialOffers = new DynamicArray<PaymentBountyEntity>();

						foreach (var tempEntity in xml.offerEntities)
						{
							// Null entries are skipped by this loop only.
							if (tempEntity == null)
							{
								continue;
							}

							//отключаем сущности по выключателю ключа
							if (!TagUtility.HasTag(tempEntity, GameTags.DEFAULT_AVAILABLE_ENTITY))
							{
								// Entities without the default-available tag stay in the data but
								// are disabled.
								tempEntity.Enabled = false;
							}

							// Entities tagged SHOW_IN_BANK add their OfferPayment to the list
							// saved into OtherPayments.
							if (TagUtility.HasTag(tempEntity, GameTags.SHOW_IN_BANK))
							{
								specialOffers.Add(tempEntity.OfferPayment);
							}
							else
							{
								offers.Add(tempEntity);
							}
						}

						// Every parsed offer entity is saved here, whatever its tags.
						GameData.Offers.SaveMany(xml.offerEntities);
						GameData.OtherPayments.SaveMany(specialOffers);
						break;
					}
					case ContentConfigID.WorldTrades:
						xml.LoadWolrdTradesConfig(raw);
						GameData.WorldTradesConfig = xml.worldTradesConfig;
						break;
					case ContentConfigID.Routes:
						xml.LoadRoutes(raw);
						GameData.Routes.SaveMany(xml.routes);
						break;
					case ContentConfigID.Challenges:
						xml.LoadChallengesConfig(raw);
						GameData.Challenges.SaveMany(xml.challenges);
						break;
					case ContentConfigID.VisitTraders:
						xml.LoadVisitTradersConfig(raw);
						GameData.VisitTradersConfig = xml.visitTradersConfig;
						break;
					case ContentConfigID.ChestsConfig:
						xml.LoadChestsConfig(raw);
						GameData.ChestsConfig = xml.chestsConfig;
						break;
					case ContentConfigID.WildLife:
						xml.LoadWildLifeConfig(raw);
						GameData.WildLifeConfig = xml.wildLifeConfig;
						break;
					case ContentConfigID.Flow:
						xml.LoadFlowConfig(raw);
						GameData.Flows.SaveMany(xml.flowEntities);
						break;
					case ContentConfigID.Bank:
					{
						xml.LoadBankConfig(raw);

						// Bank entries follow the same rule as offers: entries without the
						// default-available tag are kept but disabled.
						for (int i = 0, n = xml.bankConfig.Count; i < n; i++)
						{
							var entity = xml.bankConfig[i];

							//отключаем сущности по выключателю ключа
							if (!TagUtility.HasTag(entity, GameTags.DEFAULT_AVAILABLE_ENTITY))
							{
								entity.enabled = false;
							}
						}

						GameData.BankIAPs.SaveMany(xml.bankConfig);
						break;
					}
					case ContentConfigID.Discounts:
						xml.LoadDiscounts(raw);
						GameData.Discounts.SaveMany(xml.discountEntities);
						break;
					default:
						throw new ArgumentOutOfRangeException("configID");
				}
			}
		}

		public static void LoadItemsCollections(ConfigSourceType sourceType)
		{
			// Each helper below reads the XmlDataConfig, loads one source entry for the given
			// source type and stores the parsed data.
			var c = ConfigFile<XmlDataConfig>.SafeLoad();

			LoadXmlConfig(ContentConfigID.Collections, c.collections.Load(sourceType));
		}

		public static void LoadVehicles(ConfigSourceType sourceType)
		{
			var c = ConfigFile<XmlDataConfig>.SafeLoad();

			// Vehicles are loaded before their categories, each through LoadXmlConfig.
			LoadXmlConfig(ContentConfigID.Vehicles, c.vehicles.Load(sourceType));
			LoadXmlConfig(ContentConfigID.VehicleCategories, c.vehicleCategories.Load(sourceType));
		}

		public static void LoadPeopleItems(ConfigSourceType sourceType)
		{
			var c = ConfigFile<XmlDataConfig>.SafeLoad();

			LoadXmlConfig(ContentConfigID.PeopleItems, c.peopleItems.Load(sourceType));
		}

		public static void LoadLanguage(ConfigSourceType sourceType)
		{
			var c = ConfigFile<XmlDataConfig>.SafeLoad();

			var xml = new XmlLoading();
			xml.LoadLanguage(c.language.Load(sourceType));
			// Replaces GameData.Language with the newly parsed object.
			GameData.Language = xml.language;
		}

		public static void LoadConstructions(ConfigSourceType sourceType)
		{
			var c = ConfigFile<XmlDataConfig>.SafeLoad();

			var xml = new XmlLoading();
			xml.LoadConstructions(c.buildings.Load(sourceType));
			GameData.Buildings.SaveMany(xml.constructions);
		}

		public static void LoadModules(ConfigSourceType sourceType)
		{
			var c = ConfigFile<XmlDataConfig>.SafeLoad();

			var xml = new XmlLoading();
			xml.LoadConstructionModules(c.modules.Load(sourceType));
			GameData.BuildingModules.SaveMany(xml.constructionModules);
		}

		public static void LoadDecors(ConfigSourceType sourceType)
		{
			var c = ConfigFile<XmlDataConfig>.SafeLoad();

			var xml = new XmlLoading();
			xml.LoadDecors(c.decors.Load(sourceType));
			GameData.Decors.SaveMany(xml.decorEntities);
		}

		public static void LoadOutfitTextures(ConfigSourceType sourceType)
		{
			var c = ConfigFile<XmlDataConfig>.SafeLoad();

			var xml = new XmlLoading();
			xml.LoadOutfitTextures(c.outfitTextures.Load(sourceType));
			GameData.OutfitTextureEntities.SaveMany(xml.outfitTextureEntities);
		}

		/// <summary>
		/// Reports 0 at the start and 1 at the end; progress may be null. With a pro license, the
		/// scene asset is requested through the resource system, and the scene is loaded by name on
		/// both success and error. Otherwise the Application level-loading calls are used.
		/// </summary>
		public static IEnumerator LoadLevelAsync(string name, System.IProgress<float> progress, bool isAdditive = false, string path = "")
		{
			if (progress != null) progress.Report(0);

			if (GameEnv.IsProLicense)
			{
				// The URI combines the optional path with the scene name; the default path is
				// empty.
				var uri = new AssetUri(path, name);

				var resource = GameResources.RequireByUri(uri, typeof(SceneAsset), SceneLoadingRetryType);

				var reference = new Reference.Persistent()
				{
					success = (x) =>
					{
						// Additive when isAdditive is true, Single otherwise, in both the success
						// and error callbacks.
						SceneManager.LoadScene(name, isAdditive == true ? LoadSceneMode.Additive : LoadSceneMode.Single);
					},

					error = (x) =>
					{
						SceneManager.LoadScene(name, isAdditive == true ? LoadSceneMode.Additive : LoadSceneMode.Single);
					}
				};

				reference.SetActive(resource);

				// Yields the resource so the caller's coroutine waits on it before the final
				// progress report.
				yield return resource;
			}
			else if (isAdditive == true)
			{
				Application.LoadLevelAdditive(name);
			}
			else
			{
				Application.LoadLevel(name);
			}

			if (progress != null) progress.Report(1);
		}
	}
}

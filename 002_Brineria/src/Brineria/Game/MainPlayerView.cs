/*
 * Loads and unloads the main player's city view. LoadView replays LoadViewRoutine through a
 * RoutineProxy, and IsLoadingUI reports whether that routine is still alive. The routine applies
 * the save and camera settings, loads the scene and prepares services and buildings. On a first
 * visit to a scene it also plays the intro, then starts the managers and calls LoadUI, which opens
 * the HUD windows. A queue entry enqueued at the start of the routine is completed only near its
 * end. UnloadView clears building controls, closes windows and then clears the city.
 */
#pragma warning disable

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.UI;
using Promises;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.ServiceLocation;
using Brineria.Game.Trades;
using Brineria.Game.BehaveAutomation;
using Brineria.Game.Automation;
using Brineria.Game.Jobs;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI;
using Brineria.UI.uGUI;
using Brineria.MVCS;
using Project.Game.UI.uGUI.Windows;
using Project.Game.UI.uGUI.Windows.HUD;
using Project.Game.Services;
using Brineria.Game.UI.uGUI;
using Brineria.Collections;
using Brineria.Game.UI;
using Brineria.ResourceSystem;
using Brineria.Game.UI.uGUI.Windows;
using BRARIMEX.Utility;

namespace Brineria.Game
{
    public class MainPlayerView : PlayerBaseView
    {
        /// <summary>
        /// Drives LoadViewRoutine; the constructor assigns its Factory, LoadView replays it and
        /// IsLoadingUI reads its IsAlive flag.
        /// </summary>
        protected RoutineProxy routineProxy = new RoutineProxy();

        /// <summary>
        /// Static, so both tickets are shared by every view instance; LoadUI switches both off once
        /// the HUD is open.
        /// </summary>
        protected static Tickets.Ticket.Lazy notVisibleLeftWidgets = ContextWidgetHUD.NotVisibleLeftWidgets.GetLazy();
        protected static Tickets.Ticket.Lazy notVisibleCharOrder = ContextWidgetHUD.NotVisibleOrder.GetLazy();

        public MainPlayerView(PlayerService service) : base(service)
        {
            this.routineProxy = new RoutineProxy();
            // Factory is set here so LoadView can replay the loading routine without creating it
            // again.
            this.routineProxy.Factory = LoadViewRoutine;
        }

        public override void LoadView()
        {
            routineProxy.Replay(true);
        }

        public override void UnloadView()
        {
            // Focus is dropped before the UI is torn down.
            FocusService.Mono.UI.Blur();
            var list = UIBuildingControl.Registry;
            // The count is read once before the loop, and every registered building control is
            // collected with false before its window is closed.
            for (int i = 0, iMax = list.Count; i < iMax; i++)
            {
                var elem = list[i];
                elem.Collect(false);
            }
            UnloadUI();
            // The city is cleared only after all UI has been unloaded.
            ClearCity();
        }

        public override bool IsLoadingUI
        {
            // True for as long as the loading routine started by LoadView is still running.
            get { return routineProxy.IsAlive; }
        }

        public override void LoadUI()
        {
            base.LoadUI();
            var hud = WindowService.HUDWindow;
            if (hud != null)
            {
                // The default scene shows the HUD in city mode; any other scene name selects world
                // mode.
                hud.ViewMode = Player.City.Entity.SceneName == GameLevels.Default ? GameViewMode.City : GameViewMode.World;
                GameTickets.HalfVisibleHUD.NotifyHasActiveModification();
                hud.Open(true);
                hud.UpdateQuests();
            }
            WindowService.PlayerPropertiesHUD.Open(true);
            WindowService.ContextWidgetHUD.Open(true);

            // Chained assignment: both tickets end up inactive.
            notVisibleCharOrder.IsActive = notVisibleLeftWidgets.IsActive = false;
        }

        public void TryShowNews()
        {
            // Each check returns quietly, so news is queued only when it is enabled, settings
            // allow it, there are new items and the window exists.
            if(!GameData.DynamicConfig.locks.newsEnabled) return;
            var settings = Domain.App.GetObject<SettingsService>();
            if (settings == null) return;
            if (!settings.CanShowNews) return;
            var newsHubService = Context.Game.Get<NewsHubService>();
            if (!newsHubService.HasAnyNewItems) return;
            var window = WindowService.NewsHubWindow;
            if (window == null) return;
            var queueObject = new GameQueueObject
            {
                Priority = 0,
                Context = WindowService.NewsHubWindow,
                Func = o =>
                {
                    window.Open(true).ToFront();
                    WindowService.NewsHubWindow.Events.AddEvent(uGUIObject.EVENT_CLOSE, _ => { o.Complete(); });
                }
            };
            WindowSystem.Mono.Queue.Enqueue(queueObject);
        }
        
        public override void UnloadUI()
        {
            base.UnloadUI();
            foreach (var window in WindowRegistry.Mono.GetWindows())
            {
                // The loading window is skipped and stays open; every other registered window is
                // closed with false.
                if (window is uGUILoadingWindow) continue;
                window.Close(false);
            }
        }

        public bool ShouldPlayMovie(string sceneName)
        {
            // True until SetPlayedIntro has been recorded for this scene, which the intro branch
            // of LoadViewRoutine does before playing it.
            return !GameState.Data.HasPlayedIntro(sceneName);
        }

        protected virtual void OnMovieComplete()
        {
            LoadUI();
        }

        public virtual IEnumerator LoadViewRoutine()
        {
            // Enqueued with priority -1000 and an empty Func; Complete is called on it only after
            // the city has started, so it remains queued for the whole load.
            var queueObject = new GameQueueObject()
            {
                Context = this,
                Priority = -1000,
                Func = _ => { }
            };
            WindowSystem.Mono.Queue.Enqueue(queueObject);

            yield return null;
            
            // Save, session timestamp and camera are applied only for the main player.
            if (Player.IsMain)
            {
                var playerSave = this.PlayerService.Save;
                GameSaveLegacy.ApplyPlayerSave(playerSave);
                var city = this.Player.country.GetDefaultCity();
                if (city != null)
                {
                    // The default city's timestamp is copied into PreviusSession; nothing is
                    // copied when the country has no default city.
                    this.Player.country.PreviusSession = city.timestamp;
                }

                CameraControl cameraControl = CameraControl.Mono;
                if (this.Player.City.Camera != null && cameraControl)
                {
                    cameraControl.ApplyPreset(this.Player.City.Camera, false);
                }

                // The city map's camera bounds become the camera's world bounds, whether or not a
                // camera preset was applied.
                var bounds = this.Player.City.Map.cityMapEntity.cameraBounds;
                if (cameraControl)
                {
                    cameraControl.moveSettings.worldBounds = bounds;
                }
            }

            var sceneName = this.Player.City.Entity.SceneName;
            // An empty or null scene name falls back to the default level, which LoadUI also
            // compares against to pick the view mode.
            if (string.IsNullOrEmpty(sceneName))
            {
                sceneName = GameLevels.Default;
            }

            var mGridHighlighter = Services.Get<RuntimeZoneHighlighter>();

            if (mGridHighlighter != null)
            {
                // The highlighter is told before the level load starts, so it can drop any state
                // from the level being replaced.
                mGridHighlighter.OnLevelUnloading();
            }

            yield return Main.LoadLevelAsync(sceneName, null, false, "src/levels");

            // Each Wait registers a callback that runs Initialize once that manager is available.
            // The matching Initialize* calls after the intro use the Mono instances.
            Services.Wait(typeof(DecorManager), delegate(IServiceLocator locator, object o)
            {
                var m = o as DecorManager;
                if (m != null)
                {
                    m.Initialize();
                }
            });

            Services.Wait(typeof(TradeManager), delegate(IServiceLocator locator, object o)
            {
                var m = o as TradeManager;
                if (m != null)
                {
                    m.Initialize();
                }
            });

            Services.Wait(typeof(TradersManager), delegate(IServiceLocator locator, object o)
            {
                var m = o as TradersManager;
                if (m != null)
                {
                    m.Initialize();
                }
            });

            Services.Wait(typeof(ChallengeManager), delegate(IServiceLocator locator, object o)
            {
                var m = o as ChallengeManager;
                if (m != null)
                {
                    m.Initialize();
                }
            });

            Services.Wait(typeof(OffersManager), delegate(IServiceLocator locator, object o)
            {
                var m = o as OffersManager;
                if (m != null)
                {
                    m.Initialize();
                }
            });

            Services.Wait(typeof(DiscountsManager), delegate(IServiceLocator locator, object o)
            {
                var m = o as DiscountsManager;
                if (m != null)
                {
                    m.Initialize();
                }
            });

            TerritoryDelimiterManager delimiterService = TerritoryDelimiterManager.Mono;
            if (delimiterService != null)
            {
                delimiterService.SpawnTerritoryDelimiter2(Player);
            }

            var finger = uGUIRegistry.Get<uGUITutorialFinger>();
            if (finger != null)
            {
                finger.Close();
                finger.owner = null;
            }
            
            QuestService.HideQuestHint();

            LoadCity();
            // One frame passes after LoadCity before time and buildings are set up.
            yield return null;

            bool restoreTime = GameStartup.Config.City.RestoreCityTime;
            var sunComponent = SunComponent.Instance;
            if (restoreTime)
            {
                // When city time is restored, the sun's speed is set to zero; otherwise local time
                // is recalculated from the current speed. Both paths then set the sun to the
                // city's local time.
                sunComponent.timeSpeed = 0;
            }
            else
            {
                GameService.ActivePlayer.City.RecalculateLocalTime(sunComponent.timeSpeed);
            }

            sunComponent.Now = GameService.ActivePlayer.City.LocalTime;

            bool playMovie = true;

            // The initial true is overwritten here: the intro plays only when the config does not
            // disable it and this scene's intro has not yet been played.
            playMovie = !GameStartup.Config.Game.NoIntro && ShouldPlayMovie(sceneName);
            if (!playMovie)
            {
                // Without an intro, the loading screen is hidden and the UI opens now. With an
                // intro, both happen later in the intro branch.
                DisplayLoadingScreen(false);
                LoadUI();
            }

            var buildingManager = Services.Get<IBuildingManager>();
            var displayService = Services.Get<BuildingDisplayer>();
            var buildingTracker = Services.Get<BuildingGrassTracker>();
            
            // The old list is empty and the new list holds the movement results of every placed
            // building not tagged FOREST.
            if(buildingTracker != null) buildingTracker.ChangeGrass(new List<IBuildingMovementResult>(), buildingManager.PlacedBuildings.Where(x => !x.BuildingEntity.HasTag(GameTags.FOREST)).Select(item => item.BuildingMovementResult).ToList());
            else Debug.Log("Building tracker is very null");
            
            {
                var waitTime = new BRARIMEX.NativeStopwatch();
                waitTime.Start();
                bool waitConstructions; 
                // Each pass yields one frame for every wrapper that is not yet loaded, so passes
                // repeat until a full pass finds none or the stopwatch reads 10000 ms or more. The
                // count is read at the start of each pass, so wrappers added during a pass are
                // seen on the next one.
                do
                {
                    waitConstructions = false;

                    var wrappers = displayService.placedWrappers;
                    for (int i = 0, iMax = wrappers.Count; i < iMax; i++)
                    {
                        var instance = wrappers[i];
                        if (instance == null) continue;
                        if (instance.IsLoaded) continue;
                        var placing = instance.placingBuilding;
                        var entity = placing != null ? placing.BuildingEntity : null;
                        var info = entity != null ? entity.GetPrefabPath().ToString() : instance.ToString();
                        waitConstructions = true;
                        yield return null;
                    }
                } while (waitConstructions && waitTime.Milliseconds < 10000);
            }

            // Each of these steps is wrapped in Try.Catch and handed to UnityTools.TryLog, and
            // they run in the order shown.
            UnityTools.TryLog(Try.Catch(PlayerStorageWatcher.Mono.ForceValidate));
            UnityTools.TryLog(Try.Catch(PlayerTradesWatcher.Mono.ForceValidate));
            UnityTools.TryLog(Try.Catch(PlayerChestsWatcher.Mono.InitializeChests));
            
            UnityTools.TryLog(Try.Catch(InitCreatures));
            
            yield return null;
            yield return BuildingOpeningFlowService.InitializeFlow();

            // Polls once per frame until a camera control exists, since later steps use
            // CameraControl.Mono.
            while (CameraControl.Mono == null)
            {
                yield return null;
            }

            LevelUpManager levelupManager = Services.Get<LevelUpManager>();
            
            if (levelupManager)
            {
                levelupManager.WarmUp(Player.Level);
            }

            {
                // Waits exactly two frames before the intro or the start of the managers.
                for (int i = 0; i < 2; i++)
                {
                    yield return null;
                }
            }
            
            if (playMovie)
            {
                IPromise mayorDialog = null;

                // Marked as played before the intro runs, so ShouldPlayMovie returns false for
                // this scene next time.
                GameState.Data.SetPlayedIntro(sceneName);
                NpcCityManager npcCityManager = Services.Get<NpcCityManager>();
                NpcManager npcManager = Services.Get<NpcManager>();

                npcCityManager.LoadSpecialCitizens();

                foreach (var specialCitizen in npcManager.GetSpecialCitizens())
                {
                    // Construction workers keep their behaviour; every other special citizen is
                    // switched to FakeFlowBehaviorDescription at once.
                    if (specialCitizen is RuntimeSpecialCitizen asSpecial &&
                        asSpecial.model.IsConstructionWorker())
                    {
                    }
                    else
                    {
                        specialCitizen.BehaviorController.SetNextBehavior(new FakeFlowBehaviorDescription());
                        specialCitizen.BehaviorController.ApplyNextBehavior();
                    }
                }

                // When the intro sends "startmayor", non-construction workers are put back into
                // default wandering.
                IntroEventReceiver.WaitForCommand("startmayor").Done(() =>
                {
                    foreach (var specialCitizen in
                        npcManager.GetSpecialCitizens().Where(x => !x.IsConstructionWorker()))
                    {
                        specialCitizen.SetDefaultWandering();
                        specialCitizen.BehaviorController.ApplyNextBehavior();
                    }
                });

                var closedBuildings =
                    buildingManager.PlacedBuildings
                        .Where(x =>
                        {
                            // A building is kept only if it is not open and not a road, and its
                            // building ID is neither 955 nor the train station ID.
                            var condition = true;
                            condition &= !x.PlayerBuildingEntity.IsOpen;
                            condition &= !(x is IPlacingRoad);
                            condition &= x.BuildingEntity.ID != 955;
                            condition &= x.BuildingEntity.ID != GameConstants.TRAIN_STATION_ID;

                            return condition;
                        })
                        .ToList();

                closedBuildings
                    .ForEach(x => x.PlacingWrapper.PlayContractAnimation());

                // Always runs its callback whether the one-unit delay resolves or fails, so the
                // loading screen is hidden during the intro in either case.
                PromiseHelpers.Delay(1)
                    .Always(() => { DisplayLoadingScreen(false); });


                var introPath = Player.City.Map.cityMapEntity.intro;
                if (TextUtils.IsNullOrEmpty(introPath))
                {
                    Debug.LogError("no intro on scene " + sceneName);
                }

                // When the map has no intro path, an error is logged and the default island intro
                // is used.
                AssetUri introTimeline = TextUtils.IsNullOrEmpty(introPath) ? GamePath.DefaultIslandIntro : AssetUri.Parse(introPath);
                yield return Services.Get<IntroManager>().Timeline(this, introTimeline);

                // Contract animations started before the timeline are stopped once it ends, before
                // the mayor dialog.
                closedBuildings
                    .ForEach(x => x.PlacingWrapper.StopContractAnimation());
                
                mayorDialog = Services.Get<IntroManager>().MayorDialog().AsPromise();
                yield return mayorDialog;

                // The UI opens only after the mayor dialog promise has been yielded.
                LoadUI();
            }
            // Destinations are recalculated after the intro, once special citizens and buildings
            // are in place.
            NpcCityManager.Mono.possibleDestinations= NpcCityManager.RecalculatePossibleDestinations();
            
            UnityTools.TryLog(Try.Catch(StartCreatures));
                        
            UnityTools.TryLog(Try.Catch(DecorManager.Mono.SpawnSavedDecors));
            
            UnityTools.TryLog(Try.Catch(QuestService.UpdatePlayerQuests));

            // These run after the Initialize callbacks registered through Services.Wait earlier in
            // the routine.
            UnityTools.TryLog(Try.Catch(TradeManager.Mono.InitializeTrades));
            UnityTools.TryLog(Try.Catch(TradersManager.Mono.InitializeTraders));
            UnityTools.TryLog(Try.Catch(ChallengeManager.Mono.InitializeChallenges));
            UnityTools.TryLog(Try.Catch(OffersManager.Mono.InitializeOffers));
            UnityTools.TryLog(Try.Catch(DiscountsManager.Mono.InitializeDiscounts));
            yield return null;
            // Collection happens between two yielded frames, after all managers are initialized
            // and before the city starts.
            GC.Collect();
            yield return null;

            Debug.Log("TIME SINCE LEVEL LOAD: " + Time.timeSinceLevelLoad + " s");
            Debug.Log("TIME SINCE START: " + Time.realtimeSinceStartup + " s");

            yield return StartCity();

            Debug.Log("StartCity complete");
            
            PetPairingManager petPairingManager = PetPairingManager.Mono;
            if (petPairingManager != null)
            {
                petPairingManager.UpdatePairing();
            }

            LightingService.Mono.SetCityLight();

            Debug.Log("pets and lighting started");
            bool cameraShow = GameStartup.Config.Game.CameraShow;
            if (cameraShow)
            {
                Debug.Log("IntroManager::Timeline => AUTOMATION_CAMERA_SHOW");
                CameraPreview.Show();
            }
            // Completing the entry from the start of the routine releases its slot in the window
            // queue.
            queueObject.Complete();
            CameraControl camera = CameraControl.Mono;
            if (camera != null) camera.ActivateUnboundCamera();

            // An extra one-second wait happens only for the main player on the primary tutorial
            // when no intro was played.
            if (Player.IsMain && !playMovie && Player.Tutorial.IsPrimaryTutorial())
            {
                yield return new WaitForSeconds(1.0f);
            }

            GameService service = GameService.Active;
            if (service != null) service.LoadComplete();

            yield return null;
            
            bool disableUpdates = GameStartup.Config.Automation.DisableCustomUpdates;
            if (disableUpdates)
            {
                Debug.Log("IntroManager::Timeline => AUTOMATION_DISABLE_CUSTOM_UPDATES");
                // Set only when the automation config disables custom updates.
                Runtime.Main.onlyGUI = true;
            }

            DateOfBirthEvent.INITIALIZE.Emit();

            Debug.Log("Age gate started");

            UnityTools.TryLog(Try.Catch(DebugStartAutomationRunnder));
        }
        #region Debug

        /// <summary>
        /// Yields nothing, so the routine resumes on the next step.
        /// </summary>
        static IEnumerator StartCity()
        {
            yield break;
        }

        /// <summary>
        /// Calls to this method compile only when DEBUG or UNITY_EDITOR is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG"), System.Diagnostics.Conditional("UNITY_EDITOR")]
        static void DebugStartCity() {
#region 
            if (GameStartup.Config.Graphics.HasFog) {
                RenderSettings.fog = GameStartup.Config.Graphics.Fog;
            }
            // An unknown action value throws ArgumentOutOfRangeException; None leaves the city
            // unchanged.
            switch (GameStartup.Config.City.Action) {
                case CityStartupConfig.CityAction.None:
                    break;
                case CityStartupConfig.CityAction.Clear:
                    Debug.Log("IntroManager::Timeline => AUTOMATION_CLEAN_CITY");
                    BuildingCheats.ClearCity();
                    break;
                case CityStartupConfig.CityAction.Fill:
                    Debug.Log("IntroManager::Timeline => AUTOMATION_FILL_CITY");
                    Services.Get<CityGenerator>().OldGenerator();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (GameStartup.Config.City.HideBuildingHovers) {
                BuildingCheats.HideBuildingHovers();
            }
            if (GameStartup.Config.City.RemoveAllNpc) {
                Debug.Log("IntroManager::Timeline => AUTOMATION_REMOVE_ALL_NPC");
                var npcManager = NpcManager.Mono;
                // The runtime NPC list is copied with ToList before despawning, so the loop does
                // not iterate the manager's own list while views are removed.
                npcManager.GetAllRuntimeNpcs().ToList().ForEach(x => x.TryDespawnView());
                var cityManager = Services.Get<NpcCityManager>();
                cityManager.StopCitizenSpawning();
            }
            if (GameStartup.Config.City.SpawnAllActionNpc) {
                Debug.Log("IntroManager::Timeline => AUTOMATION_SPAWN_ALL_NPC");
                NpcCheats.SpawnAllActionNpcs(1);
            }
            if (GameStartup.Config.City.MaximizeFloors) {
                Debug.Log("IntroManager::Timeline => AUTOMATION_MAX_FLOOR");
                BuildingCheats.MaxFloorsAll();
            }
#endregion
        }


        /// <summary>
        /// Try.Catch needs a delegate, and C# cannot create a delegate from a method marked
        /// Conditional, so this plain wrapper is passed instead.
        /// </summary>
        void DebugStartAutomationRunnder()
        {
            DebugStartAutomation();
        }

        /// <summary>
        /// Calls are compiled in when either DEBUG or UNITY_EDITOR is defined and removed
        /// otherwise.
        /// </summary>
        [System.Diagnostics.Conditional("UNITY_EDITOR"), System.Diagnostics.Conditional("DEBUG")]
        void DebugStartAutomation() {
#region
            var automation = GameStartup.Config.Automation;
            bool shouldAutostart = automation.AutoStart;
            float timeScale = GameStartup.Config.Time.Scale;
            // The time scale is set from the config whether or not automation auto-starts.
            Time.timeScale = timeScale;
            if (shouldAutostart) {
                SimpleBehaveAutomation.Mono.SetActive(true);
            }

            // A bot terminator is added to the main automation only when the automation config has
            // one.
            if (automation.HasTerminator) {
                var terminatorConfig = automation.Terminator;
                PlayerAutomation.MainAutomation.AddComponent(terminatorConfig.GetBotTerminator());
            }
            
            Debug.Log("Automation started");
#endregion
        }

        #endregion

        private static Action<RuntimeNpc> gbb;
    }
}

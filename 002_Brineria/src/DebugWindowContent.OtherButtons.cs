/*
 * Builds the "other" group of debug window controls and the static helpers they call.
 * CreateOtherButtons appends buttons and toggles to a caller-supplied DynamicArray, and each entry
 * carries a lambda that works on game services and singletons when clicked. The garden helpers
 * filter placed buildings by ID, sort them into grid order and start coroutines that act on one
 * building every 0.1 seconds. The save, terrain and quest helpers reload or rebuild game state
 * through GameService.Active and the Player data. SetCategory and SubmitButtons then tag finished
 * buffers and hand them to DebugWindow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings.Data;
using CityBuilder.Managers;
using JetBrains.Annotations;
using Brineria;
using Brineria.Game;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Automation;
using Brineria.Game.DLC;
using Brineria.Game.Jobs;
using Brineria.Game.UI.Windows;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Promises;
using TMPro;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Data;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Unity.Compatibility;
using UnityEngine;

#pragma warning disable 649, 108, 114

public partial class DebugWindowContent : MonoBehaviour
{
    protected static void CreateOtherButtons(DynamicArray<Brineria.Game.UI.Windows.DebugWindow.Button> buffer)
    {
        // Captured by the "Video mode" lambda below. It stays null until the first click with a
        // CameraControl present, so it holds the camera and quality values from before video mode
        // changed them, and later clicks reuse it.
        VideoModeState? videoModeDefaultState = null;
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
        {
            Name = "Unload unused assets", onClick = x => { Resources.UnloadUnusedAssets(); }
        });
        {
            Brineria.Game.UI.Windows.DebugWindow.Toggle guiOnlyToggle = new Brineria.Game.UI.Windows.DebugWindow.Toggle();
            guiOnlyToggle.Name = "Runtime GUI only";
            guiOnlyToggle.Active = false;
            // The toggle's Active value is copied straight into Main.onlyGUI, so the checkbox
            // state and the flag stay in step.
            guiOnlyToggle.onClick = x =>
            {
                var toggle = x as Brineria.Game.UI.Windows.DebugWindow.Toggle;
                Brineria.Runtime.Main.onlyGUI = toggle.Active;
            };
            buffer.Add(guiOnlyToggle);;
        }
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
        {
            Name = "Video mode",
            onClick = x =>
            {
                // With no CameraControl the click does nothing and no defaults are captured, so a
                // later click with a camera present still captures the right values.
                CameraControl mono = CameraControl.Mono;
                if (mono == null)
                {
                    return;
                }

                // Captured on the first click in either direction. Capturing before any change
                // means the restore branch always has values to write back.
                if (!videoModeDefaultState.HasValue)
                {
                    videoModeDefaultState = new VideoModeState
                    {
                        followTargetMinDistance = mono.Settings.followTarget.minDistance,
                        moveKeySens = mono.sensitivity.moveKeySens,
                        rotateKeySens = mono.sensitivity.rotateKeySens,
                        shadowDistance = QualitySettings.shadowDistance,
                        lodBias = QualitySettings.lodBias,
                        qualityLevel = QualitySettings.GetQualityLevel()
                    };
                }

                // Toggle off: restore the saved sensitivities, follow distance and quality
                // settings, and re-enable the range, unbound camera, crosshair and camera
                // Animator. The range, unbound-camera and crosshair flags are set to true rather
                // than to saved values.
                if (!(x as Brineria.Game.UI.Windows.DebugWindow.Toggle).Active)
                {
                    if (!videoModeDefaultState.HasValue)
                    {
                        return;
                    }

                    VideoModeState value = videoModeDefaultState.Value;
                    mono.rotationSettings.enableRange = true;
                    mono.sensitivity.moveKeySens = value.moveKeySens;
                    mono.sensitivity.rotateKeySens = value.rotateKeySens;
                    mono.Settings.unboundCamera.active = true;
                    mono.Settings.unboundCamera.unboundTerrain = true;
                    mono.Settings.followTarget.minDistance = value.followTargetMinDistance;
                    mono.Config.displayCrosshair = true;
                    QualitySettings.shadowDistance = value.shadowDistance;
                    QualitySettings.lodBias = value.lodBias;
                    QualitySettings.SetQualityLevel(value.qualityLevel);
                    Animator componentInChildren = mono.GetComponentInChildren<Animator>();
                    if (componentInChildren != null)
                    {
                        componentInChildren.enabled = true;
                    }

                    return;
                }

                // Toggle on: fixed values for recording. Key sensitivity 5, no follow distance, no
                // crosshair, a 20000 shadow distance, LOD bias 20 and quality level 4. The camera
                // Animator is disabled so it does not override the free camera.
                mono.rotationSettings.enableRange = false;
                mono.sensitivity.moveKeySens = 5;
                mono.sensitivity.rotateKeySens = 5;
                mono.Settings.unboundCamera.active = false;
                mono.Settings.unboundCamera.unboundTerrain = false;
                mono.Settings.followTarget.minDistance = 0;
                mono.Config.displayCrosshair = false;
                QualitySettings.shadowDistance = 20000;
                QualitySettings.lodBias = 20;
                QualitySettings.SetQualityLevel(4);
                Animator animator = mono.GetComponentInChildren<Animator>();
                if (animator != null)
                {
                    animator.enabled = false;
                }
            }
        });
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
        {
            Name = "Turn into constructions", onClick = x =>
            {
                IBuildingManager instance = Services.Get<IBuildingManager>();
                var placedBuildings = instance.PlacedBuildings;
                // Roads, electricity buildings and recreation buildings are skipped. Every other
                // building is closed and then put back into a construction site.
                for (int i = 0; i < placedBuildings.Count; i++)
                {
                    IPlacingBuilding placing = placedBuildings[i];
                    if (placing is IPlacingRoad)
                    {
                        continue;
                    }

                    if (placing.BuildingEntity.Category == BuildingClass.Electricity ||
                        placing.BuildingEntity.Category == BuildingClass.Recreation)
                    {
                        continue;
                    }

                    // The building is utilized and closed before the construction processor runs.
                    // Buildings without a processor stay closed and get no site.
                    placing.PlacingWrapper.complexBuilding.Utilize();
                    placing.PlacingWrapper.DispatchBuildingClosed();
                    if (placing.PlacingWrapper.constructionProcessor == null)
                    {
                        continue;
                    }

                    // Workers are spawned only after StartConstructionSite completes. The loop
                    // variable placing is declared inside the loop, so each callback acts on its
                    // own building.
                    placing.PlacingWrapper.constructionProcessor.StartConstructionSite().AsPromise().Done(() =>
                    {
                        placing.PlacingWrapper.constructionProcessor.NewSpawnWorkers().AsPromise();
                    });
                }
            }
        });
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
        {
            Name = "Finish base constructions", onClick = x =>
            {
                // dirty way to wait till construction set spawned
                Promises.PromiseHelpers.Delay(3).Done(() =>
                {
                    IBuildingManager instance = BRARIMEX.ServiceLocation.Services.Get<CityBuilder.Managers.IBuildingManager>();
                    var placedBuildings = instance.PlacedBuildings;
                    for (int i = 0; i < placedBuildings.Count; i++)
                    {
                        // Uses the same filter as "Turn into constructions", so this button acts
                        // on the buildings that one converted.
                        IPlacingBuilding placing = placedBuildings[i];
                        if (placing is IPlacingRoad)
                        {
                            continue;
                        }

                        if (placing.BuildingEntity.Category == BuildingClass.Electricity ||
                            placing.BuildingEntity.Category == BuildingClass.Recreation)
                        {
                            continue;
                        }
                         

                        // Each building waits a random 0 to 3 seconds, so the sites finish one
                        // after another instead of all in the same frame. The processor null check
                        // runs when the delay ends, not when the loop runs.
                        PromiseHelpers.Delay(UnityEngine.Random.Range(0f, 3f)).Done(()=>
                        {
                            if (placing.PlacingWrapper.constructionProcessor == null)
                            {
                                return;
                            }
                            
                            // HasBase is false while FinishBaseConstruction runs and is set back
                            // to true only after the base is rebuilt in the callback.
                            placing.PlayerBuildingEntity.HasBase =false;
                            
                            placing.PlacingWrapper.constructionProcessor.FinishBaseConstruction()
                                .AsPromise()
                                .Done(() =>
                                {
                                    // The worker sequence is copied to a list before iterating.
                                    // Each worker fades its alpha from 1 to 0 over 0.3 seconds and
                                    // is despawned only when its fade ends.
                                    var workers = placing.GetConstructionWorkers().ToList();
                                    workers.ForEach(p =>
                                    {
                                        AlphaComponent.Fade(p.GameObject, 1, 0, 0.3f, () => { p.TryDespawnView(); });
                                    });

                                    // Order of steps: remove the construction site, build the
                                    // base, mark HasBase, then dispatch the opened event so
                                    // listeners see the finished building.
                                    placing.PlacingWrapper.constructionProcessor.RemoveConstruction().AsPromise();

                                    placing.PlacingWrapper.BuildBaseConstruction().AsPromise();

                                    placing.PlayerBuildingEntity.HasBase = true;
                                    
                                    placing.PlacingWrapper.DispatchBuildingOpened();

                                });
                        });
                    }
                });
            }
        });
        // Both NPC toggles call a Toggle method on the Spawner and do not read Active. The
        // checkbox starts true and flips in step with each click.
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
        {
            Name = "Humans", Active = true, onClick = x => { Spawner.Mono.ToggleHidePeople(); }
        });
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
        {
            Name = "Cars", Active = true, onClick = x => { Spawner.Mono.ToggleHideVehicles(); }
        });
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
        {
            Name = "Hovers", Active = true
        }.SetOnClick(x =>
        {
            // The toggle's new Active state chooses the call, so unchecking hides building hovers
            // and checking shows them.
            if (!x.Active)
            {
                BuildingCheats.HideBuildingHovers();
            }
            else
            {
                BuildingCheats.ShowBuildingHovers();
            }
        }));
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
        {
            Name = "Show Stats", Active = false
        }.SetOnClick(x =>
        {
            // If there is no Stats instance, the click only changes the checkbox.
            if (Stats.Instance != null)
            {
                Stats.Instance.ShowStats = x.Active;
            }
        }));
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
        {
            Name = "Stop spawning npcs", onClick = x =>
            {
                Spawner mono = Spawner.Mono;
                mono.StopSpawning();
            }
        });
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
            {
                Name = "Start spawning npcs", onClick = x =>
                {
                    Spawner mono = Spawner.Mono;
                    mono.StartSpawning();
                }
            }
        );
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
            {
                Name = "Remove all npcs", onClick = x =>
                {
                    Spawner mono = Spawner.Mono;
                    mono.RemoveAll();
                }
            }
        );
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
            {
                Name = "Batch",
                onClick = (x) =>
                {
                    // If no IBatchMaster is registered, Batch and UnBatch do nothing.
                    IBatchMaster instance = Services.Get<IBatchMaster>();
                    if (instance == null)
                        return;
                    instance.BatchAll();
                }
            }
        );
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
            {
                Name = "UnBatch",
                onClick = (x) =>
                {
                    IBatchMaster instance = Services.Get<IBatchMaster>();
                    if (instance == null)
                        return;
                    instance.UnbatchAll();
                }
            }
        );
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
            {
                Name = "Display Stats", Active = false,
                onClick = (x) =>
                {
                    var t = x as Brineria.Game.UI.Windows.DebugWindow.Toggle;
                    if (t != null)
                        Stats.Instance.ShowStats = t.Active;
                }
            }
        );
        // Alt+N flips this toggle without opening the window. Its Active value is passed to
        // EventSystemTools.SetActiveEvents.
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
        {
            Name = "Event System", Active = true,
            onClick = (x) =>
            {
                var t = x as Brineria.Game.UI.Windows.DebugWindow.Toggle;
                if (t != null)
                    EventSystemTools.SetActiveEvents(t.Active);
            },
            HotKey = KeyCode.N,
            Modifier = EventModifiers.Alt
        });


        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
            {
                Name = "Terrain", Active = true, onClick = (x) =>
                {
                    // The component's current enabled flag is flipped, and the toggle's Active
                    // value is not read.
                    var terrainComponent = GameObject.FindObjectOfType<Terrain>();
                    terrainComponent.enabled = !terrainComponent.enabled;
                }
            }
        );

        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
            {
                Name = "Shadows", Active = true, onClick = (x) =>
                {
                    Light light = SunComponent.Instance.lightSrc;
                    // Flips between None and Soft. A light that starts with Hard shadows goes to
                    // None on the first click and to Soft on the next.
                    light.shadows = light.shadows == LightShadows.None ? LightShadows.Soft : LightShadows.None;
                }
            }
        );

        // One button per configured map. Because map is declared inside the loop, each lambda
        // keeps its own entry: with maps "A" and "B", the buttons "Switch to A" and "Switch to B"
        // call ChangeTerrain("A") and ChangeTerrain("B").
        for (int i = 0; i < MapConfigStorage.Default().maps.TryCount(); i++)
        {
            MapEntity map = MapConfigStorage.Default().maps[i];

            string buttonName = "Switch to " + map.name;
            Action onClickAction = () => { ChangeTerrain(map.name); };
            buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
            {
                Name = buttonName,
                onClick = (x) => { onClickAction(); }
            });
        }

        // The initial Active value is read once, when the buttons are built. Turning sound on also
        // asks for the "music" track.
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
        {
            Name = "Sounds", Active = SoundManager.Instance && SoundManager.Instance.Enabled
        }.SetOnClick(x =>
        {
            if (SoundManager.Instance == null)
            {
                return;
            }

            SoundManager.Instance.Enabled = x.Active;
            if (x.Active)
            {
                SoundManager.Instance.TryPlayMusic("music");
            }
        }));

        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Toggle
        {
            Name = "Sound Logs", Active = SoundManager.Instance && SoundManager.Instance.showLog
        }.SetOnClick(x =>
        {
            if (SoundManager.Instance == null)
            {
                return;
            }

            SoundManager.Instance.showLog = x.Active;
        }));

        // F5 and F6 run the garden helpers below without opening the window.
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
        {
            HotKey = KeyCode.F5, Name = "Plant all",
            onClick = PlantAllGardens
        });
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
        {
            HotKey = KeyCode.F6, Name = "Harvest all", onClick = HarvestAllGardens
        });
        // Alt+R asks the DlcService from Domain.App to download the latest packs. This entry has
        // no Name.
        buffer.Add(new Brineria.Game.UI.Windows.DebugWindow.Button
        {
            HotKey = KeyCode.R, Modifier = EventModifiers.Alt,
            onClick = (button) =>
            {
                Domain.App.GetObject<DlcService>().DownloadLatestPacks();
            }
        });
    }

    private static void HarvestAllGardens(Brineria.Game.UI.Windows.DebugWindow.Button obj)
    {
        // The coroutine is started through AsPromise and the method returns at once.
        HarvestAll().AsPromise();
    }

    private static IEnumerator HarvestAll()
    {
        // Only placed buildings whose entity ID is in this list are visited.
        List<int> buildingIDs = new List<int>
        {
            1044
        };

        float secondsDelay = 0.1f;

        List<IPlacingBuilding> placingBuildings = Services.Get<IBuildingManager>().PlacedBuildings
            .Where(x => buildingIDs.Contains(x.BuildingEntity.ID))
            .ToList();

        var orderedBuildings = OrderedBuildings(placingBuildings).ToList();
        // Buildings are handled one per 0.1 seconds in grid order, so ten matching buildings take
        // about one second.
        for (int i = 0; i < orderedBuildings.Count; i++)
        {
            var placingBuilding = orderedBuildings[i];
            placingBuilding.BuildingIconManager.CollectMoney(false);

            yield return new WaitForSeconds(secondsDelay);
        }
    }

    /// <summary>
    /// Example: centres at z 1.6 and z 2.4 both round to row 2. There, x 0.2 (rounded to 0) comes
    /// before x 3.4 (rounded to 3).
    /// </summary>
    private static IEnumerable<IPlacingBuilding> OrderedBuildings(List<IPlacingBuilding> placingBuildings)
    {
        // Buildings are visited row by row: by z, then x, both rounded to whole cells. Ties on the
        // rounded position fall back to the exact z.
        return placingBuildings
            .OrderBy(x => Mathf.RoundToInt(x.BuildingMovementResult.CenterPoint.z))
            .ThenBy(x => Mathf.RoundToInt(x.BuildingMovementResult.CenterPoint.x))
            .ThenBy(y => y.BuildingMovementResult.CenterPoint.z);
    }

    private static void PlantAllGardens(Brineria.Game.UI.Windows.DebugWindow.Button btn)
    {
        int plantingJobID = 143;
        List<int> buildingIDs = new List<int>
        {
            1044
        };
        float secondsDelay = 0.1f;
        // The job's duration is divided by 30 to give the step that DelayedSpeedup adds on each
        // pass. A 60-second job gives a step of 2.
        JobEntity plantingJob = GameData.Jobs.GetByID(plantingJobID);
        float jobDuration = plantingJob.duration;
        float modifier = jobDuration / 30;

        List<IPlacingBuilding> placingBuildings = Services.Get<IBuildingManager>().PlacedBuildings
            .Where(x => buildingIDs.Contains(x.BuildingEntity.ID))
            .ToList();


        // True once every selected building has no contract or a completed one. An empty selection
        // makes All return true at once.
        Func<bool> condition = () => placingBuildings.All(x =>
            (x.PlayerBuildingEntity.Contract == null || x.PlayerBuildingEntity.Contract.IsComplete()));

        // The static flag is set before either coroutine starts, so every building touched below
        // sees it.
        ComplexBuilding.ForceDecorTween = true;

        var orderedBuildings = OrderedBuildings(placingBuildings).ToList();
        // The visit loop and the speed-up loop run at the same time. The speed-up loop stops on
        // the contract condition, not when the visit loop ends.
        PlantAll(plantingJobID, buildingIDs, secondsDelay, orderedBuildings).AsPromise();

        DelayedSpeedup(0.5f, secondsDelay, modifier, condition).AsPromise();
    }

    /// <summary>
    /// Waits initialDelay, then every delay seconds passes amount to Ticker.TickEvery and adds
    /// amount seconds to the GameTime offset. With a step of 2 and a delay of 0.1, game time moves
    /// about 20 seconds per real second.
    /// </summary>
    private static IEnumerator DelayedSpeedup(float initialDelay, float delay, float amount, Func<bool> placingBuildings)
    {
        yield return new WaitForSeconds(initialDelay);
        // A do-while loop, so at least one step runs even if the condition is already true after
        // the first wait.
        do
        {
            yield return new WaitForSeconds(delay);
            Ticker.TickEvery(amount);
            GameTime.AccumulateOffset(TimeSpan.FromSeconds(amount));
        } while (!placingBuildings());
    }

    private static IEnumerator PlantAll(int plantingJobID, List<int> buildingIDs, float secondsDelay,
        List<IPlacingBuilding> orderedBuildings)
    {
        // Visits the buildings in the given order with a secondsDelay gap after each, calling
        // CollectMoney(false) on its icon manager.
        for (int i = 0; i < orderedBuildings.Count; i++)
        {
            var placingBuilding = orderedBuildings[i];

            placingBuilding.BuildingIconManager.CollectMoney(false);

            yield return new WaitForSeconds(secondsDelay);
        }

        yield break;
    }

    private static void ResetPlayerQuests()
    {
        // All quest collections are cleared and the caches dropped before QuestService rebuilds
        // the active list from scratch.
        Player.Quests.QuestsEntities.Clear();
        Player.Quests.ActivePlayerQuests.Clear();
        Player.Quests.Active.Clear();
        Player.Quests.DoneContentQuestIds.Clear();
        QuestService.ClearCaches();
        QuestService.UpdatePlayerQuests();

        // After the rebuild, each active static quest whose level condition is below the player's
        // level is marked done. At level 5, a level-3 quest is marked done, and a level-5 quest
        // stays active.
        foreach (IQuestEntity quest in Player.Quests.Active)
        {
            StaticQuestEntity staticQuestEntity = quest as StaticQuestEntity;
            if (staticQuestEntity == null)
            {
                continue;
            }

            if (staticQuestEntity.LevelCondition() >= Player.Level)
            {
                continue;
            }

            Player.Quests.DoneQuestIds.Add(staticQuestEntity.ID);
        }

        // Runs after DoneQuestIds is filled, so the quests marked done are counted when quests and
        // assistance are refreshed.
        QuestService.UpdatePlayerQuestsAndAssist();
    }

    private static void SwitchAutomation(bool turnOn, float timeScale)
    {
        PlayerAutomation.MainAutomation.SetActive(turnOn);
        // Time.timeScale scales Unity's game time for the whole app, not only for automation.
        Time.timeScale = timeScale;
    }

    /// <summary>
    /// Resolved from Services on every access, nothing is cached.
    /// </summary>
    protected static CityGenerator cityGenerator => Services.Get<CityGenerator>();

    protected static void ChangeTerrain(string name)
    {
        var player = GameService.Active.Player;
        // The save is written with the new scene name before the view is unloaded and loaded
        // again, so the reload uses the chosen map.
        player.City.Entity.SceneName = name;
        GameService.Active.SaveGame();
        GameService.Active.View.ActiveView.UnloadView();
        GameService.Active.View.ActiveView.LoadView();
    }

    protected static void LoadSaveByPath(string path)
    {
        GameService.Active.LoadGameXml(UnityFile.ReadAllText(path));
    }

    public static void LoadTutorialCompleteSave()
    {
        // Both preset loaders read a TextAsset from Resources and pass true as the second
        // LoadGameXml argument.
        string text =
            UnityEngine.Resources.Load<TextAsset>("Saves/skip_tutorial.xml").text;

        GameService.Active.LoadGameXml(text, true);
    }

    public static void LoadHiLevelState()
    {
        string text = Resources.Load<TextAsset>("Saves/hi_level_save").text;
        GameService.Active.LoadGameXml(text, true);
    }

    public static void LoadSaveByText(string text, bool ignoreUserID = true)
    {
        // Ignored while the loading UI is up, so a second load cannot start over one in progress.
        if (GameService.Active.View.ActiveView.IsLoadingUI)
        {
            return;
        }

        PlayerSave playerSave = GameSaveService.XmlToPlayerSave(text);
        if (playerSave == null)
        {
            UnityEngine.Debug.LogError("Can't parse save");
            return;
        }

        // By default the player ID is set to 0 and OfflineID is set to null, so the loaded save
        // keeps neither value from the file.
        if (ignoreUserID)
        {
            playerSave.player.SetPlayerID(0);
            playerSave.player.OfflineID = null;
        }

        GameService.Active.LoadGame(playerSave);
    }

    /// <summary>
    /// A lazy iterator: each button's Category is set only when the sequence is enumerated, just
    /// before that button is yielded.
    /// </summary>
    protected static IEnumerable<T> SetCategory<T>(string category, IEnumerable<T> buttons)
        where T : Brineria.Game.UI.Windows.DebugWindow.Button
    {
        foreach (T button in buttons)
        {
            button.Category = category;
            yield return button;
        }
    }

    protected static void SetCategory(string category, DynamicArray<Brineria.Game.UI.Windows.DebugWindow.Button> buttons)
    {
        // Only the first size slots of the backing array hold buttons, so the loop stops at size,
        // not at the array length.
        for (int j = 0; j < buttons.size; j++)
        {
            buttons.array[j].Category = category;
        }
    }

    protected static void SubmitButtons<T>(DynamicArray<T> buttons)
        where T : Brineria.Game.UI.Windows.DebugWindow.Button
    {
        // Every filled slot is handed to DebugWindow.AddButton. The buffer is then cleared so the
        // caller can fill it again.
        for (int i = 0; i < buttons.size; i++)
        {
            Brineria.Game.UI.Windows.DebugWindow.AddButton(buttons.array[i]);
        }

        buttons.Clear();
    }
    private static void OnValidateSavesClick(Brineria.Game.UI.Windows.DebugWindow.Button x) {  ValidateSaves(); }
    private static void OnNewGameClick(Brineria.Game.UI.Windows.DebugWindow.Button x) { GameService.Active.NewGame(); }
    private static void OpenAllBaseConstructions(Brineria.Game.UI.Windows.DebugWindow.Button x)
    {
        // Calls the contract cheat to open the base construction of every building in the player's
        // city.
        foreach (PlayerBuilding building in Player.City.Entity.GetBuildings())
        {
            Brineria.Game.ContractService.Cheats.OpenBaseConstruction(building);
        }
    }

    [Serializable]
    public partial class ResourceButton : Brineria.Game.UI.Windows.DebugWindow.Button
    {
        public int value;
    }
}

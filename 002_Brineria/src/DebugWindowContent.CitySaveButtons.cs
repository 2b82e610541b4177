/*
 * Builds the debug window's entries for the city, the store setting and saves. Each Create method
 * appends Button or Toggle objects to the caller's DynamicArray, and each entry carries a handler
 * that runs only when it is pressed. City handlers pass work to BuildingCheats, CityGenerator, the
 * building manager and the active player's city. Save entries load quick saves, loose XML files
 * under the player save folder, or TextAssets under a "saves" Resources folder. The list of save
 * files is read once, while the buttons are built. SetCanvasesEnable records its state in the
 * shared canvasEnabled field before switching canvases.
 */
using System;
using System.IO;
using System.Linq;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Building;
using CityBuilder.Managers;
using Brineria;
using Brineria.Game;
using Brineria.Game.Trades;
using Brineria.Game.UI.Windows;
using Promises;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using BRARIMEX.Unity.Compatibility;
using UnityEngine;
using Button = Brineria.Game.UI.Windows.DebugWindow.Button;
using Toggle = Brineria.Game.UI.Windows.DebugWindow.Toggle;

public partial class DebugWindowContent : MonoBehaviour
{
    /// <summary>
    /// Entries are appended in the order written and nothing is cleared first, so calling this
    /// twice on one buffer adds every entry twice.
    /// </summary>
    protected static void CreateCityButtons(DynamicArray<Button> buffer)
    {
        buffer.Add(new Toggle
        {
            Name = "Debug village traders",
            Active = TradersManager.DEBUG_VILLAGE_TRADERS,
        }.SetOnClick(x =>
        {
            // The static flag is updated first, so switching the toggle off only clears the flag
            // and leaves timers and traders untouched.
            TradersManager.DEBUG_VILLAGE_TRADERS = x.Active;
            if (x.Active == false)
                return;
            
            // Both loops walk the backing arrays only up to size, so only the used slots are
            // visited.
            for (var i = 0; i < Player.Traders.Traders.size; ++i)
            {
                var trader = Player.Traders.Traders.array[i];
                for (var j = 0; j < trader.Locations.size; ++j)
                {
                    var location = trader.Locations.array[j];
                    // Locations the trader lives at are skipped, and so are locations without a
                    // cooldown timer; only the remaining timers are shortened.
                    if (location.LivesHere)
                        continue;
                    var timer = location.CooldownTimer;
                    if (timer == null)
                        continue;
                    
                    // The original start is rebuilt as completion time minus duration. For
                    // example, completion 1000 with duration 300 gives start 700, and an endTime
                    // of 1008 makes the new duration 308. The span passed to UnixNextTime comes
                    // from integer Random.Range, which excludes its upper bound, so it is 5 to 9
                    // whole seconds.
                    var startTime = timer.Data.CompleteTime - timer.GetDuration();
                    var endTime = Brineria.Game.GameTime.UnixNextTime(TimeSpan.FromSeconds(UnityEngine.Random.Range(5, 10)));
                    // The duration is set before CompleteByTime so that both describe the same
                    // start-to-end span.
                    timer.duration = endTime - startTime;
                    timer.CompleteByTime(endTime);
                }
            }
            
            // Traders are reinitialized once, after every timer has been changed.
            TradersManager.Mono.InitializeTraders();
        }));

        buffer.Add(new ResourceButton
        {
            Name = "People",
            value = 50,
        }.SetOnClick(x => Player.City.Produce += CityResources.Create(CityResourceType.People, x.value)));

        // The same handler with a negative value subtracts 50 people through the CityResources
        // addition.
        buffer.Add(new ResourceButton
        {
            Name = "People",
            value = -50,
        }.SetOnClick(x => Player.City.Produce += CityResources.Create(CityResourceType.People, x.value)));

        buffer.Add(new ResourceButton
        {
            Name = "Electricity",
            value = 50,
        }.SetOnClick(x => Player.City.Produce += CityResources.Create(CityResourceType.Electricity, x.value)));

        buffer.Add(new ResourceButton
        {
            Name = "Ecology",
            value = 50,
        }.SetOnClick(x => Player.City.Produce += CityResources.Create(CityResourceType.Ecology, x.value)));

        buffer.Add(new Button
        {
            Name = "Recalculate"
        }.SetOnClick(x =>
        {
            // Only triggers UpdateResources on the active player's city and sets no value itself.
            Brineria.GameService.ActivePlayer.City.UpdateResources();
        }));

        buffer.Add(new Button
        {
            Name = "Max Upgrade All"
        }.SetOnClick(x =>
        {
            // The building manager is looked up on each click, not when the button is created.
            var bm = BRARIMEX.ServiceLocation.Services.Get<IBuildingManager>();

            foreach (var playerPlacingBNuilding in bm.PlacedBuildings)
            {
                // Buildings without a player entity are skipped, because floors and base are read
                // and written on that entity.
                if (playerPlacingBNuilding.PlayerBuildingEntity == null)
                    continue;
                
                var maxFloor = playerPlacingBNuilding.BuildingEntity.GetSettings().MaxFloors;

                // Buildings already at their maximum floor count get no request.
                if (playerPlacingBNuilding.PlayerBuildingEntity.Floors == maxFloor)
                    continue;

                BuildingOperationRequest.Execute(new BuildingOperationRequest(playerPlacingBNuilding.PlayerBuildingEntity)
                {
                    Floors = maxFloor,
                    Upgrade = true,
                    AnimateFloors = true
                });
                // Floors and HasBase are also assigned directly after the request. A second click
                // then finds Floors equal to maxFloor and skips the building.
                playerPlacingBNuilding.PlayerBuildingEntity.Floors = maxFloor;
                playerPlacingBNuilding.PlayerBuildingEntity.HasBase = true;
            }

        }));

        buffer.Add(new Button
        {
            Name = "Rotate Constructions"
        }.SetOnClick(x =>
        {
            var bm = BRARIMEX.ServiceLocation.Services.Get<IBuildingManager>();

            foreach (var playerPlacingBNuilding in bm.PlacedBuildings)
            {
                // Roads are excluded; every other placed building has ChangeRotation called once
                // per click.
                if (playerPlacingBNuilding is IPlacingRoad)
                    continue;
                playerPlacingBNuilding.ChangeRotation();
            }
        }));

        buffer.Add(new Button
        {
            Name = "Clear City",
        }.SetOnClick(x => BuildingCheats.ClearCity()));

        buffer.Add(new Button
        {
            Name = "Decorate",
        }.SetOnClick(x => BuildingCheats.RandomDecorationsAll()));

        buffer.Add(new Button
        {
            Name = "Persistent",
        }.SetOnClick(x => BuildingCheats.SpawnAllPersistentDecorations()));

        buffer.Add(new Button
        {
            Name = "Break all",
        }.SetOnClick(x => BuildingCheats.BreakCityDecors()));

        buffer.Add(new Button
        {
            Name = "Fix all",
        }.SetOnClick(x => BuildingCheats.FixCityDecors()));

        buffer.Add(new Button
        {
            Name = "Toggle all",
        }.SetOnClick(x => BuildingCheats.ToggleCityDecors()));

        {
            // highlightedDecors is captured by this one toggle's handler and persists between
            // clicks. Each click destroys the previous highlight object before deciding whether to
            // make a new one, so repeated activation never leaves two behind.
            GameObject highlightedDecors = null;
            buffer.Add(new Toggle
            {
                Name = "Highlight all"
            }.SetOnClick(x =>
            {
                if (highlightedDecors != null)
                    GameObject.Destroy(highlightedDecors);

                if (x.Active == false)
                    return;

                highlightedDecors = BuildingCheats.HighlightCityDecors();
            }));
        }

        buffer.Add(new Button
        {
            Name = "Open Base",
        }.SetOnClick(x => BuildingCheats.OpenBase()));

        // Alt+L triggers this entry from the keyboard; the next entry uses Alt+K.
        buffer.Add(new Button
        {
            Name = "Launch Contracts",
            HotKey = KeyCode.L,
            Modifier = EventModifiers.Alt
        }.SetOnClick(x => BuildingCheats.LaunchAllContracts()));

        buffer.Add(new Button
        {
            Name = "Collect Contracts",
            HotKey = KeyCode.K,
            Modifier = EventModifiers.Alt
        }.SetOnClick(x => BuildingCheats.CollectAllContracts()));

        buffer.Add(new Button
        {
            Name = "Generate New City",
        }.SetOnClick(x => Services.Get<CityGenerator>().NewGenerator()));

        buffer.Add(new Button
        {
            Name = "Fill City",
        }.SetOnClick(x => Services.Get<CityGenerator>().OldGenerator()));

        // The generator calls return promises that are wrapped with AsCancelable. The click
        // handler returns without waiting for them.
        buffer.Add(new Button
        {
            Name = "Generate Agenskalns",            
        }.SetOnClick(x => Services.Get<CityGenerator>().GenerateOneXOne().AsCancelable()));

        buffer.Add(new Button
        {
            Name = "Generate Adazhi",
        }.SetOnClick(x => Services.Get<CityGenerator>().GenerateForestTown().AsCancelable()));

        buffer.Add(new Button
        {
            Name = "Clear generation area",
        }.SetOnClick(x => Services.Get<CityGenerator>().ClearGenerationArea()));

        buffer.Add(new Button
        {
            Name = "All buildings",
        }.SetOnClick(x => Services.Get<CityGenerator>().GenerateAllCategories()));

        buffer.Add(new Toggle
        {
            Name = "Always info",
            Active = BuildingEntity.ALWAYS_SHOW_INFO,
        }.SetOnClick(x => BuildingEntity.ALWAYS_SHOW_INFO = x.Active));

        // Active starts as true without reading landPollBase, so the toggle's state may differ
        // from the object until the first click.
        buffer.Add(new Toggle
        {
            Name = "Delimiters",
            Active = true,
        }.SetOnClick(x => TerritoryDelimiterManager.Mono.landPollBase.SetActive(x.Active)));

        buffer.Add(new Toggle
        {
            Name = "Show names",
            Active = false,
        }.SetOnClick(x =>
        {
            if (x.Active)
                WindowService.ObjectNames.ShowAllNames();
            else
                WindowService.ObjectNames.HideAllNames();
        }));
        
        buffer.Add(new Button
        {
            Name = "Restore visit time",
            onClick = x =>
            {
                var sun = SunComponent.Instance;
                // The sun's clock is set to the city's visit-time value, and its speed is zeroed
                // so it stays there.
                sun.Now = GameService.ActivePlayer.City.VisitLocalTime;
                sun.timeSpeed = 0;
            },
        });

        buffer.Add(new Button
        {
            Name = "Visit random trader",
            onClick = x =>
            {
                // Uses the first world trade rather than a random one; with no trades the click
                // does nothing.
                var trade = GameService.ActivePlayer.Trades.WorldTrades.FirstOrDefault();
                if (trade != null)
                {
                    WorldTradeTools.Mono.GenerateSave(trade, true);
                }
            },
        });
    }

    protected static void CreateStoreButtons(DynamicArray<Button> buffer)
    {
        buffer.Add(new Button
        {
            Name = "Use Max Limits",
            onClick = it =>
            {
                // Flips a static flag. onRepaint rebuilds the label from Name on every repaint, so
                // the [ON]/[OFF] suffix follows the flag without accumulating.
                PlayerCity.useConstructionMaxCount = !PlayerCity.useConstructionMaxCount;
            },
            onRepaint = it =>
            {
                it.Content.text = it.Name + (PlayerCity.useConstructionMaxCount ? " [ON]" : " [OFF]");
            },
        });
    }

    protected static void CreateSavesButtons(DynamicArray<Button> buffer)
    {
        // F2 and F3 serve as hotkeys for quick save and quick load.
        buffer.Add(new Button
        {
            Name = "Quick save",
            HotKey = KeyCode.F2,
        }.SetOnClick(OnQuickSave));

        buffer.Add(new Button
        {
            Name = "Quick load",
            HotKey = KeyCode.F3,
        }.SetOnClick(OnQuickLoad));

        buffer.Add(new Button
        {
            Name = "Purge save",
            AlwaysShow = true
        }.SetOnClick(it =>
        {
            GameCheats.ClearSaveFolder();
        }));

        // XML files anywhere below the folder of PlayerSavePath, subfolders included, each get a
        // button. The full path is stored in Context, so the handler loads that exact file even
        // when two files share a display name.
        var dirName = Path.GetDirectoryName(GameSaveLegacy.PlayerSavePath);
        var files = UnityDirectory.GetFiles(dirName, "*.xml", SearchOption.AllDirectories);
        foreach (var file in files)
        {
            buffer.Add(new Button
            {
                Name = Path.GetFileNameWithoutExtension(file),
                Context = file,
            }
            .SetOnClick(x =>
            {
                LoadSaveByPath((string)x.Context);
                DebugWindow.Close();
            }));
        }

        var prefix = "saves";
        // Resource assets are loaded here only to read their names and are unloaded right away. A
        // click loads the asset again by "saves/" plus the name.
        var resourcesSaves = Resources.LoadAll(prefix, typeof(TextAsset));
        foreach (var resourcesSave in resourcesSaves)
        {
            buffer.Add(new Button
            {
                Name = resourcesSave.name,
            }
            .SetOnClick(x =>
            {
                var textAsset = Resources.Load(prefix + "/" + x.Name, typeof(TextAsset)) as TextAsset;
                // If the asset can't be loaded, the click returns and the window stays open.
                if (textAsset == null)
                    return;
                LoadSaveByText(textAsset.text, true);
                // The asset is unloaded once its text has been handed to LoadSaveByText.
                Resources.UnloadAsset(textAsset);
                DebugWindow.Close();
            }));
            Resources.UnloadAsset(resourcesSave);
        }
    }

    private static void OnQuickLoad(Button button)
    {
        // Presses are ignored while the loading UI is shown, so a second press can't start another
        // load.
        if (GameService.Active.View.ActiveView.IsLoadingUI)
            return;

        var saveInfo = GameSaveService.GetQuickSaveInfoXml(0);
        // The file name is built from slot 0's prefix and file type and resolved under
        // GameSaveService.DirectoryPath.
        var saveName = saveInfo.prefix + saveInfo.fileType;

        byte[] protobufBuffer;
        var bytesRead = GameSaveService.ReadBytesFromFile(GameSaveService.DirectoryPath + "/" + saveName, out protobufBuffer);

        // A negative byte count marks a failed read. It is logged, and nothing is loaded.
        if (bytesRead < 0)
        {
            Debug.LogError("Can't load quick save");
            return;
        }

        // A null result means the bytes could not be turned into a player save.
        var playerSave = GameService.Active.SaveService.XmlBytesToPlayerSave(protobufBuffer);

        if (playerSave == null)
        {
            Debug.LogError("Can't parse quick save");
            return;
        }

        GameService.Active.LoadGame(playerSave, true);
    }

    private static void OnQuickSave(Button button)
    {
        // Saves the current player save to the quick slot. Only a non-negative result is logged,
        // so a failure produces no message here.
        var bytesRead = GameService.Active.SaveService.QuickSave(GameService.Active.PlayerService.Save);

        if (bytesRead >= 0)
        {
            Debug.Log("Quick save");
        }
    }

    private static void SetCanvasesEnable(bool isEnabled)
    {
        // The shared flag is updated before the scan, even if no canvas is found.
        canvasEnabled = isEnabled;

        Canvas[] componentsInChildren = UnityEngine.Object.FindObjectsOfType<Canvas>();
        foreach (Canvas component in componentsInChildren)
        {
            // Screen-space-overlay canvases are left as they are. Every other canvas is switched,
            // together with its world camera if it has one, so a camera shared with other content
            // is switched as well.
            if (component.renderMode != RenderMode.ScreenSpaceOverlay)
            {
                component.enabled = isEnabled;

                var cam = component.worldCamera;
                if (cam != null)
                {
                    cam.enabled = isEnabled;
                }
            }
        }
    }
}

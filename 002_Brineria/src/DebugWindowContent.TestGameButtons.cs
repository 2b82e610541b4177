/*
 * Fills the debug window's button lists with cheat and tooling actions. Each static Create method
 * appends Button or Toggle entries to a buffer the caller supplies, and each entry's onClick
 * closure runs later, when that entry is pressed. The closures reach game state through static
 * cheat helpers, the service locator and singleton components. At build time the code only reads
 * one toggle's initial flag and loops over game data to label the per-class and per-profession
 * buttons. Several actions close the debug window after running so the game view is visible again.
 */
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Managers;
using Fabric;
using Brineria;
using Brineria.Game;
using Brineria.Game.Config;
using Brineria.Game.UI;
using Brineria.Game.UI.Windows;
using Brineria.MVCS;
using Brineria.UI;
using Promises;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using UnityEngine.UI;
using AutonomousBehaviorDescription = Brineria.Game.AutonomousBehaviorDescription;
using IHaveName = Brineria.Game.IHaveName;
using ItemCollectionEntity = Brineria.Game.ItemCollectionEntity;
using Button = Brineria.Game.UI.Windows.DebugWindow.Button;
using Toggle = Brineria.Game.UI.Windows.DebugWindow.Toggle;
using Toggle1 = UnityEngine.UI.Toggle;
using Category = Brineria.Game.UI.ConstructionsWindowTools.Category;
using GameEntity = Brineria.Game.GameEntity;
using Main = Brineria.Main;
using ConfigSourceType = Project.Game.Configuration.ConfigSourceType;
using UnityObject = UnityEngine.Object;

public partial class DebugWindowContent : MonoBehaviour
{
    /// <summary>
    /// Appends entries in display order, so the order of the Add calls is the order in the window.
    /// </summary>
    protected static void CreateTestButtons(DynamicArray<Button> buffer)
    {
       // Active copies the flag's value once, when the list is built; the click flips the static
       // flag itself.
       buffer.Add(new Toggle
        {
            Name = "Maui's morph",
            Active = NpcCityManager.NpcShortcuts.AnimateMauiChest,
            onClick = x =>
            {
                NpcCityManager.NpcShortcuts.AnimateMauiChest = !NpcCityManager.NpcShortcuts.AnimateMauiChest;                        
            }
        });  

        // Unlike the toggle above this one sets no Active, and each click just inverts the static
        // CanStop flag.
        buffer.Add(new Toggle
        {
            Name = "BlockRandomStopping",
            onClick = x =>
            {
                AutonomousBehaviorDescription.CanStop = !AutonomousBehaviorDescription.CanStop;                        
            }
        });  
        
        buffer.Add(new Button
        {
            Name = "Test scene",
            onClick = x => { ChangeTerrain(GameLevels.Development); }
        });        
        
        buffer.Add(new Button
        {
            Name = "All Buildings(w/o upgrades)",
            onClick = x => { cityGenerator.GenerateAllCategories(); }
        });            
        // Buildings tagged OLD are filtered out before generation; the returned result is wrapped
        // with AsProxy and Replay(true) is called on it.
        buffer.Add(new Button
        {
            Name = "All Buildings(w/ upgrades)",
            onClick = x => { cityGenerator.GenerateWithUpgrades(GameData.Buildings.Where(entity => !TagUtility.HasTag(entity, GameTags.OLD))).AsProxy().Replay(true); }
        });        
        
        // The argument is the fraction passed to SpawnAllActionNpcs: 0.5 here, 0.2 and 1.0 in the
        // next two buttons.
        buffer.Add(new Button
        {
            Name = "Create [50% Action] NPCs",
            onClick = x => { NpcCheats.SpawnAllActionNpcs(0.5f); }
        });        
            
        buffer.Add(new Button
        {
            Name = "Create [20% Action] NPCs",
            onClick = x => { NpcCheats.SpawnAllActionNpcs(0.2f); }
        });        
        buffer.Add(new Button
        {
            Name = "Create [All Action] NPCs",
            onClick = x => { NpcCheats.SpawnAllActionNpcs(1.0f); }
        });   
        buffer.Add(new Button
        {
            Name = "Clear [All Action] NPCs",
            onClick = x => { NpcCheats.ClearCustomActionNpcs(); }
        });
        

        // One button per available building class; a foreach variable gets a fresh binding each
        // iteration, so every cmd closure keeps its own class.
        foreach (var @class in BuildingCheats.AvailableBuildingClasses)
        {
            var label = "Build " + @class;
            System.Action cmd = () =>
            {
                cityGenerator.GenerateCategoryWithUpgrades(@class);
            };
            buffer.Add(new Button
            {
                Name = label,
                onClick = x => cmd.Invoke()
            });
        }

        buffer.Add(new Button
        {
            Name = "Random items in prof bubble",
            onClick = x =>
            {
               new GameObject("icontest").AddComponent<BubbleIconTest>();
            }
        });

        buffer.Add(new Button
        {
            Name = "Construction all",
            onClick = x =>
            {
                // The service and Count are read again on every pass rather than cached before the
                // loop.
                for (var i = 0; i < Services.Get<IBuildingManager>().PlacedBuildings.Count; i++)
                {              
                    var building = Services.Get<IBuildingManager>().PlacedBuildings[i];
                    // Road pieces are skipped, so only non-road buildings get their base
                    // construction finished.
                    if (building is IPlacingRoad) continue;
                    // The promise is created but not awaited, so the loop starts every building's
                    // finish without waiting for any to complete.
                    building.PlacingWrapper.constructionProcessor.FinishBaseConstruction().AsPromise();
                }
            }
        });

        buffer.Add(new Button
        {
            Name = "Generate till level 10 min upgrade",
            onClick = x => Services.Get<CityGenerator>().GenerateTillLevel(10,
                CityGenerator.BuildingUpgrade.Min)
        });

        buffer.Add(new Button
        {
            Name = "Generate till level 10 max upgrade",
            onClick = x => Services.Get<CityGenerator>().GenerateTillLevel(10,
                CityGenerator.BuildingUpgrade.Max)
        });
        buffer.Add(new Button
        {
            Name = "Generate till level 10 random upgrade",
            onClick = x => Services.Get<CityGenerator>().GenerateTillLevel(10,
                CityGenerator.BuildingUpgrade.Random)
        });

       
        
        buffer.Add(new Button
        {
            Name = "Meet the Mayor",
            onClick = x =>
            {
                BuildingCheats.MeetThe("Mayor");
                DebugWindow.Close();
            }
        });

        // The professional list is read while the list is built, so buttons reflect the data at
        // that moment; the same list feeds the Spawn loop below.
        var items = GameData.GetProfessionals();
        for (var i = 0; i < items.Count; i++)
        {
            var itemEntity = items[i];
            var objEntity = itemEntity.Award.Item.AsObject() as IHaveName;
            // Falls back to "N/A" when the award item does not implement IHaveName, so a label is
            // still produced.
            var profession = objEntity != null ? objEntity.Name : "N/A";
            var name = Lang.GetText(profession);
            var label = "Meet the " + name;
            buffer.Add(new Button
            {
                Name = label,
                onClick = x =>
                {
                    // The raw profession key and its localized name are both passed; the closure
                    // captures this iteration's locals.
                    BuildingCheats.MeetThe(profession, name);
                    DebugWindow.Close();
                }
            });
        }


        buffer.Add(new Button
        {
            Name = "Spawn all profs",
            onClick = x =>
            {
                NpcCheats.SpawnAllProfs();
                DebugWindow.Close();
            }
        });

        // Second pass over the same professionals, this time capturing the award item so the click
        // can spawn it by ID.
        for (var i = 0; i < items.Count; i++)
        {
            var itemEntity = items[i].Award.Item;
            // Same fallback as above, written with null-conditional operators: a nameless item is
            // labelled with the text for "N/A".
            var name = Lang.GetText((itemEntity.AsObject() as IHaveName)?.Name ?? "N/A");
            var label = "Spawn " + name;
            buffer.Add(new Button
            {
                Name = label,
                onClick = x =>
                {
                    NpcCheats.SpawnProf(itemEntity.ID);
                    DebugWindow.Close();
                }
            });
        }

        buffer.Add(new Button
        {
            Name = "Pedestrians remove items",
            onClick = x => { NpcCheats.RemovePedestrianItems(); }
        });

        buffer.Add(new Button
        {
            Name = "Pedestrians random items",
            onClick = x => { NpcCheats.GivePedestriansItems(GameData.PeopleItems.randomItemChance); }
        });

        buffer.Add(new Button
        {
            Name = "Pedestrians all items",
            onClick = x => { NpcCheats.GivePedestriansItems(1f); }
        });

        buffer.Add(new Button
        {
            Name = "Freeze time @ midnight",
            onClick = x =>
            {
                // Flips the midnight lock and forces the component enabled, so the lock still
                // applies after the DayTime toggle has disabled it.
                SunComponent.Instance.lockOnMidnight = !SunComponent.Instance.lockOnMidnight;
                SunComponent.Instance.enabled = true;

                // Event.current can be null outside IMGUI event handling, hence the check; a
                // right-click (button 1) also closes the window.
                if (Event.current != null && Event.current.button == 1)
                {
                    DebugWindow.Close();
                }
            }
        });
    }

    /// <summary>
    /// Builds the save, load, movie, tutorial, time, new-game, XML and quit entries; several carry
    /// hotkeys with modifier keys.
    /// </summary>
    protected static void CreateGameButtons(DynamicArray<Button> buffer)
    {
        buffer.Add(new Button
        {
            Name = "Save",
            onClick = x => { TimerNotifyExecutor.Execute(GameSaveLegacy.SavePlayerData, "Game save"); }
        });
        buffer.Add(new Button
        {
            Name = "Load",
            onClick = x => { GameService.Active.LoadRecentGame(); }
        });

        buffer.Add(new Button
        {
            Name = "Play Movie",
            onClick = x =>
            {
                DebugWindow.Close();
                // The window is closed first so the intro timeline plays over the main view.
                Services.Get<IntroManager>().Timeline(GameService.Active.View.MainView, GamePath.DefaulCityIntro).AsPromise();
            }
        });

        // SetOnClick is chained after the initializer and its result is added, so it must return
        // the button; Shift+T triggers it.
        buffer.Add(new Button
        {
            Name = "Complete Tutorial",
            HotKey = KeyCode.T,
            Modifier = EventModifiers.Shift
        }.SetOnClick(x => { GameCheats.CompleteTutorial(); }));

        buffer.Add(new Button
        {
            Name = "DayTime Toggle",
            HotKey = KeyCode.Y,
            Modifier = EventModifiers.Shift
        }.SetOnClick(x =>
        {
            var instance = SunComponent.Instance;
            // Unity's object truthiness also treats a destroyed component as false, so a missing
            // sun is ignored.
            if (instance) instance.enabled = !instance.enabled;
        }));

        buffer.Add(new Button
        {
            Name = "New Game",
            HotKey = KeyCode.F9,
            Modifier = EventModifiers.Alt
        }.SetOnClick(x =>
        {
            // Ignored while the loading UI is showing.
            if (GameService.Active.View.ActiveView.IsLoadingUI)
                return;

            // The city is cleared before the window lookup, so if the window is missing the city
            // stays cleared and no new game starts.
            BuildingCheats.ClearCity();
            var controller = WindowRegistry.Mono.GetWindow<GameFileServerWindow>();
            if (controller == null) return;
            var camera = CameraControl.Mono;
            // Pending camera gestures are revoked before the new game starts.
            if (camera != null) camera.Touch.RevokeGesture(CameraGestureType.Any);
            controller.PlayNewGame();
        }));

        buffer.Add(new Button {Name = "Xml"}
            .SetOnClick(x => XmlDataConfig.PlayerSourceType =
                (ConfigSourceType) (((int) XmlDataConfig.PlayerSourceType + 1) % 3
                ))
            .SetOnRepaint(x => x.Text = "Xml: " + XmlDataConfig.PlayerSourceType));
        

        // Shift+R loads XML from the Local source at once, whereas the Xml button above only
        // changes the stored source type.
        buffer.Add(new Button
        {
            Name = "Local Xml",
            HotKey = KeyCode.R,
            Modifier = EventModifiers.Shift
        }.SetOnClick(x => Main.LoadXml(ConfigSourceType.Local)));

        buffer.Add(new Button
        {
            Name = "Quit",
            onClick = x => { Application.Quit(); }
        });
    }

    /// <summary>
    /// Takes any ICollection rather than a DynamicArray; its one entry refreshes the routes service
    /// with Ctrl+Shift+E.
    /// </summary>
    protected static void CreateConfigButtons(ICollection<Button> buffer)
    {
        buffer.Add(new Button
        {
            Name = "Routes",
            HotKey = KeyCode.E,
            Modifier = EventModifiers.Control | EventModifiers.Shift
        }.SetOnClick(x => { Domain.App.GetObject<GameRoutesService>().Refresh(); }));
    }
}

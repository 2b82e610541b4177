/*
 * Builds the debug window's buttons: loading and migrating test saves, toggling automation,
 * shifting game time and time scale, and granting the player money, coins, XP and levels. Each
 * Create method appends buttons to a shared DynamicArray buffer. Their click lambdas call game
 * services only when pressed, not when built. The save buttons depend on GetTestFileNames listing
 * a test_saves folder under the save directory, and on PlayerSave reading and parsing each listed
 * file.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using BRARIMEX.Collections;

using Brineria;
using Brineria.Game;
using Brineria.Game.BehaveAutomation;
using Brineria.Game.UI.Windows;
using Brineria.MVCS;
using Brineria.Game.UI;
using Brineria.Game.Analytics;

/// <summary>
/// Holds all the button actions for the debug window, each function here adds a bunch of buttons together with its related functions
/// </summary>
public partial class DebugWindowContent : MonoBehaviour {

    /// <summary>
    /// Steps dialogDebugNumber forward until GameData.Dialogs.GetByID returns a dialog, trying at
    /// most 100 IDs. For example, with the counter at 4 and IDs 5 and 6 missing, dialog 7 is shown.
    /// If nothing is found in 100 tries, dialog stays null and is passed on as null. The close
    /// callback calls this method again, so closing one dialog opens the next.
    /// </summary>
    private static void OnDialogClick(DebugWindow.Button x)
    {
        DialogEntity dialog = null;
        int i = 0;
        while (dialog == null && i < 100)
        {
            dialogDebugNumber++;
            i++;
            dialog = GameData.Dialogs.GetByID(dialogDebugNumber);
        }
        TaskService.ShowDialog(dialog, () => OnDialogClick(null));
    }

    protected static void CreateSaveTestStuff(DynamicArray<DebugWindow.Button> buffer)
    {
        buffer.Add(new DebugWindow.Button
        {
            Name = "ValidateSaves",
            onClick = x => ValidateSaves()
        });

        buffer.Add(new DebugWindow.Button
        {
            Name = "New game",
            onClick = x => GameService.Active.NewGame()
        });

        // The listing is materialized once so the directory is scanned once and both loops below
        // build buttons from the same set of paths.
        List<string> fileNames = GetTestFileNames().ToList();

        foreach (var fileName in fileNames)
        {
            // Each foreach iteration has its own fileName variable, so each lambda loads the file
            // its button is named after, read fresh from disk on every click.
            buffer.Add(new DebugWindow.Button
            {
                Name = fileName,
                onClick = x => GameService.Active.LoadGame(PlayerSave(fileName), true)
            });
        }

        // These MIG buttons run migrations on the parsed save before loading it; the count Migrate
        // returns is not used here.
        foreach (var fileName in fileNames)
        {
            buffer.Add(new DebugWindow.Button
            {
                Name = fileName + " MIG",
                onClick = x =>
                          {
                              var playerSave = PlayerSave(fileName);
                              var migrations = Brineria.Game.MigrationManager.Mono.Migrate(playerSave);
                              GameService.Active.LoadGame(playerSave, true);
                          }
            });
        }
    }

    /// <summary>
    /// Migrates every test save in turn and logs the file name of each one for which Migrate
    /// returns a negative count.
    /// </summary>
    static void ValidateSaves()
    {
        var validator = new PlayerSaveValidator();
        List<string> fileNames = GetTestFileNames().ToList();
        // LoadTestPlayerSaves lists the folder a second time, so names and saves are paired by
        // index i and match only while the folder contents stay the same between the two listings.
        List<PlayerSave> playerSaves = LoadTestPlayerSaves().ToList();
        for (var i = 0; i < playerSaves.Count; i++)
        {
            var fileName = fileNames[i];
            var playerSave = playerSaves[i];
            var cnt = MigrationManager.Mono.Migrate(playerSave);
            if (cnt < 0)
            {
                Debug.Log(fileName);
            }
        }
    }

    /// <summary>
    /// Hands the save to the validator, runs Validate and returns its result. On failure, all
    /// errors are gathered into one pooled StringBuilder so they appear as a single error log
    /// entry.
    /// </summary>
    static bool ValidateSave(PlayerSaveValidator playerSaveValidator, PlayerSave playerSave)
    {
        playerSaveValidator.SetSave(playerSave);
        var validate = playerSaveValidator.Validate();
        if (!validate)
        {
            StringBuilder sb = StringBuilderPool.Lazy.Get();
            sb.AppendLine("Failed to validate " + playerSave);
            foreach (var error in playerSaveValidator.errors)
            {
                // Errors are appended without separators, so their ToString output runs together
                // on one line after the header.
                sb.Append(error.ToString());
            }
            var errorsString = sb.ToString();
            // The builder goes back to the pool only after ToString has copied its contents into
            // errorsString.
            StringBuilderPool.Lazy.Return(sb);
            Debug.LogError(errorsString);
        }
        else
        {
            Debug.Log("Save validated " + playerSave);
        }
        return validate;
    }

    /// <summary>
    /// The iterator is lazy: the directory check, the path log and the listing all run again on
    /// every enumeration. A missing folder yields an empty sequence, so no load buttons are built.
    /// Directory.GetFiles returns paths that include the folder, so button names are full paths.
    /// </summary>
    static IEnumerable<string> GetTestFileNames()
    {
        var filePath = GameSaveService.DirectoryPath + "/test_saves/";
        Debug.Log("File path: " + filePath);
        if (!Directory.Exists(filePath))
        {
            yield break;
        }
        foreach (var file in Directory.GetFiles(filePath))
        {
            yield return file;
        }
    }

    static IEnumerable<PlayerSave> LoadTestPlayerSaves()
    {
        var fileNames = GetTestFileNames();
        foreach (var fileName in fileNames)
        {
            yield return PlayerSave(fileName);
        }
    }

    /// <summary>
    /// Reads the raw bytes and parses them as XML through the GameSaveService resolved from
    /// Domain.App. A negative byte count is treated as a read failure: it is logged and null is
    /// returned. A count of zero still goes to the parser.
    /// </summary>
    static PlayerSave PlayerSave(string fileName)
    {
        byte[] fileData;
        int bytesRead = GameSaveService.ReadBytesFromFile(fileName, out fileData);
        if (bytesRead >= 0)
        {
            var gameSaveService = Domain.App.GetObject<GameSaveService>();
            return gameSaveService.XmlBytesToPlayerSave(fileData);
        }
        Debug.LogError("Unable to load file " + fileName);
        return null;
    }

    protected static void CreatePetPreview(DynamicArray<DebugWindow.Button> buffer)
    {
        // ShowcaseManager.Mono is read once when the button is built, so each F8 press toggles
        // that captured instance.
        var auto = ShowcaseManager.Mono;
        buffer.Add(new DebugWindow.Button
        {
            Name = "Start",
            onClick = x => auto.SetActive(!auto.isActive),
            HotKey = KeyCode.F8,
        });
    }

    protected static void CreateBehaveAutomation(DynamicArray<DebugWindow.Button> buffer)
    {
        // Unlike the pet preview, this reads SimpleBehaveAutomation.Mono on every click and flips
        // its current AutomationActive state.
        buffer.Add(new DebugWindow.Button
        {
            Name = "Start",
            onClick = x => SimpleBehaveAutomation.Mono.SetActive(!SimpleBehaveAutomation.Mono.AutomationActive),
            HotKey = KeyCode.F12,
        });
    }

    protected static void CreateTimeButtons(DynamicArray<DebugWindow.Button> buffer)
    {
        // time buttons
        {
            // Offsets in seconds, one button each. For example, 4 * 3600 is 14400, four hours,
            // while the last entry, -86400, moves one day back.
            int[] times = new int[] { 5, 10, 30, 60, 300, 900, 1800, 3600, 4 * 3600, 8 * 3600, 24 * 3600, 25 * 3600, -24 * 3600 };
            foreach (var seconds in times)
            {
                buffer.Add(new TimeButton
                {
                    seconds = seconds,
                    Tooltip = "Advance Time",
                    Name = $"Time {seconds}",
                }
                .SetOnClick(x =>
                {
                    // Ticks by the same number of seconds that GameTime's offset grows by. Seconds
                    // come from the clicked TimeButton, not from the loop variable.
                    Brineria.Ticker.TickEvery(x.seconds);
                    GameTime.AccumulateOffset(TimeSpan.FromSeconds(x.seconds));
                }));
            }

            // Ctrl+Keypad Plus and Minus double or halve the scale repeatedly, so 1 becomes 2,
            // then 4; halving 1 gives 0.5, then 0.25.
            buffer.Add(new DebugWindow.Button
            {
                Name = "Time Scale *= 2",
                HotKey = KeyCode.KeypadPlus,
                Modifier = EventModifiers.Control
            }.SetOnClick(x => Time.timeScale *= 2));
            buffer.Add(new DebugWindow.Button
            {
                Name = "Time Scale /= 2",
                HotKey = KeyCode.KeypadMinus,
                Modifier = EventModifiers.Control
            }.SetOnClick(x => Time.timeScale /= 2));
            // The repaint callback draws the slider and writes its value straight back into
            // Time.timeScale on every repaint, between minValue 0.25 and maxValue 10. Clicking the
            // entry resets the scale to 1.
            buffer.Add(new DebugWindow.Slider
            {
                Name = "Time Scale 1x",
                minValue=0.25f, maxValue=10,
                onRepaint = b =>
                {
                    DebugWindow.Slider z = b as DebugWindow.Slider;
                    GUILayout.BeginVertical();
                    GUILayout.Label("Time Scale");
                    Time.timeScale = GUILayout.HorizontalSlider(Time.timeScale, z.minValue, z.maxValue);
                    GUILayout.EndVertical();
                }
            }.SetOnClick(x =>  Time.timeScale = 1 ));
            // These two buttons decrement or increment SunComponent.Instance.Now by one.
            buffer.Add(new DebugWindow.Button
            {
                Name = "Game time -1h",
            }.SetOnClick(x => --SunComponent.Instance.Now));
            buffer.Add(new DebugWindow.Button
            {
                Name = "Game time +1h",
            }.SetOnClick(x => ++SunComponent.Instance.Now));
        }
    }

    protected static void CreatePlayerButtons(DynamicArray<DebugWindow.Button> buffer)
    {
        // add money
        {
            {
                // One button is built per listed amount. The amount is stored in the
                // ResourceButton's value and read back from it at click time.
                var currencies = new[] { 50000 };
                foreach (var currency in currencies)
                {
                    buffer.Add(new ResourceButton
                    {
                        Name = "Money",
                        value = currency,
                    }
                    .SetOnClick(x => Player.ModifyMoney(x.value, GameTransferGenesis.Cheats)));
                }
                var petCurrencies = new[] { 100 };
                foreach (var currency in petCurrencies)
                {
                    buffer.Add(new ResourceButton
                    {
                        Name = "Coins",
                        value = currency,
                    }
                    .SetOnClick(x => Player.ModifyCoins(x.value, GameTransferGenesis.Cheats)));
                }
            }
            buffer.Add(new DebugWindow.Button
            {
                Name = "Level Up",
                onClick = x => { GameService.ActivePlayerService.GiveNextLevel(GameTransferGenesis.Cheats); DebugWindow.Close(); },
            });
            buffer.Add(new DebugWindow.Button
            {
                Name = "Level++",
                onClick = x => { if (Player != null) { Player.Level++; } if (PlayerExtensions.MockPlayer != null) { PlayerExtensions.MockPlayer.Level++; } },
            });
            buffer.Add(new DebugWindow.Button
            {
                Name = "Level--",
                onClick = x => Player.Level -= 1,
            });
            buffer.Add(new DebugWindow.Button
            {
                Name = "Level = 30",
                onClick = x => Player.Level = 30,
            });
            {
                var xps = new[] { 10, 100, 1000 };
                foreach (var xp in xps)
                {
                    buffer.Add(new ResourceButton
                    {
                        Name = "XP",
                        value = xp,
                    }
                    .SetOnClick(x => GameService.ActivePlayerService.GiveXP(x.value, GameTransferGenesis.Cheats)));
                }
            }
            buffer.Add(new DebugWindow.Button
            {
                Name = "Reset NPCs met",
                onClick = x => GameService.ActivePlayer.Intro.ClearNpcsMet()
            });
            buffer.Add(new DebugWindow.Button
            {
                Name = "Reset Scenes Played",
                onClick = x => GameService.ActivePlayer.Intro.ClearScenesPlayed()
            });
            buffer.Add(new DebugWindow.Button
            {
                Name = "Reset quests",
                onClick = x => ResetPlayerQuests()
            });
            buffer.Add(new DebugWindow.Button
            {
                Name = "Next quest assist",
                onClick = x => { QuestService.NextQuestAssist(); DebugWindow.Close(); }
            });
            // Shift+Y runs the next task assist, with true passed, and closes the window.
            buffer.Add(new DebugWindow.Button
            {
                Name = "Next task assist",
                onClick = x => { QuestService.NextTaskAssist(true); DebugWindow.Close(); },
                HotKey = KeyCode.Y,
                Modifier = EventModifiers.Shift
            });
            // The label is rebuilt on each repaint, so it always shows the group ABService
            // currently reports.
            buffer.Add(new DebugWindow.Button
            {
                Name = "User Group",
            }
                .SetOnRepaint(x =>
                {
                    var abService = Domain.App.GetObject<ABService>();
                    x.Name = "User Group: " + abService.GetUserGroup();
                })
                .SetOnClick(x =>
                {
                    var abService = Domain.App.GetObject<ABService>();
                    var userGroup = abService.GetUserGroup();
                    // Cycles the group with (g + 1) % 2: 0 becomes 1 and 1 becomes 0. Any other
                    // value, such as 3, maps to 0. The change is then applied through
                    // ApplyUserGroupModifications.
                    abService.SetUserGroup((userGroup + 1) % 2);
                    abService.ApplyUserGroupModifications();
                }));
        }
	}
}

/*
 * Static bridge between the Unity lifecycle and game saving. Its static constructor sets the XML
 * save path under the persistent data folder and subscribes to the runtime's quit and pause
 * notifications. On quit, or when the app is paused, ForceSaveGame emits a critical-priority save
 * request and then has each registered building UI control collect. SavePlayerData forwards a save
 * to the active game service when there is one. The private obsolete readers load a save by trying
 * the file on disk, then the bundled default save text, then a fresh save.
 */
#region Using Directives

using System;
using System.IO;

using Brineria.Collections;
using Brineria.Game.UI;
using Brineria.Game.Xml;
using Brineria.MVCS;

using Promises;

using UnityEngine;
using UnityEngine.Events;

using BRARIMEX.Collections;
using BRARIMEX.Unity.Compatibility;

#endregion

namespace Brineria.Game
{
    // *****************************
    // *****************************
    // Обертка для реализации общения с PlayerSave
    // *****************************
    public static class GameSaveLegacy
    {
        static GameSaveLegacy()
        {
            PlayerSavePath = Application.persistentDataPath + "/PlayerData.xml";

            Runtime.Main.OnQuiting += ForceSaveGame;
            // Only a pause (true) triggers the save; resuming (false) does nothing.
            Runtime.Main.OnPause += (pause) =>
            {
                if (pause) ForceSaveGame();
            };

            AutoSaveOnQuit = true;
        }

        // *****************************
        static void ForceSaveGame()
        {
            if (AutoSaveOnQuit)
            {
                // The save is requested through an event at critical priority rather than written
                // here.
                GameSaveEvent.SAVE_INVOKE.Emit(GameSavePriority.Critical);
            }

            // Runs after the save request on the same call, and Collect(false) is called on every
            // control in the registry.
            foreach (var uiControl in UIBuildingControl.Registry)
            {
                uiControl.Collect(false);
            }
        }

        static bool _autoSaveOnQuit;

        public static string PlayerSavePath { get; set; }

        /// <summary>
        /// The getter returns true whatever the stored field holds, so ForceSaveGame emits the save
        /// event on every call.
        /// </summary>
        public static bool AutoSaveOnQuit
        {
            get { return true; }

            set { _autoSaveOnQuit = value; }
        }

        public static void ApplyPlayerSave(PlayerSave save)
        {
            // Only a save that has a player gets its player ID refreshed. The save argument itself
            // must not be null.
            if (save.player != null) save.player.UpdatePlayerID();
        }

        // *****************************
        // *****************************

        public static void SavePlayerData()
        {
            // When no game service is active the call does nothing; otherwise the true argument is
            // passed through to SaveGame.
            if (GameService.Active != null)
            {
                GameService.Active.SaveGame(true);
            }
        }

        [Obsolete("Use GameSaveService", true)]
        private static void PrepareContracts()
        {
            var registry = UIBuildingControl.Registry;
            // The count is read once before the loop, and null entries are skipped, unlike the
            // foreach in ForceSaveGame.
            for (int i = 0, count = registry.Count; i < count; i++)
            {
                var uiControl = registry[i];
                if (uiControl != null)
                {
                    uiControl.Collect(false);
                }
            }
        }

        // *****************************
        /// <summary>
        /// Чтение сохранения.
        /// </summary>		
        [Obsolete("Use GameSaveService", true)]
        private static PlayerSave GetSave()
        {
            // Each source yields null when it is missing or fails to parse, so the next one is
            // tried: the save file, then the default save from the misc config, then a new save
            // wrapping a new Player.
            return (TryParseSave(GetFileText())
                     ?? TryParseSave(ConfigService.MiscConfig.defaultSave.text))
                     ?? CreateSave();
        }

        /// <summary>
        /// Returns null when no file exists at PlayerSavePath, which TryParseSave treats as no
        /// save.
        /// </summary>
        [Obsolete("Use GameSaveService", true)]
        private static string GetFileText()
        {
            // Проверяем, есть ли файл сохранения
            return File.Exists(PlayerSavePath)
                ? UnityFile.ReadAllText(PlayerSavePath)
                : null;
        }

        [Obsolete("Use GameSaveService", true)]
        private static PlayerSave TryParseSave(string xml)
        {
            // Null or empty text returns null without creating the parser.
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            // The XFile is disposed on both the success and exception paths; playerSave is read
            // before disposal.
            using (var save = new PlayerSaveXFile())
            {
                try
                {
                    save.Document = System.Xml.Linq.XDocument.Parse(xml);
                    save.Load();
                    return save.playerSave;
                }
                catch (Exception e)
                {
                    // Parse or load errors are logged and turned into null, so the caller falls
                    // back to the next source.
                    Debug.LogException(e);
                    return null;
                }
            }
        }

        [Obsolete("Use GameSaveService", true)]
        private static PlayerSave CreateSave()
        {
            return new PlayerSave(new Player());
        }
    }
}

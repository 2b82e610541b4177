/*
 * Runs the registered migrations one after another on a save, changing it in place, until it
 * reaches the last version listed in the config's defaultSaves. The save is validated after each
 * step. The migration objects are created once on first use and kept by the singleton.
 */
using System;
using Brineria.Game.Config;
using Brineria.IO;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game
{
    /// <summary>
    /// Migrates any given save file into a compatible save file for latest version
    /// </summary>
    public class MigrationManager
    {
        protected static MigrationManager mono;
        public static MigrationManager Mono
        {
            get { return mono ?? (mono = new MigrationManager()); }
        }
        protected bool initialized;

        protected void InitService()
        {
            if(initialized) {
                return;
            }
            initialized = true;
            migrations = new DynamicArray<GameMigration>()
            {
                new GameV2Migration(),
                new GameV3Migration(),
            };

        }
        private DynamicArray<GameMigration> migrations;

        /// <summary>
        /// Return codes: -1 when the save already has the current version or fewer than two default
        /// saves are configured; -2 when no migration covers a step; -3 when a migration returns a
        /// negative value; -4 when validation fails. Otherwise it returns 0, including when no
        /// listed version matched. Steps completed before a failure stay in the save.
        /// </summary>
        public int Migrate(PlayerSave save)
        {
            InitService();
            MiscConfig conf = ConfigFile<MiscConfig>.SafeLoad();
            if (save.Version == conf.currentSaveVersion)
            {
                return -1;
            }
            if (conf.defaultSaves.Count < 2)
            {
                return -1;
            }

            PlayerSave currIterResult = save;
            // Pairs are walked in list order and Version is bumped after each step, so steps
            // chain. With versions [2, 3, 4] and a save at 2, pair 0 runs 2 to 3, then pair 1
            // matches 3 and runs 3 to 4. Only pairs after a match can follow, so a version listed
            // earlier is never revisited.
            for (int i = 0; i < conf.defaultSaves.Count - 1; i++)
            {
                int currSaveFileVersion = currIterResult.Version;
                VersionedTextAsset defaultFileAttributes = conf.defaultSaves[i];
                VersionedTextAsset nextDefaultFileAttributes = conf.defaultSaves[i + 1];
                int currVersion = defaultFileAttributes.version;
                int nextVersion = nextDefaultFileAttributes.version;
                if (defaultFileAttributes.version != currSaveFileVersion)
                {
                    continue;
                }
                GameMigration u = migrations.Find(x => x.FromVersion == currVersion && x.ToVersion == nextVersion);
                if (u == null)
                {
                    Debug.LogError(string.Format("Failed to find migration script from version {0} to version {1}", currVersion, nextVersion));
                    return -2;
                }
                u.Save = currIterResult;
                u.Player = currIterResult.CreatePlayer();
                int life = u.Migrate();
                if (life < 0)
                {
                    Debug.LogError(string.Format("Migration failed from version {0} to version {1}", currVersion, nextVersion));
                    return -3;
                }
                PlayerSaveValidator playerSaveValidator = new PlayerSaveValidator();
                playerSaveValidator.SetSave(currIterResult);
                bool validated = playerSaveValidator.Validate();
                if (validated == false)
                {
                    Debug.LogError(string.Format("Validation failed from version {0} to version {1}", currVersion, nextVersion));
                    Debug.LogError(playerSaveValidator.GetErrorOutput());
                    return -4;
                }
                currIterResult.Update(u.Player);
                currIterResult.Version = nextVersion;
            }
            return 0;
        }
    }
}

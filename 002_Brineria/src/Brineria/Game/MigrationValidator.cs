/*
 * Applies corrections to a save through the single Validate entry point. It force-completes the
 * Maui hawk quests unless the prof blocks spawning or one such quest not tagged OLD is already
 * done. It completes the TUI_INTRO quests once an open trading canoe exists, and marks the Maui
 * prof introduced when an open Maui challenge building exists. Finally it deletes territory veils
 * over territory already unlocked. Each step returns quietly when the save, player, city or city
 * entity it needs is null.
 */
#region

using CityBuilder.Buildings.Data;
using CityBuilder.Grid;
using CityBuilder.Managers;
using Brineria.IO;
using BRARIMEX.Collections;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Brineria.Game
{
    public class MigrationValidator
    {
        public static MigrationValidator Mono
        {
            get { return mono ?? (mono = new MigrationValidator()); }
        }

        /// <summary>
        /// Veil keys are collected first and removed after the loop, so the buildings collection is
        /// not changed while it is being enumerated. The using block releases the pooled array, and
        /// the pooled result is reused for every veil.
        /// </summary>
        private void ReplaceTerritoryVeils(PlayerSave save)
        {
            if (save == null)
            {
                return;
            }
            PlayerCity city = save.player != null ? save.player.City : null;
            if (city == null)
            {
                return;
            }
            PlayerCityEntity entity = city.Entity;
            if (entity == null)
            {
                return;
            }
            using (DynamicArray<int> array = DynamicArray<int>.Get())
            {
                EntityMovementResult result = EntityMovementResult.ObjectPool.Get();
                foreach (var keyValuePair in entity.buildings)
                {
                    PlayerBuilding building = keyValuePair.Value;
                    if (building == null)
                    {
                        continue;
                    }
                    Brineria.Game.BuildingEntity buildingEntity = building.GetBuilding();
                    if (buildingEntity == null)
                    {
                        continue;
                    }
                    if (!buildingEntity.IsTerritoryVeil)
                    {
                        continue;
                    }
                    result.SetBuilding(building);
                    // A veil is removed when the city map reports the territory under its
                    // footprint as unlocked.
                    if (city.Map.IsTerritoryUnlocked(result))
                    {
                        array.Add(keyValuePair.Key);
                    }
                }
                EntityMovementResult.ObjectPool.Return(result);
                foreach (int item in array)
                {
                    entity.buildings.Remove(item);
                }
            }
        }

        /// <summary>
        /// Only acts when the Maui prof exists and is not yet introduced. The first open building
        /// whose definition is a Maui challenge marks the prof introduced and ends the search.
        /// </summary>
        private void SkipMauiIntroduction(PlayerSave save)
        {
            if (save == null)
            {
                return;
            }
            PlayerProf playerProf = save.PlayerStaff.GetProf(GameConstants.MAUI_PROF_ID);
            if (playerProf == null || playerProf.Introduced)
            {
                return;
            }
            PlayerCity city = save.player != null ? save.player.City : null;
            if (city == null)
            {
                return;
            }
            PlayerCityEntity entity = city.Entity;
            if (entity == null)
            {
                return;
            }
            foreach (var keyValuePair in entity.buildings)
            {
                Brineria.Game.PlayerBuilding value = keyValuePair.Value;
                if (value == null)
                {
                    continue;
                }
                Brineria.Game.BuildingEntity building = value.GetBuilding();
                if (building == null)
                {
                    continue;
                }

                if (value.IsOpen && building.IsMauiChallenge)
                {
                    playerProf.Introduced = true;
                    break;
                }
            }
        }
        /// <summary>
        /// Needs at least one open trading canoe. Then every quest tagged TUI_INTRO is
        /// force-completed, whether or not it was done before, and null quest entries are skipped.
        /// </summary>
        private void SkipTuiFlow(PlayerSave save)
        {
            if (save == null)
            {
                return;
            }
            PlayerCity city = save.player != null ? save.player.City : null;
            if (city == null)
            {
                return;
            }
            PlayerCityEntity entity = city.Entity;
            if (entity == null)
            {
                return;
            }
            bool tuiBoatFound = false;
            foreach (var keyValuePair in entity.buildings)
            {
                PlayerBuilding value = keyValuePair.Value;
                if (value == null)
                {
                    continue;
                }
                Brineria.Game.BuildingEntity building = value.GetBuilding();
                if (building == null)
                {
                    continue;
                }

                if (value.IsOpen && building.IsTradingCanoe)
                {
                    tuiBoatFound = true;
                    break;
                }
            }
            if (!tuiBoatFound)
            {
                return;
            }

            Tag tag = "TUI_INTRO";
            foreach (var quest in GameData.Quests)
            {
                if (quest == null)
                {
                    continue;
                }
                if (quest.HasTag(tag) == false)
                {
                    continue;
                }
                save.Quests.ForceCompleteQuest(quest);
            }
                
        }

        /// <summary>
        /// Skipped when the Maui prof is missing or has BlockSpawn set. Only StaticQuestEntity
        /// quests tagged MAUI_HAWK_FORM count, and if any of them is already done and not tagged
        /// OLD, nothing is completed. Example: with three such quests, one done but tagged OLD, all
        /// three are force-completed.
        /// </summary>
        private static void SkipMauiHawkFlow(PlayerSave save)
        {
            if (save == null)
            {
                return;
            }
            PlayerProf playerProf = save.PlayerStaff.GetProf(GameConstants.MAUI_PROF_ID);
            if (playerProf == null || playerProf.BlockSpawn)
            {
                return;
            }
            using (DynamicArray<StaticQuestEntity> array = DynamicArray<StaticQuestEntity>.Get())
            {
                Tag tag = "MAUI_HAWK_FORM";
                foreach (IQuestEntity item in GameData.Quests)
                {
                    StaticQuestEntity q = item as StaticQuestEntity;
                    if (q == null)
                    {
                        continue;
                    }
                    if (!q.tags.HasTag(tag))
                    {
                        continue;
                    }
                    if (save.Quests.HasDone(q) && !q.tags.HasTag((Tag)"OLD"))
                    {
                        Debug.Log("Hawk: quest already done " + q);
                        return;
                    }
                    array.Add(q);
                }
                Debug.Log("SKIP HAWK ARRIVAL FLOW");
                for (int i = 0; i < array.Count; i++)
                {
                    StaticQuestEntity staticQuestEntity = array.array[i];
                    save.Quests.ForceCompleteQuest(staticQuestEntity);
                }
            }
        }

        /// <summary>
        /// Runs the four steps in a fixed order on the same save and returns 0 in every case.
        /// </summary>
        public int Validate(PlayerSave save)
        {

            SkipMauiHawkFlow(save);
            SkipTuiFlow(save);
            SkipMauiIntroduction(save);
            ReplaceTerritoryVeils(save);
            return 0;
        }

        /// <summary>
        /// Backing field for Mono, filled on the first read.
        /// </summary>
        protected static MigrationValidator mono;
    }
}

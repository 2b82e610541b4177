/*
 * Extension methods that answer store questions about a building for the active player. They cover
 * whether it is a pet, whether it is locked and why, how many unplaced copies sit in inventory,
 * and its level and count limits. Most of them read GameService.ActivePlayer and delegate to its
 * city or inventory, so an active player must exist. GetLockReason combines IsSatisfyByLevel,
 * CanPlaceMore and LevelOfNextAvailable into one message.
 */
using System;
using BRARIMEX;
using BRARIMEX.Data;
using Brineria.Game;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
    public static class BuildingEntityExt
    {
        public static bool IsPet(this BuildingEntity building)
        {
            return building != null && TagUtility.HasTag(building, GameTags.PETS);
        }

        public static bool IsLocked(this BuildingEntity building)
        {
            var activePlayer = GameService.ActivePlayer;
            var placeCheck = activePlayer.City.CanPlaceMore(building, 1);
            int intentBuilding;
            // In the primary tutorial, when the current intent names a building, every other
            // building counts as locked and the level and placement checks are skipped.
            if (activePlayer.Tutorial.IsPrimaryTutorial() && StoreUI.GetIntentBuilding(out intentBuilding))
            {
                return building.ID != intentBuilding;
            }

            // Outside that case a building is locked when the player's level is too low or the
            // city cannot take one more.
            return !building.IsSatisfyByLevel() || !placeCheck;
        }

        /// <summary>
        /// Counts copies held in inventory. A building that has a pet is counted as that pet in the
        /// pet's storage, and any other building as a construction in its own storage.
        /// </summary>
        public static int GetFreeCount(this BuildingEntity building)
        {
            var pet = building.GetPet();
            if (pet != null)
            {
                var petStorage = GameService.ActivePlayer.Inventory.RequireStorage(pet.StorageID);
                return petStorage.Count(GameEntity.Pet(pet.ID));
            }

            var storage = GameService.ActivePlayer.Inventory.RequireStorage(building.StorageID);
            return storage.Count(GameEntity.Construction(building.ID));
        }

        /// <summary>
        /// The checks run in priority order, so a level shortfall hides the count limit, and null
        /// means nothing blocks placement. Example: when the limit is reached and levelForMore is
        /// 12, the message names level 12; when levelForMore is 0, the max-count text is used.
        /// </summary>
        public static string GetLockReason(this BuildingEntity building)
        {
            var canPlaceMore = building.CanPlaceMore();
            var satisfyLevel = building.IsSatisfyByLevel();
            var levelForMore = building.LevelOfNextAvailable();

            if (!satisfyLevel)
            {
                return String.Format(GameLang.STORE_REQUIRE_LEVEL, building.Level);
            }

            if (!canPlaceMore && levelForMore > 0)
            {
                return String.Format(GameLang.STORE_MORE_AT_LEVEL, levelForMore);
            }

            if (!canPlaceMore && levelForMore <= 0)
            {
                return GameLang.STORE_MAX_COUNT_REACHED;
            }

            return null;
        }

        public static bool IsSatisfyByLevel(this BuildingEntity building)
        {
            var playerCity = GameService.ActivePlayer.City;
            return playerCity.SatisfyByLevel(building);
        }

        public static bool CanPlaceMore(this BuildingEntity building)
        {
            var playerCity = GameService.ActivePlayer.City;
            return playerCity.CanPlaceMore(building, 1);
        }

        public static int ActiveCount(this BuildingEntity building)
        {
            var playerCity = GameService.ActivePlayer.City;
            return playerCity.ActiveBuildingsCount(building.ID);
        }

        public static int MaxCount(this BuildingEntity building)
        {
            var playerLevel = GameService.ActivePlayer.Level;
            return building.GetMaxCount(playerLevel);
        }

        /// <summary>
        /// Returns 0 while another copy can still be placed. Otherwise it passes the current
        /// maximum to the building's own overload, and GetLockReason treats a result of 0 or less
        /// as no further level.
        /// </summary>
        public static int LevelOfNextAvailable(this BuildingEntity building)
        {
            var playerLevel = GameService.ActivePlayer.Level;

            var maxCount = building.GetMaxCount(playerLevel);
            var canPlaceMore = building.CanPlaceMore();

            var levelOfNext = canPlaceMore ? 0 : building.LevelOfNextAvailable(maxCount);
            return levelOfNext;
        }

        public static bool IsNew(this BuildingEntity building)
        {
            return false;
        }
    }
}

/*
 * Collects what a player's city must have: minimum counts per building ID, building ID switches,
 * and open territory IDs. All three lists come from the DynamicArray pool in Init, so Init must
 * run before any update method and Cleanup hands the lists back. Building requirements only ever
 * rise through UpdateBuildingRequirement, and each building ID appears at most once in that list.
 */
using System;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game.Trades
{
    public class PlayerCityRequirements
    {
        public int playerLevel;
        public string playerName;

        public DynamicArray<GameEntityCount> Buildings { get; protected set; }
        public DynamicArray<KeyValue<int, int>> Restorations { get; protected set; }
        public DynamicArray<int> OpenTerritories { get; protected set; }

        public void Init()
        {
            Buildings = DynamicArray<GameEntityCount>.Lazy.Get();
            Restorations = DynamicArray<KeyValue<int, int>>.Lazy.Get();
            OpenTerritories = DynamicArray<int>.Lazy.Get();
        }

        public void Cleanup()
        {
            DynamicArray<GameEntityCount>.Lazy.Return(Buildings);
            DynamicArray<int>.Lazy.Return(OpenTerritories);
            DynamicArray<KeyValue<int, int>>.Lazy.Return(Restorations);

            OpenTerritories = null;
            Buildings = null;
        }

        /// <summary>
        /// Keeps the larger of the stored and the new count for an existing ID, so asking for 2
        /// after 5 leaves 5. An unknown ID is appended.
        /// </summary>
        public void UpdateBuildingRequirement(int buildingID, int count)
        {
            for (int i = 0; i < Buildings.size; i++)
            {
                // GameEntityCount is copied out, changed and written back, which is why the array
                // slot is reassigned.
                var item = Buildings.array[i];
                if (item.entity.ID == buildingID)
                {
                    if (item.count < count)
                    {
                        item.count = count;
                        Buildings.array[i] = item;
                    }

                    return;
                }
            }

            Buildings.Add(new GameEntityCount(GameEntity.Construction(buildingID), count));
        }
        
        /// <summary>
        /// Lowers the stored count and drops the entry once it reaches zero or below. An ID that is
        /// not listed is ignored.
        /// </summary>
        public void RemoveBuildingReqirement(int buildingID, int count)
        {
            for (int i = 0; i < Buildings.size; i++)
            {
                var item = Buildings.array[i];
                if (item.entity.ID == buildingID)
                {
                    item.count -= count;
                    if (item.count <= 0)
                    {
                        Buildings.RemoveAt(i);
                    }
                    else
                    {
                        Buildings.array[i] = item;
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Records the pair as-is, with no check for duplicates.
        /// </summary>
        public void SwitchBuilding(int id, int newID)
        {
            Restorations.Add(new KeyValue<int, int>(id, newID));
        }
    }
}

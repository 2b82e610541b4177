/*
 * Holds store state for StoreUI: the focus to apply on the next view update and a cached, sorted
 * building list for the last selected category. A category's items come from the repository's
 * category filter, plus buildings recovered from the player's building and pet storages, without
 * duplicates. It also counts, for four allowed categories, how many building types are currently
 * available to the player. These counts feed the category counters and the new-item checks.
 */
namespace Brineria.Game.UI.uGUI.Windows.Store
{
    using BRARIMEX;
    using System.Collections.Generic;
    using Brineria.MVCS;
    using BRARIMEX.Collections;
    using BRARIMEX.Extensions;
    using System;
    using BRARIMEX.Data;
    using Brineria.Game.UI.Data;

    public class StoreViewModel
    {
        #region Fields

        /// <summary>
        /// Category whose items are cached in selectedCategoryItems; GetItemsByCategory compares
        /// against it to avoid rebuilding.
        /// </summary>
        protected ConstructionsWindowTools.Category selectedCategry;
        protected ConstructionsWindowData relatedData;
        public ConstructionsWindowTools.Category focusedCategory;
        public BuildingEntity focusedBuilding;
        protected DynamicArray<BuildingEntity> selectedCategoryItems = new DynamicArray<BuildingEntity>();

        #endregion Fields

        protected static readonly DynamicArray<ConstructionsWindowTools.Category> AllowedCategories = new DynamicArray<ConstructionsWindowTools.Category>()
        {
            ConstructionsWindowTools.Category.Business,
            ConstructionsWindowTools.Category.Industry,
            ConstructionsWindowTools.Category.Decoration,
            ConstructionsWindowTools.Category.Pets,
        };

        #region Data

        public void Initialize(ConstructionsWindowData data)
        {
            relatedData = data;
        }

        /// <summary>
        /// Always returns the same array instance, so earlier callers see its contents change on
        /// the next rebuild. Example: a second call with Business returns the cache untouched
        /// unless force is true.
        /// </summary>
        public DynamicArray<BuildingEntity> GetItemsByCategory(ConstructionsWindowTools.Category activeCategory, bool force = false)
        {
            if (selectedCategry == activeCategory && !force)
                return selectedCategoryItems;

            selectedCategry = activeCategory;
            selectedCategoryItems.Clear();
            GetItemsByCategory(selectedCategry, selectedCategoryItems);
            selectedCategoryItems.Sort(ConstructionsWindowTools.ConstructionSort.Default);
            return selectedCategoryItems;
        }

        public static void GetItemsByCategory(ConstructionsWindowTools.Category activeCategory, DynamicArray<BuildingEntity> outBuffer)
        {
            ConstructionsWindowData data = null;
            // Gets window data through AutoWire rather than relatedData, so the static helper
            // works without a model instance.
            Context.app.AutoWire(ref data);
#pragma warning disable 618
            Predicate<BuildingEntity> constructionCategoryPredicate = WindowTools.constructions.ConstructionsByCategory(activeCategory);
            IEnumerable<BuildingEntity> constructionsEnumerable = data.Repository.FindMany(constructionCategoryPredicate);
#pragma warning restore 618
            outBuffer.AddRange(constructionsEnumerable);

            // Мебель и животные
            GetItemsByCategoryFromStorage(data.Player.Inventory.GetStorage(StorageType.Buildings), activeCategory, outBuffer);
            GetItemsByCategoryFromStorage(data.Player.Inventory.GetStorage(StorageType.Pets), activeCategory, outBuffer);
        }

        /// <summary>
        /// Reads each storage entry as a construction, or failing that as a pet mapped to its
        /// building. It adds the building only when it is not already present and belongs to the
        /// requested category. A null storage adds nothing.
        /// </summary>
        static void GetItemsByCategoryFromStorage(PlayerStorage playerStorage, ConstructionsWindowTools.Category activeCategory, DynamicArray<BuildingEntity> outBuffer)
        {
            if (playerStorage == null)
                return;

            var enumerator = playerStorage.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var storageItem = enumerator.entity;

#pragma warning disable 618
                BuildingEntity familarBuilding;
                if (!storageItem.AsConstruction(out familarBuilding))
                {
                    PetEntity familarPet;
                    if (storageItem.AsPet(out familarPet))
                    {
                        familarBuilding = GameData.Buildings.GetByID(familarPet.buildingID);
                    }
                }
#pragma warning restore 618

                if (familarBuilding != null && !outBuffer.Contains(familarBuilding))
                {
                    var category = WindowTools.constructions.GetCategory(familarBuilding);
                    if (category == activeCategory)
                        outBuffer.Add(familarBuilding);
                }
            }
        }

        #endregion Data

        /// <summary>
        /// Falls back to the first configured category when none is focused.
        /// </summary>
        public void UpdateFocus()
        {
            if (focusedCategory == ConstructionsWindowTools.Category.None)
            {
                focusedCategory = WindowTools.constructions.categories[0];
            }
        }

        public void ClearFocus()
        {
            focusedBuilding = null;
            focusedCategory = ConstructionsWindowTools.Category.None;
        }

        /// <summary>
        /// Counts building types available now. A type counts if inventory holds a free copy.
        /// Otherwise decorations and coin-only types never count, a negative max count always
        /// counts, and a positive max counts while active copies stay below it. Example: max 3 with
        /// 2 active counts, max 3 with 3 active does not, and max 0 never counts. Categories
        /// outside the four allowed ones, or a missing player, give 0.
        /// </summary>
        public int NumItemTypesByCategory(ConstructionsWindowTools.Category category)
        {
            if (!AllowedCategories.Contains(category) || relatedData.Player == null)
                return 0;

            // Uses a pooled array for the count, which the using block disposes.
            using (var allItems = DynamicArray<BuildingEntity>.Get())
            {
                GetItemsByCategory(category, allItems);

                var result = 0;
                for (var i = 0; i < allItems.size; i++)
                {
                    var building = allItems.array[i];
                    var freeCount = building.GetFreeCount();
                    if (freeCount > 0)
                    {
                        result++;
                        continue;
                    }

                    var isDecoration = category == ConstructionsWindowTools.Category.Decoration;
                    if (isDecoration)
                        continue;

                    var onlyCoinsPrice = BuildingCalc.OnlyCoinsPrice(building, GameService.ActivePlayer);
                    if (onlyCoinsPrice)
                        continue;

                    var maxCount = building.MaxCount();
                    if (maxCount < 0)
                    {
                        result++;
                        continue;
                    }

                    if (maxCount > 0)
                    {
                        var activeCount = building.ActiveCount();
                        if (maxCount - activeCount > 0)
                            result++;
                    }
                }

                return result;
            }
        }

        public int NewItemsCount()
        {
            var total = 0;
            for (int i = 0; i < AllowedCategories.size; i++)
            {
                var category = AllowedCategories.array[i];
                total += this.NumItemTypesByCategory(category);
            }
            return total;
        }

        /// <summary>
        /// Stops at the first category with a nonzero count instead of summing them all like
        /// NewItemsCount.
        /// </summary>
        public bool HasNewItems()
        {
            for (int i = 0; i < AllowedCategories.size; i++)
            {
                var category = AllowedCategories.array[i];
                var total = this.NumItemTypesByCategory(category);
                if (total > 0)
                    return true;
            }

            return false;
        }
    }
}

/*
 * Category helpers for the store. Icon gets the category's icon URI from the constructions tools,
 * and NewCount gets a count from the store model, giving 0 when WindowService.StoreUI is not a
 * StoreUI.
 */
using Brineria.ResourceSystem;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
    public static class CategoryEnumExt
    {
        public static AssetUri Icon(this ConstructionsWindowTools.Category category)
        {
            return WindowTools.constructions.GetCategoryIconUri(category);
        }

        public static int NewCount(this ConstructionsWindowTools.Category category)
        {
            var storeMediator = WindowService.StoreUI as StoreUI;
            return storeMediator == null ? 0 : storeMediator.model.NumItemTypesByCategory(category);
        }
    }
}

/*
 * Extension checks that decide which items the bazaar lists and how their locked state is shown.
 * HeroData and IsLockedByFriendshipLevel both scan conditions for StaffCondition entries of type
 * ProfLevel. IsLocked defers to CollectionItemTools for the overall rule.
 */
using Brineria.ResourceSystem;
using Brineria.Game.UI.uGUI.Windows.WorldMap;

namespace Brineria.Game.UI.uGUI.Windows.Bazaar
{
    public static class ItemEntityExt
    {
        /// <summary>
        /// Check that item data has necessery tags for item to be shown in bazaar 
        /// </summary>
        public static bool IsBazaarItem(this ItemEntity item)
        {
            return item.HasTag(GameTags.NEED_RECIPE);
        }

        /// <summary>
        /// Check that item data has necessery data for item to be a bazaa recipe
        /// </summary>
        public static bool IsBazaarRecipeItem(this ItemEntity item)
        {
            // An item qualifies if it is a recipe or carries COMMUNITY_FALE_ITEM, and in both
            // cases only when bazaarPrice is set, since BuyItem uses that price as the deal cost.
            return (item.IsRecept || item.HasTag(GameTags.COMMUNITY_FALE_ITEM)) && item.bazaarPrice != null;
        }

        public static AssetUri HeroData(this ItemEntity item, out int requiredLevel)
        {
            // The results stay -1 and AssetUri.Empty when conditions is null or holds no ProfLevel
            // condition.
            requiredLevel = -1;
            if(item.conditions != null)
            {
                for (int i = 0; i < item.conditions.Count; ++i)
                {
                    var condition = item.conditions[i] as StaffCondition;
                    if (condition != null && condition.ConditionType == StaffConditionType.ProfLevel)
                    {
                        // Only the first ProfLevel condition counts: its Count is the required
                        // level and its Id names the item whose circle icon is returned.
                        requiredLevel = condition.Count;
                        var profEntity = GameData.Items.GetByID(condition.Id);
                        return profEntity.GetProfCircleIcon();
                    }
                }
            }
            return AssetUri.Empty;
        }

        public static bool IsLockedByFriendshipLevel(this ItemEntity item)
        {
            if (item.conditions != null)
            {
                for (int i = 0; i < item.conditions.Count; ++i)
                {
                    var condition = item.conditions[i] as StaffCondition;
                    if (condition != null && condition.ConditionType == StaffConditionType.ProfLevel)
                    {
                        // Returns true as soon as any ProfLevel condition is not met by the active
                        // player.
                        if(!condition.Satisfy(GameService.ActivePlayer))
                            return true;
                    }
                }
            }
            return false;
        }

        public static bool IsLocked(this ItemEntity item)
        {
            // An item is locked when IsAllowedItem refuses it for the active player.
            return !CollectionItemTools.Mono.IsAllowedItem(item, GameService.ActivePlayer, true);
        }
    }
}

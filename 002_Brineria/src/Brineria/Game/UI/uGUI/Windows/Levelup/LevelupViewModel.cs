/*
 * Builds the level-up window's data from the active player: the level, the rewards configured for
 * that level and the items and buildings unlocked at exactly that level. Both lists are ordered by
 * fixed per-entity weights through the class's two IComparer implementations, with the highest
 * weight first. The struct LevelupNewItemEntity pairs an entity count with a flag that marks it as
 * newly unlocked or already in use.
 */
namespace Brineria.Game.UI.uGUI.Windows.Levelup
{ 
	using Brineria.Game.Jobs;
	using System;
	using System.Collections.Generic;
	using BRARIMEX.Collections;
	using Brineria.Game.UI.uGUI.Windows.Store;
    public class LevelupViewModel : IComparer<GameEntityCount>, IComparer<LevelupNewItemEntity>
    {
        public int level;

        /// <summary>
        /// Reused across Initialize calls and cleared at its start. The view reads both arrays
        /// directly after each call.
        /// </summary>
        public DynamicArray<LevelupNewItemEntity> newItems = new DynamicArray<LevelupNewItemEntity>();
        public DynamicArray<GameEntityCount> rewards = new DynamicArray<GameEntityCount>();

        public void Initialize()
        {
            newItems.Clear();
            rewards.Clear();
            
            var player = GameService.ActivePlayer;
            level = player.Level;

            var levelUpConfigRepository = GameData.LevelUpConfig;

            var levelUpConfig = levelUpConfigRepository.GetByKey2(level);

            // A missing config, or a config without a reward, leaves rewards empty.
            if(levelUpConfig != null && levelUpConfig.reward != null)
            { 
                levelUpConfig.reward.Map(rewards, item => item.Reward);
                rewards.Sort(this);
            }

            var availableItems = DynamicArray<ItemEntity>.Lazy.Get();
            // Setting minLevel and maxLevel to the same value limits the result to items that
            // unlock at this level only.
            var availableItemsRequest = new AvailableItemsRequest()
            {
                minLevel = level,
                maxLevel = level,
                player = player
            };
            CollectionItemTools.Mono.GetAvailableItems(availableItemsRequest, availableItems);
	        var newLevelUpItems = availableItems.Map(DynamicArray<LevelupNewItemEntity>.Lazy.Get(),
		        item => LevelupNewItemEntity.New(item));
               
	        var unlockedBuildings = PlayerService.GetLevelUnlocksBuildings(level,
		        DynamicArray<GameEntityCount>.Lazy.Get());
	        // Buildings are mapped into the same array as the available items. An entry with a
	        // count above 0 becomes Used with isNew false. One with a count of 0 becomes New from
	        // its entity alone.
	        unlockedBuildings.Map(newLevelUpItems, item => (item.count > 0 ? LevelupNewItemEntity.Used(item) : LevelupNewItemEntity.New(item.entity)));

		    // Only entries for which FilterNewItems returns true are copied into newItems.
		    newLevelUpItems.Filter(newItems, FilterNewItems);

	        newItems.Sort(this);
            
            // The three pooled arrays go back to their pools only after newItems has been filled
            // from them.
            DynamicArray<ItemEntity>.Lazy.Return(ref availableItems);
	        DynamicArray<GameEntityCount>.Lazy.Return(ref unlockedBuildings);
	        DynamicArray<LevelupNewItemEntity>.Lazy.Return(ref newLevelUpItems);
        }

        /// <summary>
        /// Drops recipe items (IsRecept) and any entity tagged LEVEL_UP_INVISIBLE. Entities that
        /// are not items skip the recipe check.
        /// </summary>
        static bool FilterNewItems(LevelupNewItemEntity newEntity)
        {
        	if (newEntity.item.entity.AsItem(out var itemEntity) && itemEntity.IsRecept)
        		return false;
        	return !TagUtility.HasTag(newEntity.item.entity.AsObject() as IHaveTags, GameTags.LEVEL_UP_INVISIBLE);
        }
        
        /// <summary>
        /// Subtracting y from x gives a descending order. Weights stay at or below 2100, so the
        /// difference cannot overflow.
        /// </summary>
        public int Compare(GameEntityCount x, GameEntityCount y)
        {
            return GetWeight(y.entity) - GetWeight(x.entity);
        }
        
        public int Compare(LevelupNewItemEntity x, LevelupNewItemEntity y)
        {
            return GetWeight(y) - GetWeight(x);
        }

        static int GetWeight(LevelupNewItemEntity newItem)
        {
            // A new plain item weighs 600 + 1000 = 1600, so it sorts above a used pet at 1100.
            return GetWeight(newItem.item.entity) + (newItem.isNew ? 1000 : 0);
        }

        /// <summary>
        /// The first matching rule wins. Pets are tested before coins, money and other
        /// constructions, which is why a pet gets 1100 and not 800.
        /// </summary>
        static int GetWeight(GameEntity entity)
        {
            if (entity.AsConstruction(out var construction) && construction.IsPet())
                return 1100;
            if (entity == GameEntity.Coins)
                return 1000;
            if (entity == GameEntity.Money)
                return 900;
            // Reuses the construction that AsConstruction produced in the first test, so non-pet
            // constructions reach 800 only after the coin and money checks.
            if (construction != null)
                return 800;
            if (entity.AsItem(out var item))
            {
                if(item.IsRecept)
                    return 700;
                if(item.IsRare)
                    return 650;
                return 600;
            }
            return 0;
        }
    }

	public struct LevelupNewItemEntity
	{
		public GameEntityCount item;
		public bool isNew;

		public static LevelupNewItemEntity New(GameEntity entity)
		{
			return new LevelupNewItemEntity()
			{
				item = new GameEntityCount(entity),
				isNew = true
			};
		}
		
		public static LevelupNewItemEntity New(GameEntityCount entity)
		{
			return new LevelupNewItemEntity()
			{
				item = entity,
				isNew = true
			};
		}
		
		public static LevelupNewItemEntity Used(GameEntityCount entity)
		{
			return new LevelupNewItemEntity()
			{
				item = entity,
				isNew = false
			};
		}
	}
}

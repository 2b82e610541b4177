/*
 * Builds the entries of the collections window and runs a collection exchange. Initialize must run
 * before UpdateData; it sorts the game's collections into pet and tui lists by tag. UpdateData
 * rebuilds the collections list for one type from the active player, or a mock when there is none.
 * For each collection it sets the ready, unlocked and count fields and lists the additional
 * rewards, charge items and required items. ExchangeCollection sends the collection through an
 * Exchange, and on success the player service performs it and onCollectionExchanged is raised.
 */
using BRARIMEX;
using Brineria.Game.Commands;
using BRARIMEX.Collections;
using System;
using Promises;
using BRARIMEX.Data.Runtime;

namespace Brineria.Game.UI.uGUI.Windows.Collections
{
    public class CollectionViewModel
    {
        /// <summary>
        /// Invoked without a null check after an exchange that is not rejected.
        /// </summary>
        public Action<ItemCollectionEntity> onCollectionExchanged;

        protected readonly DynamicArray<ItemCollectionEntity> petCollections = new DynamicArray<ItemCollectionEntity>();
        protected readonly DynamicArray<ItemCollectionEntity> tuiCollections = new DynamicArray<ItemCollectionEntity>();
        public readonly DynamicArray<CollectionItemData> collections = new DynamicArray<CollectionItemData>();

        protected ItemCollectionEntity collectionToExchange;

        public void Initialize()
        {
            var collections = GameData.Collections;

            foreach(var collection in collections)
            {
                if (collection == null)
                {
                    continue;
                }

                // Because this is else-if, a collection with both tags goes to the pet list only;
                // null collections and those with neither tag are dropped.
                if (TagUtility.HasTag(collection, GameTags.PET_COLLECTION))
                {
                    petCollections.Add(collection);
                }
                else if (TagUtility.HasTag(collection, GameTags.TUI_COLLECTION))
                {
                    tuiCollections.Add(collection);
                }
            }
        }

        public void UpdateData(CollectionType collectionType)
        {
            this.collections.Clear();
            // Holds the IDs of collections the player has filled; an entry is ready when its ID is
            // in this set.
            var collectedCollections = HashSetPool<int>.Lazy.Get();

            var activePlayer = GameService.ActivePlayer ?? Player.CreateMock();

            CollectionItemTools.GetFullCollections(activePlayer, collectedCollections);

            var reward = DynamicArray<GameEntityTransfer>.Lazy.Get();

            // Any type other than Pets reads the tui list.
            var source = collectionType == CollectionType.Pets ? this.petCollections : this.tuiCollections;
            foreach(var entity in source)
            {
                if(entity == null)
                {
                    continue;
                }

                var collection = entity as ItemCollectionEntity;
                CollectionItemData data = new CollectionItemData()
                {
                        collection = collection,
                        isReady = collectedCollections.Contains(collection.ID),
                        isUnlocked = collection.IsAvaibaleForPlayer(activePlayer),
                        AdditionalRewards = new DynamicArray<GameEntityCount>(),
                };

                // The pooled reward list is reused for every entry, so it is cleared to keep the
                // previous entry's rewards out.
                reward.Clear();
                collection.Award.GetAdditionalReward(reward);
                foreach (var count in reward)
                {
                    data.AdditionalRewards.Add(count.item);
                }

                data.ChargeItems = new DynamicArray<GameEntityCount>();
                foreach (var entityCount in collection.ChargeItems)
                {
                    data.ChargeItems.Add(entityCount);
                }

                data.RequiredItems = new DynamicArray<GameEntityCount>();
                // Null items are skipped, and each remaining item becomes a count of that item.
                foreach (var item in collection.Items)
                {
                    if (item == null)
                    {
                        continue;
                    }
                    data.RequiredItems.Add(new GameEntityCount(item.Item, item.Count));
                }

                data.maxCount = collection.MaxExchangeCount;
                // A maxCount of 0 skips counting: currentCount stays at its default 0 and
                // isUnlocked is left as computed. Otherwise, with a maxCount of 3, a player at 2
                // keeps the entry unlocked and a player at 3 locks it.
                if (data.maxCount != 0)
                {
                    data.currentCount = 0;
                    var playerCollection = activePlayer.Collections.GetCollection(collection);
                    
                    // A player with no record for this collection counts as 0 exchanges.
                    if(playerCollection != null)
                    {
                        data.currentCount = playerCollection.count;
                    }

                    data.isUnlocked &= data.currentCount < data.maxCount;
                }

                this.collections.Add(data);
            }

            DynamicArray<GameEntityTransfer>.Lazy.Return(reward);
            HashSetPool<int>.Lazy.Return(collectedCollections);
        }

        public void ExchangeCollection(ItemCollectionEntity collection)
        {
            new Exchange<ItemCollectionEntity>()
            .ContextAsDeal(collection)
            .Success(CheckExchangeCompleteHandler)
            .ResolveNew();

        }

        private void CheckExchangeCompleteHandler(ItemCollectionEntity collection)
        {
            int result = GameService.ActivePlayerService.ExchangeCollection(collection);

            // A result above zero throws and skips the event; zero and negative results raise
            // onCollectionExchanged.
            if (result > 0)
            {
                throw new ArgumentException(string.Format("Can't exchange collection: {0}, error: {1}", collection.ID, result));
            }

            onCollectionExchanged(collection);
        }
    }

    /// <summary>
    /// One row of the collections window, built by UpdateData and shown by a CollectionItem view.
    /// </summary>
    public struct CollectionItemData
    {
        public ItemCollectionEntity collection;
        public bool isReady;
        public bool isUnlocked;
        public int currentCount;
        public int maxCount;

        /// <summary>
        /// True exactly when UpdateData filled currentCount and applied the count limit to
        /// isUnlocked.
        /// </summary>
        public bool IsCountedCollection
        {
            get
            {
                return this.maxCount != 0;
            }
        }

        /// <summary>
        /// The setter is internal; UpdateData assigns a fresh list for each entry.
        /// </summary>
        public System.Collections.Generic.IList<GameEntityCount> AdditionalRewards
        {
            get;
            internal set;
        }
        public System.Collections.Generic.IList<GameEntityCount> ChargeItems
        {
            get;
            internal set;
        }

        public System.Collections.Generic.IList<GameEntityCount> RequiredItems
        {
            get;
            internal set;
        }
    }
}

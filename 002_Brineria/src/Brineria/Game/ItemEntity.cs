/*
 * Serializable definition of an item or profession, holding its id, name, type, icon, coin price,
 * minimum level, tags, sale settings and a production job id. Most derived values are not stored
 * but looked up through GameData on each read: the production job, its duration and output count,
 * and the item configuration that decides storage, chest status and whether the item can be
 * traded. The static UseRuntimeFormulae flag is shared by every item and switches CoinsPrice
 * between the configured value and a price computed from the production job and its ingredients.
 * The item also registers its prefab and icon paths in a resource tree and converts implicitly to
 * a GameEntity handle.
 */
using System;
using System.Collections.Generic;
using Brineria.Data;
using Brineria.Game.Jobs;
using Brineria.Game.Xml;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game
{
    [Serializable]
    public class ItemEntity : ICloneable, ICloneable<ItemEntity>, IHaveEntityStatus, IHaveTags, IRequireResources, IHaveID, IHaveName, ICanCopy<ItemEntity>, IHaveIcon, IStorageItem
    {
        /// <summary>
        /// Stays -1 for instances made through the private constructor until Copy assigns an id.
        /// </summary>
        [SerializeField]
        protected int id = -1;
        [SerializeField]
        protected string name;
        [SerializeField]
        protected ItemType type;
        [SerializeField]
        protected AssetUri iconPath;
        /// <summary>
        /// Defaults to int.MaxValue until a price is configured, and is returned as-is whenever the
        /// runtime formula is off or cannot be applied.
        /// </summary>
        [SerializeField]
        protected int coinsPrice = int.MaxValue;

        [SerializeField]
        protected int minLevel;
        [SerializeField]
        protected ObjectWithTags tags;

        [SerializeField]
        protected SaleEntity saleConfig;
        [SerializeField]
        protected ItemConfigEntity itemConfig;
        /// <summary>
        /// Условия появления предмета в продаже
        /// </summary>
        public DynamicArray<IGameConditionEntity> conditions;

        /// <summary>
        /// Key into GameData.Jobs; the job found there drives ProduceJob, ProduceDuration,
        /// ProduceCount and the runtime price.
        /// </summary>
        public int produceJobID;

        public DynamicArray<GameEntityCount> bazaarPrice;

        public List<int> cityIDs;
        
        public bool genVillageTrade;

        /// <summary>
        /// The item this one drops in place of, and how much it adds to that item's drop chance.
        /// </summary>
        public int originalItemID;
        public int dropDelta;


        /// <summary>
        /// Creates an empty tag set so that IsRare and Tags have an object to read; Clone relies on
        /// this constructor, so a clone starts with no tags.
        /// </summary>
        private ItemEntity() { tags = new ObjectWithTags(); }

        public ItemEntity(int id)
            : this()
        {
            this.id = id;
        }

        #region Implementation of ICloneable

        /// <summary>
        /// Explicit ICloneable implementation that forwards to the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region Implementation of IHaveTags

        protected static readonly AssetUri ItemsBaseUri = new AssetUri("icons/items");
        protected static readonly AssetUri ProfsBaseUri = new AssetUri("icons/profs");

        IObjectWithTags IHaveTags.Tags
        {
            get { return tags; }
        }

        /// <summary>
        /// Joins a relative icon uri onto the shared items icon folder using AssetUri's + operator.
        /// </summary>
        public static AssetUri GetItemIconPath(AssetUri uri)
        {
            return ItemsBaseUri + uri;
        }

        public static AssetUri GetProfIconPath(AssetUri uri)
        {
            return ProfsBaseUri + uri;
        }

        /// <summary>
        /// Static, so setting UseRuntimeFormulae changes the CoinsPrice of every item at once.
        /// </summary>
        protected static bool useRuntimeFormulae;

        public static bool UseRuntimeFormulae
        {
            get { return useRuntimeFormulae; }
            set { useRuntimeFormulae = value; }
        }
        #endregion

        #region Implementation of IHaveID

        public int ID
        {
            get { return id; }
        }

        #endregion

        #region Implementation of IHaveName

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Получить/установить тип
        /// </summary>
        public ItemType Type
        {
            get { return type; }
            set { type = value; }
        }

        #endregion

        #region Implementation of IHaveIcon

        /// <summary>
        /// Получить/установить путь до иконки предмета
        /// </summary>
        public AssetUri IconPath
        {
            get { return iconPath; }
            set { iconPath = value; }
        }

        #endregion

        public int CoinsPrice
        {
            get
            {
                // With the flag off, returns the stored price; with it on, computes the price
                // through the production job on every read.
                return !UseRuntimeFormulae ? coinsPrice : GetRuntimeCoinsPrice();
            }
            set { coinsPrice = value; }
        }

        /// <summary>
        /// Builds the price from production time plus ingredients. Resource type 6 and items
        /// without a production job keep the stored price. Otherwise the base is the coin price for
        /// the job duration; items with Tier 0 or below stop there. For higher tiers, each
        /// ingredient that is an item adds its own CoinsPrice, which is computed the same way when
        /// the flag is on, multiplied by the number of production runs needed. Example: an
        /// ingredient needed 5 times whose job yields 2 per run adds 3 runs × its price, because
        /// ceil(5 / 2) = 3.
        /// </summary>
        private int GetRuntimeCoinsPrice()
        {
            if (ResourceTypeID == 6)
                return coinsPrice;
            var job = ProduceJob;
            if (job == null)
                return coinsPrice;
            int price = GameBalance.Mono.GetTimeCoinsPrice(Mathf.CeilToInt(ProduceDuration));
            if (Tier <= 0)
                return price;
            for (int i = 0; i < job.price.Count; i++)
            {
                var p = job.price[i];
                ItemEntity m;
                if (!p.entity.AsItem(out m)) continue;
                price += m.CoinsPrice * Mathf.CeilToInt(p.count / (float)m.ProduceCount);
            }
            return price;
        }

        /// <summary>
        /// Reads the stored price directly, ignoring UseRuntimeFormulae.
        /// </summary>
        public int GetRawCoinsPrice()
        {
            return coinsPrice;
        }

        #region Implementation of IHaveEntityStatus

        public EntityStatus EntityStatus { get; set; }

        #endregion

        public int MinLevel
        {
            get { return minLevel; }
            set { minLevel = value; }
        }


        public int IntroducingQuestID { get; set; }

        public int Tier { get; set; }



        /// <summary>
        /// Also serves as the resource type id (see ResourceTypeID) and as the key used to look up
        /// DefaultConfig.
        /// </summary>
        public int DefaultConfigID { get; set; }

        /// <summary>
        /// Конфигурация предмета
        /// </summary>
        public ItemConfigEntity DefaultConfig
        {
            // Looks up the configuration once and caches it. If the lookup fails, it logs an error
            // and caches ItemConfigEntity.Default, so later reads neither look up again nor log
            // again. After the first read, a change to DefaultConfigID is not picked up.
            get
            {
                if (itemConfig != null) return itemConfig;
                itemConfig = GameData.ItemsConfig.GetByID(DefaultConfigID);
                if (itemConfig != null) return itemConfig;
                Debug.LogError("Can't find item configuration " + (GameEntity)this);
                return itemConfig = ItemConfigEntity.Default;
            }
        }

        public ItemConfigEntity OverrideConfig { get; set; }

        public bool OverrideTradeConfig { get; set; }

        public bool OverrideSaleCountConfig { get; set; }

        public ItemConfigEntity TradeConfig
        {
            get
            {
                // Uses OverrideConfig only when OverrideTradeConfig is set, so OverrideConfig is
                // expected to be assigned whenever that flag is true; CanSell and CanBuy both read
                // from this choice.
                return OverrideTradeConfig ? OverrideConfig : DefaultConfig;
            }
        }

        public bool CanSell
        {
            get { return TradeConfig.sell; }
        }

        public bool CanBuy
        {
            get { return TradeConfig.buy; }
        }

        /// <summary>
        /// Вернуть ид. типа ресурса
        /// </summary>
        public int ResourceTypeID
        {
            get { return DefaultConfigID; }
        }

        /// <summary>
        /// Тип хранилища, куда должен поместиться этот ресурс
        /// </summary>
        public int StorageID
        {
            get { return DefaultConfig.storage; }
        }


        /// <summary>
        /// Являеться ли текущий ресурс сундуком
        /// </summary>
        public bool IsChest
        {
            get
            {
                // Chest status comes from the storage type of the default configuration, not from
                // tags.
                return StorageID == GameConstants.CHEST_STORAGE_TYPE;
            }
        }

        public bool IsRecept
        {
            get
            {
                return ResourceTypeID == GameConstants.RECEPT_RESOURCE_TYPE;
            }
        }

        public bool IsRare
        {
            get
            {
                // Every chest counts as rare; other items are rare only when they carry the
                // rare-item tag.
                return IsChest || tags.HasTag(GameTags.RARE_ITEM);
            }
        }

        public JobEntity ProduceJob
        {
            // Looked up in GameData on every access and not cached; null when no job has
            // produceJobID.
            get { return GameData.Jobs.GetByID(produceJobID); }
        }

        /// <summary>
        /// Время производства 1 ед
        /// </summary>
        public int ProduceDuration
        {
            // Zero when there is no production job.
            get { var job = ProduceJob; return job != null ? GameBalance.Mono.GetJobContractDuration(job) : 0; }
        }

        /// <summary>
        /// Кол-во после производства
        /// </summary>
        public int ProduceCount
        {
            get
            {
                var job = ProduceJob;
                // Falls back to 1 without a job, so an item with no job counts as one unit per
                // production run.
                return job != null ? job.GetRewardCount(this) : 1;
            }
        }
        /// <summary>
        /// Этот итем нельзя производить днем
        /// </summary>
        public bool IsOnlyNightProduct
        {
            get
            {
                var p = ProduceJob;
                return p != null && p.timeOfDay == TimeOfDay.Night;
            }
        }

        public int BazaarTabId { get; set; }

        public SaleEntity SaleConfig
        {
            get
            {
                // Each read overwrites the stored sale config's saleCount from the override or the
                // default configuration. The getter therefore needs saleConfig to be set first,
                // through the setter or serialization.
                saleConfig.saleCount = OverrideSaleCountConfig
                ? OverrideConfig.saleCount
                : DefaultConfig.saleCount;

                return saleConfig;
            }
            set
            {
                // Links the assigned sale config back to this item.
                saleConfig = value; saleConfig.Item = this;
            }
        }


        public Levels ProfessionalLevels { get; set; }

        public ObjectWithTags Tags
        {
            get { return tags; }
        }

        public AssetUri GetPrefabPath()
        {
            switch (type)
            {
                // Only plain items have a prefab, named by the item name with no base path; every
                // other type gets AssetUri.Empty.
                case ItemType.Item: return new AssetUri(null, name);
            }
            return AssetUri.Empty;
        }

        public AssetUri GetIconPath()
        {
            switch (type)
            {
                // Picks the icon folder by type: items use the items folder, professions the
                // professions folder, and any other type gets Empty.
                case ItemType.Item: return ItemsBaseUri + iconPath;
                case ItemType.Profession: return ProfsBaseUri + iconPath;
            }
            return AssetUri.Empty;
        }

        #region Implementation of ICanCopy<in ItemEntity>

        /// <summary>
        /// Copies only id, name, type, icon path and stored price; tags, configs, the job id,
        /// conditions and the other fields are not transferred.
        /// </summary>
        public void Copy(ItemEntity other)
        {
            id = other.id;
            name = other.name;
            type = other.type;
            iconPath = other.iconPath;
            coinsPrice = other.coinsPrice;
        }

        #endregion

        #region Implementation of ICloneable<ItemEntity>

        /// <summary>
        /// The result is a partial copy: it has the fields that Copy transfers and a fresh empty
        /// tag set.
        /// </summary>
        public ItemEntity Clone()
        {
            var value = new ItemEntity();
            value.Copy(this);
            return value;
        }

        #endregion

        #region Implementation of IRequireResources

        /// <summary>
        /// Adds a child node for this entity and writes into that child. Items record both their
        /// prefab and icon paths, professions only their icon path, and other types add nothing.
        /// </summary>
        public void WriteResourceTree(ResourceNode node)
        {
            switch (type)
            {
                case ItemType.Item:
                    node = node.CreateNode(this);
                    node.WritePath(GetPrefabPath());
                    node.WritePath(GetIconPath());
                    break;
                case ItemType.Profession:
                    node = node.CreateNode(this);
                    node.WritePath(GetIconPath());
                    break;
            }
        }

        #endregion

        /// <summary>
        /// A null item converts to the item handle with id 0.
        /// </summary>
        public static implicit operator GameEntity(ItemEntity entity)
        {
            return GameEntity.Item(entity != null ? entity.ID : 0);
        }
    }


}

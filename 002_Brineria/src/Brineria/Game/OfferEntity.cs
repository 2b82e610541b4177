using Brineria.Data;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    /// <summary>
    /// Запись конфигурирующая наборы со скидкой и особые предложения
    /// </summary>
    public class OfferEntity : IHaveTags, IHaveID, ICommerceAgent
    {
        /// <summary>
        /// Признак что это особое предложение флейста
        /// </summary>
        public ObjectWithTags tags;
        /// <summary>
        /// Попадает ли в магазин рекламы оферов
        /// </summary>
        public bool isForShop;
        public DynamicArray<GameEntityTransfer> reward;
        public string title;

        public string description;

        public AssetUri bigImage;

        public AssetUri image;

        public int sortID;
        /// <summary>
        /// Размер скидки. 0.4 это значит 40%.
        /// </summary>
        public float discount;

        /// <summary>
        /// параметр определяет длительность в секундах с начала вызыва оффера от старта
        /// по истечению в offer.completed ставится true
        /// </summary>
        public int duration;

        /// <summary>
        /// Через сколько дней можно показать этот же offer еще раз
        /// </summary>
        public int reactivationTime;

        /// <summary>
        /// Диапазон уровней актуальности этого оффера
        /// скоуп включительный
        /// </summary>
        public RangeInt32 level;

        /// <summary>
        /// Id выполненного квеста
        /// </summary>
        public int completedOfferID;

        /// <summary>
        /// Макс.кол-во покупок игроком за одну сессию
        /// </summary>
        public int maxBuyCount;

        public int minMoney;

        public int minCoins;

        public bool usePromo;

        /// <summary>
        /// Название промо предложения
        /// </summary>
        public string promoTitle;

        /// <summary>
        /// Значение скидки (-20%)
        /// </summary>
        public string promoValue;

        /// <summary>
        /// Size
        /// </summary>
        public int eventPackCount;
        public int eventPackOfferId;

        /// <summary>
        /// Триггеры внутриигровых событий
        /// </summary>
        public DynamicArray<GameTriggerEntity> gameTriggers;

        /// <summary>
        /// Copied into the payment only when OfferPayment first builds it. Later changes are not
        /// seen.
        /// </summary>
        public bool Enabled = true;
        #region Implementation of IHaveID
        public int ID { get; set; }
        #endregion

        #region Implementation of IHaveTags
        public IObjectWithTags Tags
        {
            get { return tags; }
        }
        #endregion

        /// <summary>
        /// Пак для эвент соревновании
        /// </summary>
        public bool IsEventPack
        {
            get { return eventPackCount > 0; }
        }

        public OfferEntity EventPackOffer
        {
            // Returns null unless eventPackCount is positive.
            get { return IsEventPack ? GameData.Offers.GetByID(eventPackOfferId) : null; }
        }

        public bool IsEventPackReward
        {
            get { return TagUtility.HasTag(this, GameTags.OFFER_PACK_REWARD); }
        }

        protected PaymentBountyEntity payment;
        public PaymentBountyEntity OfferPayment
        {
            get
            {
                // Built once and cached. Later edits to the offer's price, reward, title or tags
                // won't reach the payment.
                if (payment == null)
                {
                    payment = new PaymentBountyEntity
                    {
                        image = image,
                        rewards = new DynamicArray<GameEntityTransfer>(),
                        price = new DynamicArray<GameEntityCount>(),
                        realCost = realPrice,
                        coinsCost = coinsPrice,
                        SKU = sku,
                        enabled = Enabled,
                        id = ID + 10000,
                        tags = tags != null ? tags.Clone() : null,
                        Name = title,
                        sortId = sortID
                    };
                    // reward and price have to be non-null here, unlike the null check in GetPrice
                    // on payments.
                    payment.rewards.AddRange(reward);
                    payment.price.AddRange(price);
                    payment.relatedOffer = this;
                }
                return payment;
            }
        }

        #region Implementation of ICommerceAgent
        public int realPrice;
        public int coinsPrice;
        /// <summary>
        /// Получить/установить цены для оффера (может быть null)
        /// </summary>
        public DynamicArray<GameEntityCount> price;
        /// <summary>
        /// Получить/установить ид. айтема для покупки в рил мани
        /// </summary>
        public string sku;
        #endregion

        /// <summary>
        /// Сгенерировать все возможные награды.
        /// Т.е. например для сундуков, генерируются все варианты из таблицы.
        /// </summary>
        public void GetPossibleRewards(DynamicArray<GameEntityTransfer> buffer)
        {
            // Add Rewards
            foreach (var itemRew in reward)
            {
                ItemEntity ie;
                // Non-chest rewards pass through as they are. A chest is expanded into the rewards
                // its table can show.
                bool isChest = itemRew.item.entity.AsItem(out ie) && ie.IsChest;
                if (!isChest)
                {
                    buffer.Add(itemRew);
                    continue;
                }

                //Если ресурс - сундук то между timeMin и timeMax содержим все варианты награды
                var chest = GameData.Chests.GetByKey2(ie.ID);
                var coreReward = DynamicArray<GameEntityCount>.Lazy.Get();
                chest.GetVisibleReward(coreReward, 3, 2);
                coreReward.Map(buffer, GameEntityTransfer.Player);
            }
        }

        #region Overrides of Object

        public override string ToString()
        {
            const string format = "OfferEntity: {0}";
            return string.Format(format, ID);
        }

        #endregion

        /// <summary>
        /// Adds the pets among the offer's rewards to the buffer.
        /// </summary>
        public void GetPetRewards(DynamicArray<PetEntity> buffer)
        {
            foreach (var itemRew in reward)
            {
                var entity = itemRew.item.entity;
                if (entity.type != GameEntity.PET)
                    continue;
                var pet = GameData.Pets.Find(entity.ID);
                if (pet != null)
                    buffer.Add(pet);
            }
        }

        public void GetPrice(DynamicArray<GameEntityCount> buffer)
        {
            // Coins come first in the buffer, and only when the price is positive.
            if (coinsPrice > 0)
                buffer.Add(new GameEntityCount(GameEntity.Coins, coinsPrice));
            buffer.AddRange(price);
        }

        public void GetReward(DynamicArray<GameEntityTransfer> buffer)
        {

        }
    }
}

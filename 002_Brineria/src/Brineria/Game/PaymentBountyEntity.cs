/*
 * Describes a purchasable pack. It can be priced in real money through a SKU, in coins, or by a
 * list of items, and it grants rewards plus bonus items. GetPrice and GetReward expose this
 * through ICommerceAgent by appending to buffers that the caller passes in.
 * CreateSoftCurrencyPayment builds a separate pack that costs coins and pays out money at the
 * balance exchange rate.
 */
using Brineria.Data;
using Brineria.ResourceSystem;
using BRARIMEX;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class PaymentBountyEntity : ITableEntity<int>, IHaveTags, IHaveIcon, IHaveName, ICommerceAgent
    {
        public int realCost;
        public int coinsCost;

        /// <summary>
        /// Цена в виде предметов, если используется НЕ в соц.нетворках.
        /// </summary>
        public DynamicArray<GameEntityCount> price;

        public DynamicArray<GameEntityTransfer> rewards;

        public DynamicArray<GameEntityTransfer> bonus;




        public int id;

        public string SKU;

        public int packTab;

        public AssetUri image;

        public AssetUri scImage;

        public int sortId;

        public string scTitle;

        public string Name { get; set; }

        public AssetUri GetIconPath()
        {
            return image;
        }

        public bool enabled = true;

        public ObjectWithTags tags;

        public DiscountType acceptableDiscount;

        /// <summary>
        /// A pack counts as a real-money purchase exactly when its SKU is non-empty.
        /// </summary>
        public bool IsIAP { get { return !string.IsNullOrEmpty(SKU); } }

        public OfferEntity relatedOffer;

        public bool highlight;

        #region Overrides of TableEntity<int>

        /// <summary>
        /// Table key is the id field.
        /// </summary>
        public int PrimaryKey
        {
            get { return id; }
        }

        #endregion

        /// <summary>
        /// Appends rewards first and then bonus, without clearing the buffer.
        /// </summary>
        public void FullBounty(DynamicArray<GameEntityTransfer> buffer)
        {
            buffer.AddRange(rewards);
            buffer.AddRange(bonus);
        }

        public DynamicArray<IGameConditionEntity> conditions;

        #region Implementation of ICommerceAgent

        /// <summary>
        /// Appends a coin entry only when coinsCost is positive, then the item price list when one
        /// is set; a pack with neither adds nothing.
        /// </summary>
        public void GetPrice(DynamicArray<GameEntityCount> buffer)
        {
            if (coinsCost > 0)
                buffer.Add(new GameEntityCount(GameEntity.Coins, coinsCost));
            if (price != null)
                buffer.AddRange(price);
        }

        /// <summary>
        /// Rewards for a commerce purchase are the full bounty, rewards followed by bonus.
        /// </summary>
        public void GetReward(DynamicArray<GameEntityTransfer> buffer)
        {
            FullBounty(buffer);
        }
        #endregion


        /// <summary>
        /// Uses the count of the first reward as the coin cost when that reward is coins; otherwise
        /// it uses 30. Example: a first reward of 120 coins gives a 120-coin pack. With no rewards,
        /// a 30-coin entry stands in, which also yields 30.
        /// </summary>
        public PaymentBountyEntity CreateSoftCurrencyPayment()
        {
            const int costCoins = 30;

            var coinsReward = rewards.Count > 0 ? rewards[0].item : new GameEntityCount(GameEntity.Coins, costCoins);
            if (coinsReward.entity == GameEntity.Coins)
                return CreateSoftCurrencyPayment(coinsReward.count);
            else
                return CreateSoftCurrencyPayment(costCoins);

        }

        /// <summary>
        /// The new pack costs scCoinsCost coins and rewards the money amount that GameBalance
        /// exchanges for those coins. It takes its image and title from scImage and scTitle and
        /// copies highlight and sortId. Its id, SKU, tags and bonus are left unset, so IsIAP is
        /// false.
        /// </summary>
        public PaymentBountyEntity CreateSoftCurrencyPayment(int scCoinsCost)
        {
            var moneyReward = new GameEntityCount(GameEntity.Money, GameBalance.Mono.ExchangeCoinsToMoney(scCoinsCost));

            var scRewards = new DynamicArray<GameEntityTransfer>() {GameEntityTransfer.Player(moneyReward)};
            return new PaymentBountyEntity()
            {
                image = scImage,
                Name = scTitle,
                coinsCost = scCoinsCost,
                highlight = this.highlight,
                rewards = scRewards,
                sortId = this.sortId

            };
        }

        public IObjectWithTags Tags { get { return tags; } }

        public override string ToString()
        {
            const string format = "PaymentBountyEntity: {0}";
            return string.Format(format, id);
        }
    }
}

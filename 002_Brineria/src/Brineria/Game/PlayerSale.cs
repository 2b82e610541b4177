/*
 * Holds a sale made of entries, each an item with a count and a unit price, and folds them into
 * item lists, money transfers, a money total and a shipping time, skipping a null array and null
 * entries. PlayerSaleEntry clamps count and price to the range of the item's SaleEntity, falling
 * back to the default SaleEntity for empty or non-item entries. Shipping time comes from per-tier
 * config scaled by how close the price is to the maximum.
 */
using BRARIMEX;
using System.Collections.Generic;
using BRARIMEX.Extensions;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public class PlayerSale
    {
        /// <summary>
        /// May be null; every method treats that as an empty sale.
        /// </summary>
        public DynamicArray<PlayerSaleEntry> entries;

        //--------------- [ Constructor ] ---------------
        public PlayerSale()
        {

        }

        //--------------- [ Accessors ] ---------------

        public bool IsEmpty { get { return entries == null || entries.size <= 0; } }

        //--------------- [ Utility ] ---------------
        
        public void GetPrice(IList<GameEntityCount> buffer)
        {
            // Here "price" means the items the player hands over, appended per entry.
            if(entries == null) return;
            for (int i = 0; i < entries.size; i++)
            {
                PlayerSaleEntry entry = entries.array[i];
                if(entry == null) continue;
                entry.GetPrice(buffer);
            }
        }

        public void GetOutcome(IList<GameEntityTransfer> buffer)
        {
            if (entries == null)
                return;
            
            for (int i = 0; i < entries.size; i++)
            {
                PlayerSaleEntry entry = entries.array[i];
                if (entry == null) continue;
                
                entry.GetOutcome(buffer);
            }
        }

        public void GetStrictOutcome(IList<GameEntityTransfer> buffer)
        {
            if (entries == null)
                return;

            for (int i = 0; i < entries.size; i++)
            {
                PlayerSaleEntry entry = entries.array[i];
                if (entry == null) continue;

                entry.GetStrictOutcome(buffer);
            }
        }

        /// <summary>
        /// Sums price times count over the entries; a sale with no entries totals 0.
        /// </summary>
        public int GetMoneyTotal()
        {
            int total = 0;
            if (entries != null)
            {
                for (int i = 0; i < entries.size; i++)
                {
                    PlayerSaleEntry entry = entries.array[i];
                    if (entry == null) continue;
                    total += entry.MoneyTotal;
                }
            }
            return total;
        }

        public int GetContractDuration()
        {
            int period = 0;
            // Like the other totals, this one skips a null array and null entries.
            if (entries != null)
                foreach (var entry in entries)
                    if (entry != null) period += entry.GetTime();
            return period;
        }
        
    }

    public class PlayerSaleEntry : System.ICloneable, ICanCopy<PlayerSaleEntry>, System.ICloneable<PlayerSaleEntry>
    {
        public GameEntity item;
        public int count, price;

        /// <summary>
        /// Per-unit floor in seconds used by GetTime.
        /// </summary>
        public const int MIN_SHIP_TIME_SEC = 30;

        //--------------- [ Constructor ] ---------------
        public PlayerSaleEntry()
        {

        }

        object System.ICloneable.Clone()
        {
            return Clone();
        }

        //--------------- [ Accessors ] ---------------

        public DynamicConfig Config { get { return GameData.DynamicConfig; } }

        /// <summary>
        /// The setter writes item and count directly, without clamping.
        /// </summary>
        public GameEntityCount ItemCount { get { return new GameEntityCount(item, count); } set { item = value.entity; count = value.count; } }
        public int MoneyTotal { get { return price * count; } }

        //--------------- [ Setters ] ---------------

        public void SetItem(GameEntity value)
        {
            item = value;
            // Price starts at the item's average price, and LimitValues also clamps the current
            // count to the new item's range.
            this.SetPrice(GetSaleInfo(true).AvgPrice());
        }

        public void SetPrice(int value)
        {
            this.price = value;
            this.LimitValues();
        }
        public void SetCount(int value)
        {
            this.count = value;
            this.LimitValues();
        }

        public bool CanUsePrice(int value)
        {
            SaleEntity saleInfo = GetSaleInfo(true);
            // Both bounds are inclusive, as in CanUseCount below.
            return value >= saleInfo.MinPrice && value <= saleInfo.MaxPrice;
        }
        public bool CanUseCount(int value)
        {
            SaleEntity saleInfo = GetSaleInfo(true);
            return value >= saleInfo.saleCount.min && value <= saleInfo.saleCount.max;
        }
        public void UseMinValues()
        {
            // Sets both fields straight to the range minimums, which are already in range, so no
            // clamping follows.
            SaleEntity saleInfo = GetSaleInfo(true);
            this.count = saleInfo.saleCount.min;
            this.price = saleInfo.MinPrice;
        }
        public void LimitValues()
        {
            SaleEntity saleInfo = GetSaleInfo(true);
            BRARIMEXMath.Clamp(ref this.count, saleInfo.saleCount.min, saleInfo.saleCount.max);
            BRARIMEXMath.Clamp(ref this.price, saleInfo.MinPrice, saleInfo.MaxPrice);
        }

        //--------------- [ Utility ] ---------------

        public void GetPrice(IList<GameEntityCount> buffer)
        {
            // Void items add nothing.
            if(this.item.IsVoid) return;
            buffer.Add(new GameEntityCount(this.item, this.count));
        }

        public void GetOutcome(IList<GameEntityTransfer> buffer)
        {
            var count = this.MoneyTotal;
            // A zero or negative total adds no transfer.
            if(count > 0) buffer.Add(GameEntityTransfer.Player(GameEntity.Money, count));
        }

        public void GetStrictOutcome(IList<GameEntityTransfer> buffer)
        {
            GetOutcome(buffer);
        }

        public SaleEntity GetSaleInfo(bool fallback = false)
        {
            // Empty or non-item entries give null unless fallback asks for SaleEntity.Default.
            if (this.item.IsEmpty)
                return fallback ? SaleEntity.Default : null;

            if (this.item.AsItem() is ItemEntity i)
                return i.SaleConfig;

            if (fallback)
                return SaleEntity.Default;
            
            return null;
        }
        
        public void Clear()
        {
            this.count = 0;
            this.price = 0;
            this.item = GameEntity.Undefined;
        }

        public int GetTime()
        {
            var tier = item.AsItem().Tier;
            
            var tierTime = Config.worldTrades.tradingCanoeTierTime[tier];
            var factor = Config.worldTrades.tradingCanoeTierFactor[tier];

            SaleEntity saleInfo = GetSaleInfo(true);
            // Worked example: tierTime 10, factor 2, MaxPrice 100, price 50, count 3 gives
            // (10-100/50*2)*3*60 = 1080 seconds.
            var baseTime = (tierTime - (float)saleInfo.MaxPrice / price * factor) * count * 60;
            // The floor check compares the whole total against 30 but replaces it with 30 per
            // unit; for example a total of 20 with count 4 becomes 120.
            if (baseTime < MIN_SHIP_TIME_SEC) baseTime = MIN_SHIP_TIME_SEC * count;
            return (int)System.Math.Ceiling((double)baseTime);
        }

        //--------------- [ Clone ] ---------------
        public void Copy(PlayerSaleEntry other)
        {
            if (other == null) return;
            this.item = other.item;
            this.count = other.count;
            this.price = other.price;
        }

        /// <summary>
        /// The clone copies item, count and price through Copy.
        /// </summary>
        public PlayerSaleEntry Clone()
        {
            PlayerSaleEntry clone = new PlayerSaleEntry();
            clone.Copy(this);
            return clone;
        }
    }
}

/*
 * Holds an item's sale settings and derives prices and XP rewards from them. When
 * ItemEntity.UseRuntimeFormulae is on, and the item is produced by a job and is not research, the
 * getters compute values from production time, level, tier and ingredients. Otherwise they return
 * the stored fields. Callers pick a point within each range with a 0..1 time value.
 */
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.Game.Jobs;
using BRARIMEX.Extensions;
using Brineria.Game.Entity;
using Brineria.Game.UI.uGUI.Windows.Bazaar;
using Brineria.MVCS;
using Brineria.Game.UI;

namespace Brineria.Game
{
    public class SaleEntity
    {
        public ItemEntity Item;
        public RangeInt32 saleCount;

        private int minPrice;
        public int maxPrice;
        private int minXP;
        public int maxXP;

        /// <summary>
        /// Built through the property setters, since minPrice and minXP are private.
        /// </summary>
        public static readonly SaleEntity Default = new SaleEntity
        {
            saleCount = new RangeInt32 { min = 2, max = 2 },
            MinPrice = 1,
            MaxPrice = 2,
            MinXP = 0,
            MaxXP = 1,
        };

        public int MaxPrice
        {
            get
            {
                if (!ItemEntity.UseRuntimeFormulae)
                    return maxPrice;

                if (Item == null || Item.ResourceTypeID == ResourceType.Research)
                    return maxPrice;

                JobEntity produceJob = Item.ProduceJob;
                if (produceJob == null)
                    return maxPrice;

                // Production duration is divided by 60 before the square roots are summed. For a
                // tier 0 item, duration 240 and MinLevel 9 give 2 + 3 = 5.
                float value = Mathf.Sqrt(Item.ProduceDuration / 60f) + Mathf.Sqrt(Item.MinLevel);

                if (Item.Tier > 0)
                {
                    // Each ingredient adds its own MaxPrice times its count. The price therefore
                    // recurses through the ingredient chain until it reaches items that return the
                    // stored field.
                    for (int n = 0; n < produceJob.price.Count; n++)
                    {
                        GameEntityCount priceItem = produceJob.price[n];
                        ItemEntity priceItemEntity;
                        if (priceItem.entity.AsItem(out priceItemEntity))
                            value += priceItemEntity.SaleConfig.MaxPrice * priceItem.count;
                    }
                }

                // The 1.6 night-only multiplier wins over the 1.3 bazaar multiplier: a value of 5
                // rounds to 8 or 6 respectively.
                if (Item.IsOnlyNightProduct)
                    value *= 1.6f;
                else if (Item.IsBazaarItem())
                    value *= 1.3f;

                return Mathf.RoundToInt(value);
            }

            set
            {
                maxPrice = value;
            }
        }

        public int MinPrice
        {
            get
            {
                if (!ItemEntity.UseRuntimeFormulae)
                    return minPrice;

                if (Item == null || Item.ResourceTypeID == ResourceType.Research)
                    return minPrice;

                if (Item.ProduceJob == null)
                    return minPrice;

                // Half of MaxPrice, rounded with Mathf.RoundToInt, which rounds halves to even: 5
                // gives 2, and 7 gives 4.
                return Mathf.RoundToInt(0.5f * MaxPrice);
            }

            set
            {
                minPrice = value;
            }
        }

        public int MaxXP
        {
            get
            {
                if (!ItemEntity.UseRuntimeFormulae)
                    return maxXP;

                if (Item == null || Item.ResourceTypeID == ResourceType.Research)
                    return maxXP;

                JobEntity produceJob = Item.ProduceJob;
                if (produceJob == null)
                    return maxXP;

                // The exponent is 1/ln(MinLevel), or 0.5 when MinLevel is 1. For a tier 0 item
                // with duration 960 (16 after dividing by 60) at MinLevel 1, this gives 4 / 4^0.5
                // = 2.
                float rootLevel = Mathf.Log(Item.MinLevel);
                float root = (rootLevel == 0) ? 0.5f : 1 / rootLevel;
                float defaultTimeInMinutes = Item.ProduceDuration / 60f;
                if (Item.Tier <= 0)
                {
                    int value = Mathf.RoundToInt(Mathf.Sqrt(defaultTimeInMinutes) / Mathf.Pow(Mathf.Sqrt(defaultTimeInMinutes), root));
                    return (value < 1) ? 1 : value;
                }

                float usedTimeInMinutes = 0;
                // Each ingredient counts whole production runs: 3 needed at 2 per run, with 120
                // per run, is 2 runs and adds 240 before the division by 60.
                for (int n = 0; n < produceJob.price.Count; n++)
                {
                    GameEntityCount priceItem = produceJob.price[n];
                    ItemEntity priceItemEntity;
                    if (priceItem.entity.AsItem(out priceItemEntity))
                        usedTimeInMinutes += priceItemEntity.ProduceDuration * Mathf.CeilToInt((float)priceItem.count / (float)priceItemEntity.ProduceCount);
                }

                usedTimeInMinutes /= 60;

                float used = Mathf.Sqrt(usedTimeInMinutes) / Mathf.Pow(Mathf.Sqrt(usedTimeInMinutes), root);
                float del = Mathf.Sqrt(defaultTimeInMinutes) / Mathf.Pow(Mathf.Sqrt(defaultTimeInMinutes), root);
                float xp = Mathf.Round(used + del);
                // Terms are rounded, scaled by 20% per tier, then rounded up: 2 + 2 at tier 1
                // gives 4 × 1.2 = 4.8, so 5.
                xp *= 1 + Item.Tier * 0.2f;
                return (xp < 1) ? 1 : Mathf.CeilToInt(xp);
            }

            set
            {
                maxXP = value;
            }
        }

        public int MinXP
        {
            get
            {
                if (!ItemEntity.UseRuntimeFormulae)
                    return minXP;

                if (Item == null || Item.ResourceTypeID == ResourceType.Research)
                    return minXP;

                if (Item.ProduceJob == null)
                    return minXP;

                // Under the formulas MinXP equals MaxXP, so GetXPReward returns the same value for
                // any time.
                return MaxXP;
            }

            set
            {
                minXP = value;
            }
        }

        public int AvgPrice()
        {
            return GetMoneyPrice(0.5f);
        }

        public int AvgCount()
        {
            return GetSaleCount(0.5f);
        }

        public int GetMoneyPrice(float time)
        {
            return BRARIMEXMath.Lerp(MinPrice, MaxPrice, time);
        }

        public int GetXPReward(float time)
        {
            return BRARIMEXMath.Lerp(MinXP, MaxXP, time);
        }

        public int GetSaleCount(float time)
        {
            return saleCount.Lerp(time);
        }
    }
}

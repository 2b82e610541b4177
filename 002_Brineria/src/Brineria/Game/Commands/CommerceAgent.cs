/*
 * Deal wraps a GameStockTransfer as an ICommerceAgent, so a price, a reward or both can be passed
 * to the exchange flow, and its static helpers build one-sided deals. ArrayExt turns a list of
 * entity counts into transfers made with GameEntityTransfer.Player.
 */
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.Game.Commands
{
    /// <summary>
    /// Main idea that TSGame able to understand it's about price or reward, or both
    /// </summary>
    public class Deal : GameStockTransfer, ICommerceAgent
    {
        public Deal()
        { }

        /// <summary>
        /// Null lists are skipped, so either side can stay empty.
        /// </summary>
        public Deal(IList<GameEntityCount> price, IList<GameEntityTransfer> reward)
        {
            if (price != null) Price(price);
            if (reward != null) Reward(reward);
        }

        public static Deal RewardOnly(IList<GameEntityTransfer> reward)
        {
            var deal = new Deal(null, reward);
            return deal;
        }

        /// <summary>
        /// The single-item helpers build an empty deal first and then add their one entry.
        /// </summary>
        public static Deal RewardOnly(GameEntityTransfer reward)
        {
            var deal = new Deal(null, null);
            deal.Reward(reward);
            return deal;
        }

        public static Deal PriceOnly(GameEntityCount price)
        {
            var deal = new Deal(null, null);
            deal.Price(price);
            return deal;
        }

        public static Deal PriceOnly(IList<GameEntityCount> price)
        {
            var deal = new Deal(price, null);
            return deal;
        }

        /// <summary>
        /// Explicit interface members forward to the base transfer, so these are reached only
        /// through an ICommerceAgent reference.
        /// </summary>
        void ICommerceAgent.GetPrice(DynamicArray<GameEntityCount> buffer)
        {
            base.GetPrice(buffer);
        }

        void ICommerceAgent.GetReward(DynamicArray<GameEntityTransfer> buffer)
        {
            base.GetReward(buffer);
        }
    }

    public static class ArrayExt
    {
        /// <summary>
        /// Builds a new DynamicArray with one transfer per count, in the same order; a null list
        /// throws NullReferenceException in the foreach.
        /// </summary>
        public static IList<GameEntityTransfer> ToTransfer(this IList<GameEntityCount> counts)
        {
            var array = new DynamicArray<GameEntityTransfer>();
            foreach (var item in counts)
            {
                array.Add(GameEntityTransfer.Player(item));
            }
            return array;
        }
    }
}

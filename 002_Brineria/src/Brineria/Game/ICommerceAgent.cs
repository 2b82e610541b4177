/*
 * Describes a trade as two lists filled on request, a price the player pays and rewards
 * transferred to actors, plus extension methods that check whether a Player can pay and receive
 * them. The checks copy the lists into pooled DynamicArray buffers, ask the Player item by item,
 * and report failure as a negative index built with the bitwise complement. CanExchange runs the
 * withdrawal check first and runs the deposit check, netted against the price, only if withdrawal
 * passes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JetBrains.Annotations;
using BRARIMEX.Collections;

namespace Brineria.Game
{
    public interface ICommerceAgent
    {
        void GetPrice(DynamicArray<GameEntityCount> buffer);
        void GetReward(DynamicArray<GameEntityTransfer> buffer);
    }
    public interface IAvailableCommerceAgent : ICommerceAgent
    {
        bool Available { get; }
    }
    /// <summary>
    /// Agent with a settable price list and availability flag; its GetReward adds nothing.
    /// </summary>
    public class DefaultAvailableCommerceAgent : ICommerceAgent, IAvailableCommerceAgent
    {
        public object context;

        public DynamicArray<GameEntityCount> price;
        public DefaultAvailableCommerceAgent()
        {
            price = new DynamicArray<GameEntityCount>();
        }
        public void GetPrice(DynamicArray<GameEntityCount> buffer)
        {
            // Appends the stored price, so entries already in buffer stay in place.
            buffer.AddRange(price);
        }
        public void GetReward(DynamicArray<GameEntityTransfer> buffer)
        {
        }
        public bool Available { get; set; }
    }
    public static class CommerceAgentExtensions
    {
        /// <summary>
        /// Returns 0 when every price item can be withdrawn; otherwise it returns ~i for the last
        /// failing index, and doesNotHave receives every failing item in order. Example: items 1
        /// and 3 fail, so the result is ~3 = -4.
        /// </summary>
        public static int CanWithdraw(this ICommerceAgent agent, Player player, DynamicArray<GameEntityCount> doesNotHave)
        {
            var price = DynamicArray<GameEntityCount>.Lazy.Get();
            agent.GetPrice(price);

            int result = 0;
            for (int i = 0; i < price.size; i++)
            {
                var item = price.array[i];
                if (player.CanWithdraw(item))
                {
                    continue;
                }

                // ~i equals -(i+1), so a failure even at index 0 gives -1 and never collides with
                // the success value 0.
                result = ~i;
                doesNotHave.Add(item);
            }

            DynamicArray<GameEntityCount>.Lazy.Return(ref price);
            return result;
        }

        public static int CanWithdraw(this ICommerceAgent agent, Player player, out GameEntityCount doesNotHave)
        {
            var tmp = DynamicArray<GameEntityCount>.Lazy.Get();
            var result = CanWithdraw(agent, player, tmp);

            doesNotHave = default(GameEntityCount);
            if (tmp.Count > 0)
            {
                // Only the last unaffordable item is reported, matching the index encoded in the
                // result.
                doesNotHave = tmp[tmp.Count - 1];
            }

            return result;
        }

        public static int CanWithdraw(this ICommerceAgent agent, Player player)
        {
            GameEntityCount discard;
            return CanWithdraw(agent, player, out discard); // discard
        }

        /// <summary>
        /// Same result convention as CanWithdraw, applied to rewards. With syncExchange the price
        /// is fetched so that rewards going to the player are checked net of what is paid in the
        /// same entity.
        /// </summary>
        public static int CanDeposit(this ICommerceAgent agent, Player player, DynamicArray<GameEntityTransfer> doesNotFillBuffer, bool syncExchange)
        {
            // check withdraw ignore
            DynamicArray<GameEntityCount> ignore = null; // syncExchange 需要
            if (syncExchange)
            {
                ignore = DynamicArray<GameEntityCount>.Lazy.Get();
                agent.GetPrice(ignore);
            }

            // check deposit actors
            int result = 0;

            var reward = DynamicArray<GameEntityTransfer>.Lazy.Get();
            agent.GetReward(reward);
            for (int i = 0; i < reward.size; i++)
            {
                var item = reward.array[i];

                // exchange
                if (syncExchange && item.IsPlayerActor)
                {
                    for (int j = 0; j < ignore.size; j++)
                    {
                        var count = ignore.array[j];
                        if (count.entity == item.item.entity)
                        {
                            // Example: the price includes 5 of an entity and the player's reward
                            // is 8 of it, so the deposit check sees 3.
                            item.item.count -= count.count;
                        }
                    }
                }

                // deposit
                if (player.CanDeposit(item))
                {
                    continue;
                }

                // does not fill
                doesNotFillBuffer.Add(item);
                result = ~i;
            }

            DynamicArray<GameEntityTransfer>.Lazy.Return(ref reward);
            DynamicArray<GameEntityCount>.Lazy.Return(ref ignore);
            return result;
        }

        public static int CanDeposit(this ICommerceAgent agent, Player player, out GameEntityTransfer doesNotFill, bool syncExchange = false)
        {
            var tmp = DynamicArray<GameEntityTransfer>.Lazy.Get();
            var result = CanDeposit(agent, player, tmp, syncExchange);

            doesNotFill = default(GameEntityTransfer);
            if (tmp.Count > 0)
            {
                doesNotFill = tmp[tmp.Count - 1];
            }

            return result;
        }

        public static int CanDeposit(this ICommerceAgent agent, Player player, bool syncExchange = false)
        {
            GameEntityTransfer discard;
            return CanDeposit(agent, player, out discard, syncExchange);
        }

        public static int CanExchange(this ICommerceAgent agent, Player player)
        {
            // withdraw
            int wdResult = CanWithdraw(agent, player);
            if (wdResult < 0)
            {
                // Withdrawal failures are shifted down by 100: a failure at price index 2 gives ~2
                // - 100 = -103, while a deposit failure at reward index 2 gives -3; with lists
                // shorter than 100 entries the two ranges do not overlap.
                return wdResult - 100;
            }

            // deposit
            return CanDeposit(agent, player, syncExchange: true);
        }

        /// <summary>
        /// Collects the items of rewards whose actor equals receiver; a null agent adds nothing,
        /// and buffer is appended to, not cleared.
        /// </summary>
        public static void GetProductsByReceiver(this ICommerceAgent deal, GameEntity receiver, IList<GameEntityCount> buffer)
        {
            if (deal == null) return;

            var reward = DynamicArray<GameEntityTransfer>.Lazy.Get();
            deal.GetReward(reward);
            for (int i = 0; i < reward.size; i++)
            {
                var transfer = reward.array[i];
                if (!transfer.actor.Equals(receiver)) continue;
                buffer.Add(transfer.item);
            }
            DynamicArray<GameEntityTransfer>.Lazy.Return(ref reward);
        }
    }
}

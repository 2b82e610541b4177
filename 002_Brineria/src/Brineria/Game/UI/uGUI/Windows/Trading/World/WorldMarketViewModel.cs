/*
 * Builds SaleItemVO snapshots of the active player's world trades. Initialize must be called
 * before Sales is read; it refills Sales with one entry per world trade, using the trade chosen by
 * Main. GetSaleDetailsFor returns a new list with one entry per player trade of a single world
 * trade. The VO copies flags and counts when it is built, so it has to be rebuilt to show later
 * changes.
 */
namespace Brineria.Game.UI.uGUI.Windows.Trading.World
{
    using BRARIMEX.Collections;
    using System.Collections.Generic;
    using System;
    using UnityEngine;
    using Brineria.Game.Trades;

    public class WorldMarketViewModel
    {
        /// <summary>
        /// Cleared and rebuilt by Initialize, never appended to incrementally.
        /// </summary>
        public DynamicArray<SaleItemVO> Sales = new DynamicArray <SaleItemVO>();
        public PlayerGameContract NextUpdateTime { get; private set; }

        public IList<SaleItemVO> GetSaleDetailsFor(WorldTrade worldTrade)
        {
            // A fresh list on each call; repeated calls do not share state.
            var detilsArray = new DynamicArray<SaleItemVO>();
            for (int i = 0; i < worldTrade.Trades.Count; i++)
            {
                var playerTrade = worldTrade.Trades[i];
                detilsArray.Add(new SaleItemVO(worldTrade, playerTrade));
            }
            return detilsArray;
        }

        public void Initialize()
        {
            Sales.Clear();
            var worldTrades = GameService.ActivePlayer.Trades.ActiveWorldTrades;
            NextUpdateTime = GameService.ActivePlayer.Trades.WorldTradesRefreshTimer;
            for (int i = 0; i < worldTrades.Count; i++)
            {
                var worldTrade = worldTrades[i];
                Sales.Add(new SaleItemVO(worldTrade, worldTrade.Main()));
            }
        }
    }

    public static class TradeExtensions
    {
        /// <summary>
        /// Returns the first trade that is incomplete and available. If there is none, it returns
        /// the last trade, and null for an empty list. For example, [complete A, available B, C]
        /// gives B, while [complete A, unavailable B] gives B.
        /// </summary>
        public static PlayerTrade Main(this WorldTrade trade)
        {
            PlayerTrade playerTrade = null;
            for (int j = 0; j < trade.Trades.Count; j++)
            {
                playerTrade = trade.Trades[j];
                var condition = playerTrade.IsAvailable();
                if (playerTrade.IsComplete == false && condition)
                {
                    break;
                }
            }
            return playerTrade;
        }
    }

    public struct SaleItemVO
    {
        /// <summary>
        /// A placeholder entry with every other field at its default; WorldMarketItemView renders
        /// it as an empty cell.
        /// </summary>
        public static SaleItemVO Void => new SaleItemVO {isVoid = true};
        public bool isVoid;
        public GameEntityCount item;
        public bool isSoldOut;
        public bool isAvailable;
        public string playerName;
        public GameEntityCount price;

        public WorldTrade worldTrade;
        public PlayerTrade playerTrade;

        public SaleItemVO(WorldTrade worldTrade, PlayerTrade playerTrade)
        {
            this.worldTrade = worldTrade;        
            this.playerTrade = playerTrade;              
            // Only the first reward and the first price are shown, so a trade needs at least one
            // of each.
            item = playerTrade.Reward[0].item;       
            isSoldOut = playerTrade.IsComplete;            
            isAvailable = playerTrade.IsAvailable();       
            price = playerTrade.Price[0];            
            playerName = worldTrade.playerInfo.name; 
            isVoid = false;
        }
    }    
}

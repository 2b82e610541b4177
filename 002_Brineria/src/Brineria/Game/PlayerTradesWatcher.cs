/*
 * Shows the player's active village trades as extra decor states on the trading hall building.
 * Trade updates, skips of village trades and storage changes reported through InvalidateStorage
 * all set the one dirty bit. The rebuild then runs on the next late update, or at once through
 * ForceValidate.
 */
using System;
using Brineria;
using Brineria.Game.Trades;
using Brineria.Game.UI.Data;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game
{
	public class PlayerTradesWatcher : PlayerDisplayData
	{
		public const int VILLAGE_TRADES_DIRTY = 0;
		
		protected static PlayerTradesWatcher mono = null;
        protected Bit8 flags;
		
		public static PlayerTradesWatcher Mono
		{
			get { return mono ?? (mono = new PlayerTradesWatcher()); }
		}
		
		public void Initialize()
		{
            EventDispatcherExtensions.Subscribe(Brineria.MVCS.Context.Game, GameEvents.PlayerActiveTradesUpdated)
				.To(OnVillageTradesUpdated);

            EventTemplateExtensions.Tie(Brineria.MVCS.Context.Game, PlayerTrade.SKIP, OnVillageTradeSkipper);
        }

        private void OnVillageTradeSkipper(PlayerTrade trade)
        {
            // Skips of trades that are not village trades are ignored.
            if (trade.IsVillageTrade) OnVillageTradesUpdated();
        }
		
		private void OnVillageTradesUpdated()
		{
			flags[VILLAGE_TRADES_DIRTY] = true;
			Invalidate();
		}
		
		public void ForceValidate()
		{
			UpdateVillageTrades();
		}

		private void Invalidate()
		{
			if(flags.value == 0) return;

			Runtime.Main.OnLateUpdate += OnLateUpdate;
		}

        protected void OnLateUpdate()
        {
            Validate();
            Runtime.Main.OnLateUpdate -= OnLateUpdate;
        }

        private void Validate()
		{
			if(flags[VILLAGE_TRADES_DIRTY])
				UpdateVillageTrades();
		}
		
		private void UpdateVillageTrades()
		{
			// The bit is cleared first, so a missing building or player does not leave it set.
			flags[VILLAGE_TRADES_DIRTY] = false;

            var tradingHallBuilding = BuildingManager.GetVillageTrade();
			if(tradingHallBuilding == null) 
				return;

            if (Player == null)
                return;

            var trades = Player.Trades;
			if(trades == null) return;

            var activeTrades = trades.ActiveVillageTrades;
			var data = DynamicArray<ExtraDecorData>.Lazy.Get();

            for (int i = 0; i < activeTrades.size; i++)
			{
				PlayerTrade trade = activeTrades.array[i];
				if(trade == null) continue;

                // Trades on a quest that cannot be skipped blink.
                var showBlinking = trade.OnQuest && !trade.IsSkippable;
                var canComplete = trade.CanWithdraw(Player);

                int state;
                // Skipped wins and maps to 2. Blinking trades map to 4 when CanWithdraw returns 0
                // or more and to 3 otherwise. Other trades map to 1 or 0. Example: on quest, not
                // skippable, CanWithdraw 0 gives 4.
                if (trade.IsSkipped)
                {
                    state = 2;
                    showBlinking = false;
                }
                else
                {
                    if (showBlinking) state = canComplete >= 0 ? 4 : 3;
                    else state = canComplete >= 0 ? 1 : 0;
                }
                
                if (showBlinking)
                {
                    // Placeholders with decorId -1 pad the list to five entries, so a blinking
                    // trade's state lands at index 5 or later. When data already holds five or
                    // more entries, nothing is padded.
                    while (data.size < 5)
                        data.Add(new ExtraDecorData() { decorId = -1});
                }
				// decorId is left at its default, so entries are placed by their position in data.
				data.Add(new ExtraDecorData() { state = state });
            }

            var activeTradePlacing = tradingHallBuilding.PlacingWrapper;
			if(activeTradePlacing != null && activeTradePlacing.complexBuilding != null)
				activeTradePlacing.complexBuilding.FillExtraDecors(data);

			DynamicArray<ExtraDecorData>.Lazy.Return(ref data);
			return;
		}

        public void InvalidateStorage()
        {
            flags[VILLAGE_TRADES_DIRTY] = true;
            Invalidate();
        }
	}
}

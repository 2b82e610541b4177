/*
 * Keeps the chest altar's decor states and quest progress in step with the player's chests.
 * Initialize ties handlers for launched, opened and deposited chest events. Each of these handlers
 * sets the CHESTS_DIRTY bit, and Invalidate hooks OnLateUpdate so that ValidateChests rebuilds the
 * altar decors on the next late update rather than at once. When a chest's open timer reports
 * ready, the timer-sender overload of OnChestReady finds that chest. It then hands it to the
 * static overload, which marks the chest opened, advances quests and emits the ready or speed-up
 * events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Brineria;
using Brineria.Game.Trades;
using Brineria.Game.UI.Data;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game
{
	public class PlayerChestsWatcher : PlayerDisplayData
	{
		/// <summary>
		/// Bit index in flags; it is the only bit that Validate reads.
		/// </summary>
		public const int CHESTS_DIRTY = 0;
		
		protected static PlayerChestsWatcher mono = null;
        protected Bit8 flags;


        public static PlayerChestsWatcher Mono
		{
			// Created on first access, and every caller then shares this one instance.
			get { return mono ?? (mono = new PlayerChestsWatcher()); }
		}
		
		public PlayerChests PlayerChests
		{
			get { return Player.Chests; }
		}
		
		
		public void Initialize()
		{
            EventDispatcherExtensions.Tie<PlayerChestEvent>(Context.Game, PlayerChestEvent.LAUNCHED, ChestLaunched);
            EventTemplateExtensions.Tie(Context.Game, PlayerChest.OPEN, OnChestOpen);
            EventDispatcherExtensions.Tie<PlayerChestEvent>(Context.Game, PlayerChestEvent.DEPOSITED, ChestDeposited);
        }

        public void InitializeChests()
        {
            for (int i = 0; i < PlayerChests.chests.size; i++)
            {
                var playerChest = PlayerChests.chests.array[i];

                // Chests that are already ready are handled now. Chests that are still opening
                // hand OnChestReady to their timer's IsReady, which calls it back with the timer
                // as sender.
                if (playerChest.IsReadyToOpen)
                    OnChestReady(playerChest, false);
                else if (playerChest.IsOpening)
                    playerChest.OpenTimer.IsReady(OnChestReady, false);
            }

            InvalidateChestsInventory();

            // Setting all eight bits makes Invalidate pass its zero check. ValidateChests clears
            // only CHESTS_DIRTY, so the other bits stay set after this call.
            flags.value = 0xff;
            Invalidate();
        }

		private void InvalidateChestsInventory()
		{
			// Counts chests per item entity, skipping null slots. Example: two chests of item A
			// with one A already in the inventory gives 2 - 1 = 1, so one A is deposited with
			// OVERFLOW.
			var chests = new Dictionary<GameEntity, int>();
			var playerChests = PlayerChests.chests;

			for(int i = 0; i < playerChests.size; i++)
			{
				var chest = playerChests.array[i];
				if(chest == null) continue;

				var item = chest.itemEntity;

				int count;
				if(chests.TryGetValue(item, out count)) chests[item] = count + 1;
				else chests.Add(item, 1);
			}

			foreach(var entry in chests)
			{
				var invenCount = entry.Value - Player.Inventory.Count(entry.Key);
				if(invenCount > 0) Player.Inventory.Deposit(entry.Key, invenCount, TransferOptions.OVERFLOW);
			}
		}

        private void ChestDeposited(PlayerChestEvent obj)
        {
            InvalidateChests();
        }

        private void ChestLaunched(PlayerChestEvent data)
		{
			// A launched chest may have no open timer, and only a chest with a timer gets a ready
			// callback.
			if(data.chest.OpenTimer != null) 
			{
				data.chest.OpenTimer.IsReady(OnChestReady, false);
			}

            InvalidateChests();
        }


		private void OnChestReady(object sender, PropertyChangedEventArgs e)
		{

			// The sender is the open timer that became ready. The linear search matches it to its
			// chest by reference, and senders that are not a PlayerGameContract are ignored.
			var playerGameContract = sender as PlayerGameContract;
            if (playerGameContract == null) return;

			for (int i = 0; i < PlayerChests.chests.size; i++)
			{
				PlayerChest playerChest = PlayerChests.chests.array[i];

				if(playerChest.OpenTimer != sender) continue;

				OnChestReady(playerChest, playerGameContract.Data.HasForceExpiration);
				break;
			}

            InvalidateChests();
        }
		
		private static void OnChestReady(PlayerChest chest, bool hasForceExpiration)
        {
            // The IsOpened guard stops repeated calls from advancing quests twice, for example
            // from InitializeChests and then from a timer callback.
            if (chest.IsOpened) return;
            chest.IsOpened = true;

            var itemEntity = chest.itemEntity;
            var itemEntityCount = new GameEntityCount(itemEntity, 1);

            QuestService.Advance(InventoryAdvanceData.OpenChest(itemEntityCount));

            // Chests that are Maui challenge rewards advance a second, Maui-specific quest step.
            var mauiChallenge = ChallengeTools.Mono.IsChallengeReward(itemEntity, ChallengeType.Maui);
            if (mauiChallenge) QuestService.Advance(InventoryAdvanceData.OpenMauiChest(itemEntityCount));
            

			// The coin price to force the timer is only sent out on the speed-up path, through
			// SPEEDUP_PRICE_ITEM.
			var priceToForce = chest.OpenTimer.GetCoinsPriceToForce();
			var priceCount = new GameEntityCount(GameEntity.Coins, priceToForce);

			if (hasForceExpiration) // if get force - we show vFX that chest OPENED
			{
                PlayerChest.SPEEDUP.Emit(chest);
                PlayerChest.SPEEDUP_PRICE_ITEM.Emit(chest, priceCount);

			} else // if not - we still show vFX but that just chest READY_TO_OPEN
			{
				PlayerChest.READY.Emit(chest);
			}

            // READY_TO_OPEN goes through Context.app on both paths.
            Context.app.Emit(new PlayerChestEvent(){chest = chest}, PlayerChestEvent.READY_TO_OPEN);
		}
		
		protected void InvalidateChests()
		{
			flags[CHESTS_DIRTY] = true;
			Invalidate();
		}

		private void OnChestOpen(PlayerChest chest)
		{
			InvalidateChests();
		}

        protected void Invalidate()
        {
			if(flags.value == 0) return;

            // Each call adds one subscription, and each OnLateUpdate run removes one subscription.
            Runtime.Main.OnLateUpdate += OnLateUpdate;
        }

        protected void OnLateUpdate()
        {
            Validate();
            Runtime.Main.OnLateUpdate -= OnLateUpdate;
        }
		
		/// <summary>
		/// Rebuilds at once, whatever the dirty bit holds.
		/// </summary>
		public void ForceValidate()
		{
			ValidateChests();
		}

		private void Validate()
		{
			if(flags[CHESTS_DIRTY]) ValidateChests();
		}
		
		private void ValidateChests()
		{
			// The bit is cleared before the altar lookup, so a missing altar does not leave the
			// chests dirty.
			flags[CHESTS_DIRTY] = false;

            var altarBuilding = BuildingManager.GetChestAltar();
			if(altarBuilding == null)
				return;

			// The array is pooled and is returned after FillExtraDecors.
			var data = DynamicArray<ExtraDecorData>.Lazy.Get();

			for (int i = 0; i < PlayerChests.chests.size; i++)
			{
                var chest = PlayerChests.chests.array[i];

                // When the shortcut flag is on, chests that are opening get no decor entry at all.
                if(NpcCityManager.NpcShortcuts.AnimateMauiChest && chest.IsOpening)
                    continue;

				// The ready state wins over opening: ready maps to 2, opening to 1 and anything
				// else to 0.
				var state = chest.IsReadyToOpen ? 2 : chest.IsOpening ? 1 : 0;
				data.Add(new ExtraDecorData() { decorId = chest.ChestEntity.altarDecorId, state = state });
			}
			altarBuilding.PlacingWrapper.complexBuilding.FillExtraDecors(data);

			DynamicArray<ExtraDecorData>.Lazy.Return(ref data);
        }
        
	}
}

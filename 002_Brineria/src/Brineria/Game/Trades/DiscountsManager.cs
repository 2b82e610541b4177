/*
 * Unity component that keeps the active player's discounts in line with the game data definitions.
 * For each definition it installs a trigger watcher on the definition's conditions plus its
 * nearest start time. Triggers, cooldown completion and discount use only set a dirty flag;
 * LateUpdate then revalidates at most once per frame, deactivating discounts that expired or can
 * apply no more and activating those that can start. Start, done and expire handlers apply
 * per-type effects: IAP catalogue tag filters for coin discounts and a lucky amulet buff. Awake
 * binds the instance to the service locator, Initialize must run before LateUpdate does anything,
 * and InitializeDiscounts restores saved active discounts.
 */
using Brineria.Game.Controllers;
using Brineria.Game.Jobs;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game.Trades
{
	using System;
	using System.ComponentModel;
	using System.Collections.Generic;
	using UnityEngine;
	using System.Linq;

	public class DiscountsManager : MonoBehaviour
	{
		/// <summary>
		/// Bit index in flags meaning active discounts need revalidation. Watchers, cooldown timers
		/// and applied discounts set it; ValidateDiscounts clears it.
		/// </summary>
		protected const int ACTIVE_DISCOUNTS_CHANGED = 1;

		protected static DiscountsManager mono;

		private Bit8 flags;

		/// <summary>
		/// Static, so the event ties and the random info pick in Initialize run only when
		/// Property.Set reports a change from false. Until then LateUpdate does nothing.
		/// </summary>
		protected static bool initialized;

		/// <summary>
		/// Resolved from the service locator on first access, which finds the instance only after
		/// Awake has bound it.
		/// </summary>
		public static DiscountsManager Mono
		{
			get
			{
				if (mono == null) { mono = Services.Get<DiscountsManager>(); } return mono;
			}
		}

		private Player Player
		{
			get
			{
				return GameService.ActivePlayer;
			}
		}

		private PlayerDiscounts Discounts
		{
			get
			{
				return Player.Discounts;
			}
		}

		/// <summary>
		/// One disposable activity listener per discount type, so each type has at most one
		/// listened-to active discount.
		/// </summary>
		protected Dictionary<DiscountType, IDisposable> listeners;

		/// <summary>
		/// Trigger watchers for discount definitions. Each holds its DiscountEntity as context and
		/// is found by a linear scan.
		/// </summary>
		protected DynamicArray<RuntimeTriggersWatcher> watchers = new DynamicArray<RuntimeTriggersWatcher>();
		/// <summary>
		/// An active discount picked on the first initialization. InitializeDiscounts emits
		/// SESSTION_START for it once, if it is still active, and then clears it.
		/// </summary>
		private PlayerDiscount randomInfoDiscount;

		protected void Awake()
		{
			Services.Bind<DiscountsManager>().ToConstant(this);
		}

		void LateUpdate()
		{
			if (!initialized) return;
			if (flags.value != 0)
				Validate();
		}

		/// <summary>
		/// Later calls dispose every listener and watcher and subscribe each non-null definition
		/// again; the event ties happen only the first time.
		/// </summary>
		public void Initialize()
		{
			if (Property.Set(ref DiscountsManager.initialized, true))
			{
				Context.Game.Tie(PlayerDiscount.START, OnDiscountStart);
				Context.Game.Tie(PlayerDiscount.DONE, OnDiscountDone);
				Context.Game.Tie(PlayerDiscount.EXPIRE, OnDiscountExpire);
				randomInfoDiscount = Discounts.ActiveDiscounts.Random();
			}

			if (listeners != null)
			{
				foreach (var listener in listeners)
				{
					listener.Value.TryDispose();
				}
				listeners.Clear();
			}
			else
			{
				listeners = new Dictionary<DiscountType, IDisposable>();
			}

			if (watchers != null)
			{
				for (int i = 0; i < watchers.size; i++)
				{
					watchers.array[i].TryDispose();
				}
				watchers.Clear();
			}
			else
			{
				watchers = new DynamicArray<RuntimeTriggersWatcher>();
			}
			foreach(var discount in GameData.Discounts)
			{
				if (discount != null)
				{
					SubscribeDiscount(discount);
				}
			}
		}

		/// <summary>
		/// Finds a bank IAP with the same real and coin cost that carries the default-available
		/// tag, falling back to the given product when none matches.
		/// </summary>
		public PaymentBountyEntity GetDefaultPayment(PaymentBountyEntity product)
		{
			foreach (var bounty in GameData.BankIAPs)
			{
				if (bounty.realCost != product.realCost || bounty.coinsCost != product.coinsCost)
					continue;

				if (!bounty.HasTag(GameTags.DEFAULT_AVAILABLE_ENTITY))
					continue;

				return bounty;
			}
			return product;
		}

		/// <summary>
		/// A completed discount is first handled as expired. Then each reward item that passes its
		/// drop roll is granted: discount-type rewards force-activate that discount, and other
		/// items are deposited to the player.
		/// </summary>
		private void OnDiscountDone(PlayerDiscount discount)
		{
			if (discount != null)
			{
				OnDiscountExpire(discount);
				var reward = discount.Entity != null ? discount.Entity.reward : null;
				if (!reward.IsNullOrEmpty())
				{
					foreach (var item in reward)
					{
						if (!ProbableRewardItem.DropSuccessful(item)) continue;
						var entity = item.delivery.item.entity;
						if (entity.type == GameEntityType.DISCOUNT)
						{
							int id = entity.ID;
							var targetDiscount = GameData.Discounts.GetByID(id);
							if (targetDiscount != null)
							{
								ForceActivateDiscount(targetDiscount);
							}
							else
							{
								Debug.LogError("Can't reward discount " + id);
							}
						}
						else
						{
							GameService.ActivePlayerService.Deposit(item.delivery,  GameTransferGenesis.JobConclusion, true);    
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops the type's listener and re-subscribes the definition's watcher so it can trigger
		/// again, then undoes type effects. For coins, IAP visibility is reduced to
		/// default-available entries. For lucky amulets, every amulet is removed from inventory and
		/// the buff is unregistered.
		/// </summary>
		private void OnDiscountExpire(PlayerDiscount discount)
		{
			if (discount != null)
			{
				if (listeners.TryGetValue(discount.Type, out var destructible) && destructible != null)
				{
					destructible.Dispose();
				}

				listeners.Remove(discount.Type);
				SubscribeDiscount(discount.Entity);

				switch (discount.Type)
				{
					case DiscountType.Coins:
						ProcessIapTags(new Tag[] {GameTags.DEFAULT_AVAILABLE_ENTITY}, CollectionActionType.IncludeOnlyByTag);
						break;
					
					case DiscountType.LuckyAmulet:
						int amount = Player.Inventory.Count(GameConstants.LUCKY_AMULET);
						Player.Inventory.Withdraw(GameConstants.LUCKY_AMULET, amount);
						RuntimeBuff buff = BuffsService.Mono.GetBuffByType(BuffType.DropLuckyAmulet);
						if(buff != null)
						{
							BuffsService.Mono.UnregisterBuff(buff);
						}
						else
						{
							Debug.LogError("Can't find lucky amulet buff");
						}
						break;
				}
			}
		}

		/// <summary>
		/// Walks backwards so RemoveAt skips no entry. Invalid saved entries are removed, those
		/// whose cooldown has finished are deactivated, and the rest go through OnDiscountStart to
		/// restore listeners and effects. A full validation then runs at once instead of waiting
		/// for the flag.
		/// </summary>
		public void InitializeDiscounts()
		{
			var activeDiscounts = Discounts.ActiveDiscounts;
			for (int i = activeDiscounts.size - 1; i >= 0; i--)
			{
				var activeDiscount = activeDiscounts[i];
				if (activeDiscount == null || activeDiscount.Entity == null || activeDiscount.Date == null)
				{
					activeDiscounts.RemoveAt(i);
					continue;
				}

				if (activeDiscount.CooldownTimer != null && activeDiscount.CooldownTimer.IsReadyView)
				{
					Discounts.DeactivateDiscount(activeDiscount, true);
				}
				else
				{
					OnDiscountStart(activeDiscount);
				}
			}

			ValidateDiscounts();

			if (randomInfoDiscount != null && Discounts.ActiveDiscounts.Contains(randomInfoDiscount))
			{
				PlayerDiscount.SESSTION_START.Emit(randomInfoDiscount);
				randomInfoDiscount = null;
			}
		}
		
		/// <summary>
		/// Hooks the cooldown timer so its completion marks revalidation and replaces any listener
		/// for the type. It removes the definition's watcher while the discount is active, then
		/// applies type effects. For lucky amulets, existing amulets are withdrawn before the buff
		/// is registered with the discount's bonus as probability.
		/// </summary>
		private void OnDiscountStart(PlayerDiscount discount)
		{
			if (discount.CooldownTimer != null)
			{
				discount.CooldownTimer.IsReady(OnDiscountExpired);
			}

			if (listeners.TryGetValue(discount.Type, out var destructible) && destructible != null)
			{
				destructible.Dispose();
			}

			listeners.Remove(discount.Type);
			listeners[discount.Type] = PlayerDiscountListener.ListenActivity(discount, OnDiscountApllied);
			
			UnsubscribeDiscount(discount.Entity);

			switch (discount.Type)
			{
				case DiscountType.Coins:
					ProcessIapTags(discount.Entity.excludeTags, CollectionActionType.ExcludeByTag);
					ProcessIapTags(discount.Entity.includeTags, CollectionActionType.IncludeByTag);
					break;
				
				case DiscountType.LuckyAmulet:
					int amount = Player.Inventory.Count(GameConstants.LUCKY_AMULET);
					Player.Inventory.Withdraw(GameConstants.LUCKY_AMULET, amount);
					
					BuffEntity luckyAmulet = null;
					foreach (var buff in GameData.Buffs)
					{
						if(buff.Type != BuffType.DropLuckyAmulet)
							continue;
						luckyAmulet = buff;
						break;
					}
					
					if(luckyAmulet != null)
					{
						BuffsService.Mono.RegisterBuff(luckyAmulet, new BuffConfig {probability = discount.Entity.bonus, value = 1}, null);
					}
					else
					{
						Debug.LogError("Can't find lucky amulet buff entity");
					}
					break;
			}
		}

		/// <summary>
		/// Does nothing for null or empty tags; otherwise runs one IAP collection action with the
		/// tag names against the active game.
		/// </summary>
		private static void ProcessIapTags(ObjectWithTags tags, CollectionActionType actionType)
		{
			if (tags == null || tags.Count <= 0)
			{
				return;
			}
			
			var action = new IapCollectionAction
			{
				actionType = actionType,
				values = new DynamicArray<string>(tags.ToArrayOfNames())
			};
			action.Execute(GameService.Active);
		}

		/// <summary>
		/// Records use only for discounts still active, then marks revalidation so a discount that
		/// can apply no more is deactivated on the next LateUpdate.
		/// </summary>
		private void OnDiscountApllied(PlayerDiscount playerDiscount, int count)
		{
			if (!Discounts.ActiveDiscounts.Contains(playerDiscount))
				return;
			Discounts.DiscountApplied(playerDiscount, count);
			flags[ACTIVE_DISCOUNTS_CHANGED] = true;
		}

		private void OnDiscountExpired(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			flags[ACTIVE_DISCOUNTS_CHANGED] = true;
		}

		private RuntimeTriggersWatcher GetSubscription(DiscountEntity discount)
		{
			if (watchers == null)
				return null;
			for (int i = 0; i < watchers.size; i++)
			{
				var watcher = watchers.array[i];
				if (watcher.context == discount)
					return watcher;
			}
			return null;
		}

		/// <summary>
		/// For a non-null definition, any old watcher is removed first so it never has two.
		/// Disabled definitions and those without an upcoming date are not watched. The watcher
		/// listens to the definition's condition triggers plus a Unix-time trigger at the nearest
		/// start date.
		/// </summary>
		private void SubscribeDiscount(DiscountEntity discount)
		{
			if (discount == null)
				return;

			UnsubscribeDiscount(discount);
			if (!discount.enabled)
				return;
			var nearestDate = discount.GetNearestDate();
			if (nearestDate == null)
				return;

			if (Discounts.CanActivateDiscount(discount) < 0 && discount.conditions.SatisfyAll(Player))
				return;

			using (var triggers = DynamicArray<GameTriggerEntity>.Get())
			{
				discount.conditions.GetGameTriggers(triggers);
				var timeTrigger = new GameTimeTriggerEntity
				{
					type = GameTimeTriggerEntity.GameTimeTriggerType.UnixTime,
					value = (int) nearestDate.startDate.TotalSeconds,
					LookIntoThePast = true
				};
				triggers.Add(timeTrigger);

				var runtimeTriggersWatcher = new RuntimeTriggersWatcher(discount);
				runtimeTriggersWatcher.trigger += OnDiscountTriggered;
				watchers.Add(runtimeTriggersWatcher);
				runtimeTriggersWatcher.Subscribe(triggers, GameService.Active);
			}
		}

		private void UnsubscribeDiscount(DiscountEntity discount)
		{
			var watcher = GetSubscription(discount);
			if (watcher == null)
				return;
			watchers.Remove(watcher);
			watcher.Dispose();
		}

		private void OnDiscountTriggered(RuntimeTriggersWatcher runtimeTriggersWatcher)
		{
			flags[ACTIVE_DISCOUNTS_CHANGED] = true;
		}

		private void Validate()
		{
			if (flags[ACTIVE_DISCOUNTS_CHANGED])
				ValidateDiscounts();
		}

		/// <summary>
		/// Clears the flag first, so changes raised while validating schedule another pass. Active
		/// discounts are checked backwards and deactivated when expired or exhausted. Then every
		/// definition is activated for its nearest date when CanActivateDiscount is not negative.
		/// </summary>
		private void ValidateDiscounts()
		{
			flags[ACTIVE_DISCOUNTS_CHANGED] = false;

			var activeDiscounts = Discounts.ActiveDiscounts;
			for (int i = activeDiscounts.size - 1; i >= 0; i--)
			{
				var discount = activeDiscounts.array[i];
				var cooldownTimer = discount.CooldownTimer;
				bool isConditionExpired = cooldownTimer != null && cooldownTimer.IsReadyView;
				if (isConditionExpired || Discounts.CanApplyMore(discount) < 0)
				{
					Discounts.DeactivateDiscount(discount, isConditionExpired);
				}
			}

			foreach (var discount in GameData.Discounts)
			{
				if (discount == null)
					continue;
				DiscountDateEntity nearestDate = discount.GetNearestDate();
				if (nearestDate == null)
					continue;
				if (Discounts.CanActivateDiscount(discount, nearestDate) >= 0)
				{
					Discounts.ActivateDiscount(discount, nearestDate);
				}
			}
		}

		/// <summary>
		/// Each ID is looked up in game data. Unknown IDs are logged and skipped, and the rest of
		/// the list still runs.
		/// </summary>
		public void ForceDiscount(DiscountAction discountAction)
		{
			switch (discountAction.actionType)
			{
				case DiscountAction.DiscountActionType.Apply:
					foreach (var discountId in discountAction.values)
					{
						var discount = GameData.Discounts.GetByID(discountId);
						if (discount != null)
						{
							ForceActivateDiscount(discount);
						}
						else
						{
							Debug.LogError("Can't get discount to apply. ID: " + discountId);
						}
					}

					break;
				case DiscountAction.DiscountActionType.Unapply:
					foreach (var discountId in discountAction.values)
					{
						var discount = GameData.Discounts.GetByID(discountId);
						if (discount != null)
						{
							ForceDeactivateDiscount(discount);
						}
						else
						{
							Debug.LogError("Can't get discount to unapply. ID: " + discountId);
						}
					}

					break;
				default:
					Debug.LogError("Unknown discount action type " + discountAction.actionType);
					break;
			}
		}

		/// <summary>
		/// Disabling the definition stops later SubscribeDiscount calls from watching it. Matches
		/// are collected first and deactivated afterwards, so the active list is not changed while
		/// it is indexed.
		/// </summary>
		private void ForceDeactivateDiscount(DiscountEntity discountEntity)
		{
			discountEntity.enabled = false;
			UnsubscribeDiscount(discountEntity);
			if (Discounts == null)
				return;
			using (var actives = DynamicArray<PlayerDiscount>.Get())
			{
				for (int i = 0; i < Discounts.ActiveDiscounts.Count; i++)
				{
					var activeDiscount = Discounts.ActiveDiscounts[i];
					if (activeDiscount.EntityID == discountEntity.ID)
					{
						actives.Add(activeDiscount);
					}
				}
				foreach (var activeDiscount in actives)
				{
					Discounts.DeactivateDiscount(activeDiscount);
				}
			}
		}

		/// <summary>
		/// Keeps one discount per type by deactivating an active discount of the same type first.
		/// The definition is then enabled and watched, and activated at once when its nearest date
		/// allows.
		/// </summary>
		private void ForceActivateDiscount(DiscountEntity discountEntity)
		{
			if (Discounts == null)
				return;
			var activeDiscountsByType = Discounts.GetActiveDiscount(discountEntity.type);
			if (activeDiscountsByType != null)
			{
				Discounts.DeactivateDiscount(activeDiscountsByType);
			}
			discountEntity.enabled = true;
			SubscribeDiscount(discountEntity);
			DiscountDateEntity nearestDate = discountEntity.GetNearestDate();
			if (nearestDate == null)
				return;

			if (Discounts.CanActivateDiscount(discountEntity, nearestDate) >= 0)
			{
				Discounts.ActivateDiscount(discountEntity, nearestDate);
			}
		}
	}
}

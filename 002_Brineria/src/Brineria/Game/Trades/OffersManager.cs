/*
 * Tracks when store offers should appear for the active player and drives their activation, expiry
 * and revival. Each enabled offer that is neither active nor deactivated gets a
 * RuntimeTriggersWatcher; when its triggers fire, the offer goes into justTriggered with a reason
 * and the dirty bit is set. Offer events and cooldown timer callbacks also set the dirty bit.
 * LateUpdate then runs one UpdateOffers pass that deactivates expired offers, resubscribes revived
 * ones, activates triggered ones and may show one. Initialize must run before LateUpdate does
 * anything, and InitializeOffers restores timer callbacks for offers loaded with the player.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using BRARIMEX;
using BRARIMEX.Collections;

using Brineria;

using ServiceLocator = BRARIMEX.ServiceLocation.Services;

using Brineria.MVCS;
using Brineria.Game.Commands;

namespace Brineria.Game.Trades
{
	/// <summary>
	/// Offers manager component.
	/// </summary>
	public class OffersManager : MonoBehaviour
	{

		/// <summary>
		/// UpdateOffers compares these numerically: EventPackReward and above shows the offer at
		/// once, Inventory and LevelUp queue it for a random show, and Default only activates it.
		/// </summary>
		public enum OfferTriggerReason
		{
			Default = 0,
			Inventory = 50,
			LevelUp = 100,
			EventPackReward = 150
		}

		/// <summary>
		/// Flag for active offers validation.
		/// </summary>
		protected const int ACTIVE_OFFERS_DIRTY = 1 << 0;

		/// <summary>
		/// Flags.
		/// </summary>
		[ViewField]
		private Bit8 flags;

		/// <summary>
		/// Indicates whether this instance has been initialized.
		/// </summary>
		protected static bool initialized;

		/// <summary>
		/// Singleton instance.
		/// </summary>
		protected static OffersManager mono;

		/// <summary>
		/// Watchers registry.
		/// </summary>
		protected DynamicArray<RuntimeTriggersWatcher> watchers;

		/// <summary>
		/// Just triggered offers entities registry.
		/// </summary>
		protected Dictionary<OfferEntity, OfferTriggerReason> justTriggered;

		/// <summary>
		/// Set by InitializeOffers and on resume from pause; the next UpdateOffers pass with any
		/// triggered offer then shows a random active offer, and the flag is reset at the end of
		/// every pass.
		/// </summary>
		private bool forceOfferShow = false;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		/// <value>The singleton instance.</value>
		public static OffersManager Mono
		{
			// Resolved lazily through the service locator, to which Awake binds this component.
			get { if (mono == null) { mono = ServiceLocator.Get<OffersManager>(); } return mono; }
		}

		/// <summary>
		/// In Unity unchangeable behaviour to Awake.
		/// </summary>
		protected void Awake ()
		{
			// bind singleton as service
			ServiceLocator.Bind<OffersManager>( ).ToConstant( this );
		}

		/// <summary>
		/// Late unity update.
		/// </summary>
		private void LateUpdate ()
		{
			if(!initialized)
				return;

			// Any set bit leads to Validate, which then tests the specific dirty bit.
			if(flags.value != 0)
				Validate( );
		}

		/// <summary>
		/// Gets the player service.
		/// </summary>
		/// <value>The player service.</value>
		public PlayerService PlayerService
		{
			get { return GameService.ActivePlayerService; }
		}

		/// <summary>
		/// Gets the player.
		/// </summary>
		/// <value>The player.</value>
		public Player Player
		{
			get { return PlayerService.Player; }
		}

		/// <summary>
		/// Gets the player offers.
		/// </summary>
		/// <value>The offers.</value>
		public PlayerOffers Offers
		{
			get { return Player.Offers; }
		}

		/// <summary>
		/// Initialize offers manager component.
		/// </summary>
		public void Initialize ()
		{
			// Clearing keeps the same dictionary across repeated Initialize calls.
			if(justTriggered != null)
				justTriggered.Clear();
			else
				justTriggered = new Dictionary<OfferEntity, OfferTriggerReason>();

			// The Tie calls run only when Property.Set returns true for the static flag, which
			// also gates LateUpdate.
			if(Property.Set(ref initialized, true))
			{
				Context.Game.Tie<PlayerOffer>( OfferEvent.ACTIVE, OnOfferActivated );
				Context.Game.Tie<PlayerOffer>( OfferEvent.INACTIVE, OnOfferDeactivated );
				Context.Game.Tie<PlayerOffer>( OfferEvent.BUY_SUCCESS, OnOfferBuy );
			}

			// Existing watchers are disposed before the list is rebuilt, so re-initialising does
			// not leave old trigger subscriptions alive.
			if(watchers != null)
			{
				for(int i=0; i<watchers.size; i++)
				{
					watchers.array[i].TryDispose();
				}

				watchers.Clear();
			}
			else
				watchers = new DynamicArray<RuntimeTriggersWatcher>();

			IEnumerator<OfferEntity> enumerator = GameData.Offers.GetEnumerator();
			while (enumerator.MoveNext())
			{
				OfferEntity offerEntity = enumerator.Current;
				if(offerEntity==null)
					continue;

				if(!offerEntity.Enabled)
					continue;

				// Offers already active or held in the deactivated list get no watcher; their
				// cooldown callbacks and ReactivateOffers handle them instead.
				if((Offers.GetActiveOffer(offerEntity) == null) && (Offers.GetDeactivatedOffer(offerEntity) == null))
					SubscribeOffer(offerEntity);
			}
		}

		public void InitializeOffers()
		{
			forceOfferShow = true;

			// The deactivated-offer loop also sits inside this check, so revival callbacks are
			// registered only when at least one offer is active.
			if(Offers.ActiveOffers.size > 0)
			{
				for(int i=0; i<Offers.ActiveOffers.size; i++)
				{
					PlayerOffer offer = Offers.ActiveOffers.array[i];
					PlayerGameContract cooldownTimer = offer.CooldownTimer;
					if(cooldownTimer != null)
					{
						if(cooldownTimer.Data.IsReady == false)
						{
							// An unfinished cooldown gets a callback that invalidates and emits
							// EXPIRE when it completes.
							cooldownTimer.IsReady((x,e) => OnOfferTimerExpired(offer));
						}
					}
				}

				for(int i=0; i<Offers.Offers.size; i++)
				{
					PlayerOffer offer = Offers.Offers.array[i];
					PlayerGameContract cooldownTimer = offer.CooldownTimer;
					if(cooldownTimer != null)
					{
						if(cooldownTimer.Data.IsReady == false)
						{
							cooldownTimer.IsReady((x,e) => OnOfferRevived(offer));
						}
					}
				}
			}
			Invalidate ();
		}

		private void OnOfferTimerExpired(PlayerOffer offer)
		{
			Invalidate();
			OfferEvent.EXPIRE.Emit( offer );
		}

		private void OnOfferRevived(PlayerOffer offer)
		{
			Invalidate();
		}

		private void SubscribeOffer(OfferEntity offerEntity)
		{
			// Does not watch an offer the player cannot take more of.
			if(!Offers.CanActivateMoreOffers(offerEntity))
				return;

			RuntimeTriggersWatcher triggersWatcher = new RuntimeTriggersWatcher( offerEntity );
			watchers.Add(triggersWatcher);

			triggersWatcher.trigger += OfferTriggered;

			using (DynamicArray<GameTriggerEntity> triggers = DynamicArray<GameTriggerEntity>.Get())
			{
				// add active triggers
				triggers.AddRange( offerEntity.gameTriggers );

				// A non-empty level range adds a player trigger requiring a level at or above its
				// minimum, with LookIntoThePast set so a level already reached also counts.
				if(!offerEntity.level.IsEmpty)
				{
					// level check as trigger
					PlayerTriggerEntity levelTrigger = new PlayerTriggerEntity
					{
						entity = new GameEntity(GameEntity.PLAYER, 0),
						type = PlayerTriggerEntity.PlayerTriggerType.LevelGreaterOrEqual,
						value = offerEntity.level.min,
						LookIntoThePast = true
					};

					triggers.Add(levelTrigger);
				}

				triggersWatcher.Subscribe( triggers, GameService.Active );
			}

		}

		private void UnsubscribeOffer(OfferEntity offerEntity)
		{

			// Walks backwards so RemoveAt does not skip entries, and removes every watcher whose
			// context is this offer.
			for(int i=watchers.size-1; i>=0; --i)
			{
				RuntimeTriggersWatcher current = watchers.array[i];
				if(current.context==offerEntity)
				{
					current.Dispose();
					watchers.RemoveAt(i);
				}
			}

		}

		private void OfferTriggered(RuntimeTriggersWatcher triggersWatcher)
		{
			OfferEntity targetOfferEntity = triggersWatcher.context as OfferEntity;
			if(targetOfferEntity!=null)
			{
				OfferTriggerReason reason = OfferTriggerReason.Default;

				// Event pack reward offers always get EventPackReward; otherwise the last fired
				// trigger decides between Inventory, LevelUp and Default.
				if(targetOfferEntity.IsEventPackReward)
				{
					reason = OfferTriggerReason.EventPackReward;
				}
				else if(triggersWatcher.LastTriggered != null)
				{
					if(triggersWatcher.LastTriggered.entity is PlayerInventoryTriggerEntity)
						reason = OfferTriggerReason.Inventory;
					else
					{
						PlayerTriggerEntity playerTrigger = triggersWatcher.LastTriggered.entity as PlayerTriggerEntity;
						if(playerTrigger != null && playerTrigger.type == PlayerTriggerEntity.PlayerTriggerType.LevelGreaterOrEqual)
							reason = OfferTriggerReason.LevelUp;
					}
				}

				// If the same offer triggers twice before the next update clears the dictionary,
				// the later reason replaces the earlier one.
				justTriggered[targetOfferEntity] = reason;

				Invalidate();
			}
		}

		private void OnOfferActivated ( PlayerOffer playerOffer )
		{
			// A running cooldown on a newly active offer becomes its expiry timer.
			PlayerGameContract cooldownTimer = playerOffer.CooldownTimer;
			if(cooldownTimer != null)
			{
				if(cooldownTimer.Data.IsReady == false)
					cooldownTimer.IsReady((x,e) => OnOfferTimerExpired(playerOffer));
			}

			// An active offer no longer needs its trigger watcher.
			UnsubscribeOffer ( playerOffer.Entity );

			Invalidate ();
		}

		private void OnOfferDeactivated ( PlayerOffer playerOffer )
		{
			PlayerGameContract cooldownTimer = playerOffer.CooldownTimer;
			if(cooldownTimer != null)
			{
				// Only a deactivated offer with a running cooldown is unsubscribed; its revival
				// callback later lets ReactivateOffers subscribe it again.
				if(cooldownTimer.Data.IsReady == false)
				{
					cooldownTimer.IsReady((x,e) => OnOfferRevived(playerOffer));

					UnsubscribeOffer ( playerOffer.Entity );
				}
			}

			Invalidate ();
		}

		private void OnOfferBuy ( PlayerOffer obj )
		{
			// A purchase is handled first as a deactivation.
			OnOfferDeactivated(obj);
			OfferEntity offerEntity = obj.Entity;
			if(offerEntity != null &&
				offerEntity.IsEventPack)
			{
				OfferEntity nextOffer = offerEntity.EventPackOffer;
				if(nextOffer != null)
				{
					DateTime todayPlusOne = DateTime.Today.AddDays(1.0f);
					DateTime now = DateTime.Now;

					// The loop starts at 1, so an eventPackCount of N queues N-1 deactivated
					// copies of the next offer. For example, N = 3 gives two copies, reactivating
					// after the seconds left until the start of tomorrow and until the start of
					// the day after. Each value is written to the shared next-offer entity just
					// before its DeactivateOffer call.
					for(int i=1; i < offerEntity.eventPackCount; i++)
					{
						PlayerOffer playerOffer = new PlayerOffer(Player){ Entity = nextOffer };

						nextOffer.reactivationTime =  (int)(todayPlusOne-now).TotalSeconds;
						todayPlusOne = todayPlusOne.AddDays(1.0f);

						Offers.DeactivateOffer(playerOffer);
					}
				}
			}
		}

		/// <summary>
		/// Validate current state.
		/// </summary>
		private void Validate ()
		{
			if(flags[ACTIVE_OFFERS_DIRTY])
				UpdateOffers( );
		}

		/// <summary>
		/// Updates offers.
		/// </summary>
		private void UpdateOffers ()
		{
			// remove expired
			RemoveExpiredOffers( );

			// re-activate
			ReactivateOffers( );

			using(DynamicArray<PlayerOffer> forceVisible = DynamicArray<PlayerOffer>.Get())
			{
				foreach(var triggered in justTriggered)
				{
					OfferEntity offerData = triggered.Key;
					if(offerData==null)
						continue;

					// early skip disabled offers
					if(!offerData.Enabled)
						continue;

					// early skip active
					if(Offers.GetActiveOffer( offerData ) != null)
						continue;

					// A negative result leaves the offer inactive, and justTriggered is still
					// cleared at the end of the pass, so the offer needs a new trigger to be tried
					// again.
					if(Offers.SatisfyConditions(offerData) < 0)
					{
						continue;
					}

					PlayerOffer playerOffer = new PlayerOffer ( Player );
					playerOffer.Entity = offerData;

					Offers.ActivateOffer( playerOffer );

					// Event pack rewards are shown immediately; Inventory and LevelUp offers go
					// into forceVisible, from which one is shown at random; Default offers are
					// only activated.
					if(triggered.Value >= OfferTriggerReason.EventPackReward)
						EventTemplateExtensions.Emit<PlayerOffer>(OfferEvent.SHOW_INVOKE, playerOffer);
					else if(triggered.Value > 0)
						forceVisible.Add( playerOffer );
				}

				// When no triggered offer asked to be shown, a forced show after start or resume
				// picks from all active offers, but only if something triggered in this pass.
				if(forceVisible.size > 0)
					ShowActualOffer(forceVisible);
				else if(forceOfferShow == true && justTriggered.Count > 0)
					ShowActualOffer(Offers.ActiveOffers);
			}
			forceOfferShow = false;

			justTriggered.Clear();

			// Together with the next line, the dirty bit ends cleared, so LateUpdate idles until
			// another Invalidate.
			Invalidate();
			flags.ClearUnsafe(ACTIVE_OFFERS_DIRTY);
		}

		/// <summary>
		/// Removes the expired offers.
		/// </summary>
		private void RemoveExpiredOffers ()
		{
			// Active offers without a cooldown timer never expire here; iterating from the end
			// keeps earlier indices valid if deactivation removes the entry.
			for(int i=Offers.ActiveOffers.size-1; i>=0; --i)
			{
				PlayerOffer current = Offers.ActiveOffers.array[i];
				PlayerGameContract cooldownTimer = current.CooldownTimer;
				if(cooldownTimer != null)
				{
					if(cooldownTimer.Data.IsReady)
						Offers.DeactivateOffer(current);
				}
			}
		}

		/// <summary>
		/// Revives the expired offers.
		/// </summary>
		private void ReactivateOffers()
		{
			for(int i=Offers.Offers.size-1; i>=0; --i)
			{
				PlayerOffer current = Offers.Offers.array[i];
				PlayerGameContract cooldownTimer = current.CooldownTimer;
				// A deactivated offer revives when it has no timer or its timer is done. Its
				// contract is deleted, the entry is removed and a watcher is set up again, so the
				// offer waits for its triggers rather than activating at once.
				if(cooldownTimer==null || cooldownTimer.Data.IsReady)
				{
					if(cooldownTimer!=null)
						Player.Commerce.DeleteContract( cooldownTimer );

					Offers.Offers.RemoveAt(i);
					SubscribeOffer( current.Entity );
				}
			}

		}

		/// <summary>
		/// Sets the dirty flag.
		/// </summary>
		public void Invalidate ()
		{
			flags[ACTIVE_OFFERS_DIRTY] = true;
		}

		public void OnApplicationPause ( bool pause )
		{
			// Unity calls this on both pause and resume; only resume requests a forced show.
			if(!pause)
			{
				forceOfferShow = true;
			}
		}

		private void ShowActualOffer ( DynamicArray<PlayerOffer> offers )
		{
			if(offers.size < 1)
				return;

			// Offers tagged ONLY_IN_BANK are never picked here.
			PlayerOffer activeOffer = offers.GetRandom(item=>!TagUtility.HasTag(item.Entity, GameTags.ONLY_IN_BANK));
			if(activeOffer != null)
				OfferEvent.SHOW_INVOKE.Emit( activeOffer );
		}
			
	}

}

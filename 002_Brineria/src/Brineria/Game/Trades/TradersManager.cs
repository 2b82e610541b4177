/*
 * Runs the player's traders on a two-bit dirty scheme. Trade sold or skipped events, finished
 * cooldown contracts, level-ups and port-unlock triggers only set HOME_TRADES_DIRTY or
 * VISIT_TRADES_DIRTY in flags, and LateUpdate calls Validate whenever any bit is set, so the work
 * runs once at the end of the frame. Home traders put each trade on its own cooldown. Visiting
 * traders alternate between present and away, and each phase is timed by a game contract stored in
 * the presence's CooldownTimer. Initialize ties the events and port watcher, while
 * InitializeTraders re-attaches timer callbacks and settles expired visits before validating both
 * groups.
 */
using System;
using System.Linq;
using BRARIMEX.Collections;
using BRARIMEX.Serialization;
using Brineria.Game.AI.Managers;
using Brineria.Game.Jobs;
using Brineria.MVCS;
using UnityEngine;

namespace Brineria.Game.Trades
{
	[RequireEditor(typeof(TradersManager))]
	public class TradersManager : MonoBehaviour
	{
		protected static TradersManager mono;
		/// <summary>
		/// Resolved lazily from the service locator; Awake binds each instance there as a constant.
		/// </summary>
		public static TradersManager Mono
		{
			get { if (mono == null) { mono = BRARIMEX.ServiceLocation.Services.Get<TradersManager>(); } return mono; }
		}

		#region Player

		public PlayerService PlayerService
		{
			get { return GameService.ActivePlayerService; }
		}
		
		public Player Player
		{
			get { return this.PlayerService.Player; }
		}

		public PlayerTraders Traders
		{
			get { return this.Player.Traders; }
		}

		#endregion

		#region Debug
		public static bool DEBUG_VILLAGE_TRADERS = false;
		#endregion

		/// <summary>
		/// Bit values used with the Bit8 indexer on flags; each marks which trader group Validate
		/// must recheck.
		/// </summary>
		protected const int HOME_TRADES_DIRTY = 0x01;
		protected const int VISIT_TRADES_DIRTY = 0x02;

		protected BRARIMEX.Bit8 flags;
		protected bool initialized;
		private RuntimeTriggersWatcher portUnlocksWatcher;

		#region Mono

		protected void Awake()
		{
			BRARIMEX.ServiceLocation.Services.Bind<TradersManager>().ToConstant(this);
		}

		void LateUpdate()
		{
			if (flags.value != 0)
			{
				Validate();
			}
		}

		#endregion

		public void Initialize()
		{
			// Only the event ties sit behind the initialized flag; the port watcher below is
			// disposed and rebuilt on every call.
			if (BRARIMEX.Property.Set(ref initialized, true))
			{
				Context.Game.Tie<PlayerTrade, IPackObject> (PlayerTrade.SOLD, OnTradeSold);
				Context.Game.Tie<PlayerTrade> (PlayerTrade.SKIP, OnTradeSkipped);
				Context.Game.Tie<Player> (Brineria.Game.Player.LEVEL_UP, OnPlayerLevelUp);
			}

			if (portUnlocksWatcher != null)
			{
				portUnlocksWatcher.Dispose();
				portUnlocksWatcher = null;
			}

			// Gathers the game triggers of an Open condition at level 1 for every visit-trader
			// port, so any port opening marks visiting traders dirty.
			portUnlocksWatcher = new RuntimeTriggersWatcher(null);
			DynamicArray<BuildingEntity> visitPorts = DynamicArray<BuildingEntity>.Lazy.Get();
			DynamicArray<GameTriggerEntity> triggers = DynamicArray<GameTriggerEntity>.Lazy.Get();
			GetVisitPorts(visitPorts);
			for (int i = 0; i < visitPorts.size; i++)
			{
				var port = visitPorts.array[i];
				var cond = new BuildingCondition(BuildingConditionType.Open, port.ID, 1);
				cond.GetGameTriggers(triggers);
			}
			portUnlocksWatcher.context = this;
			portUnlocksWatcher.trigger += OnPortUnlocked;
			// The pooled buffers are returned only after Subscribe has read the triggers.
			portUnlocksWatcher.Subscribe(triggers, GameService.Active, null);
			DynamicArray<GameTriggerEntity>.Lazy.Return(ref triggers);
			DynamicArray<BuildingEntity>.Lazy.Return(ref visitPorts);
		}

		private void OnPortUnlocked(RuntimeTriggersWatcher runtimeTriggersWatcher)
		{
			flags[VISIT_TRADES_DIRTY] = true;
		}

		private void GetVisitPorts(DynamicArray<BuildingEntity> buffer)
		{
			foreach (BuildingEntity building in GameData.Buildings)
			{
				if (Brineria.Game.UI.ConstructionInfoLayout.IsLayout(building, Brineria.Game.UI.ConstructionInfoLayout.LayoutType.VisitTraderPort))
				{
					buffer.Add(building);
				}
			}
		}
		
		public void InitializeTraders()
		{
			PlayerTraders traders = Traders;
			
			// Island traders and NPC runtime are refreshed first so the loops below see the
			// current trader list.
			traders.ValidateIslandTraders();
			NpcManager.Mono.UpdateRuntimeFromModel();

			for (int i = 0; i < Player.Traders.Traders.size; i++)
			{
				PlayerTrader playerTrader = Player.Traders.Traders.array[i];
				DynamicArray<PlayerTraderPresence> locations = playerTrader.Locations;
				if (locations == null)
				{
					Debug.LogError("Trader's locations is null " + playerTrader.EntityID);
					continue;
				}
				for (int j = 0; j < locations.size; j++)
				{
					PlayerTraderPresence playerLocation = locations.array[j];
					if (!playerLocation.IsAvailable)
					{
						continue;
					}
                    
					bool isHome = playerLocation.LivesHere;
					for (int k = 0; k < playerLocation.Trades.size; k++)
					{
						var trade = playerLocation.Trades.array[k];
						// Links the raw player trade back to its trader trade through owner.
						var td = trade.GetRawPlayerTrade();
						if (td != null)
						{
							td.owner = trade;
						}
						PlayerGameContract timer = trade.CooldownTimer;
						// Cooldowns that are not ready get their callback registered again; home
						// and visiting trades differ only in which dirty bit that callback sets.
						if (isHome)
						{
							if (trade.IsOnCooldown && !timer.Data.IsReady)
							{
								timer.IsReady(OnHomeTradeCooldownComplete, false);
							}
						}
						else if (trade.IsOnCooldown && !timer.Data.IsReady)
						{
							timer.IsReady(OnVisitTraderCooldownComplete, false);
						}
					}
					
					// A visiting presence with no cooldown, or one whose timer already reads
					// ready, leaves at once with executeView false, so no departure ship or LEAVE
					// event plays.
					if (playerLocation.LivesHere == false)
					{
						if (playerLocation.IsOnCooldown == false || playerLocation.CooldownTimer.IsReadyView)
						{
							TraderLeaveLocation(playerTrader, playerLocation, false);
						}
						else
						{
							PlayerGameContract timer = playerLocation.CooldownTimer;
							if (timer != null && timer.Data.IsReady == false)
							{
								timer.IsReady(OnVisitTraderCooldownComplete, false);
							}
						}
					}
				}
			}
			
			// Running both validations here also clears both dirty bits.
			ValidateHomeTraders();
			ValidateVisitTraders();

			for (int i = 0; i < Player.Traders.Traders.size; i++)
			{
				PlayerTrader playerTrader = Player.Traders.Traders.array[i];
				for (int j = 0; j < playerTrader.Locations.size; j++)
				{
					PlayerTraderPresence presence = playerTrader.Locations.array[j];
					if (!presence.IsAvailable)
					{
						continue;
					}
					
					// Visitors still present with time left get their ship arrival loaded, but
					// only in the player's current city.
					if (presence.PresentHereNow && !presence.LivesHere && !presence.CooldownTimer.IsReadyView)
					{
						if (presence.Entity.cityID == Player.City.ID)
						{
							NpcCityManager.NpcShortcuts.LoadTradeShipArrival(playerTrader);
						}
					}
				}
			}
		}
        
        private void OnPlayerLevelUp(Brineria.Game.Player player)
        {
	        flags[VISIT_TRADES_DIRTY] = true;
        }

		#region Trade Events

		private void OnTradeSkipped(PlayerTrade trade)
		{
			// Only trades that sit on a trader are handled.
			if (!trade.OnTrader)
				return;

			var tdata = trade.GetTraderData();
			PlayerGameContract ct = tdata.CooldownTimer;
			// Only a home trade's existing cooldown gets the completion callback; a skipped
			// visiting trade just marks the visit group dirty.
			if (ct != null && tdata.Presence.LivesHere)
				ct.IsReady(OnHomeTradeCooldownComplete, false);

			flags[tdata.Presence.LivesHere ? HOME_TRADES_DIRTY : VISIT_TRADES_DIRTY] = true;
		}

		private void OnTradeSold(PlayerTrade trade)
		{
			if (!trade.OnTrader)
				return;

			PlayerTraderTrade tdata = trade.GetTraderData();
			// A home trade that is sold drops its old contract and starts a new one lasting
			// TradeManager's skip duration. The steps run in order: create, validate, save, start,
			// then register the callback.
			if (tdata.Presence.LivesHere)
			{
				var ct = tdata.CooldownTimer;
				if (ct != null)
				{
					Player.Commerce.DeleteContract(ct);
				}
				tdata.CooldownTimer = null;
			
				// start new cooldown!
				var contract = Player.Commerce.CreateGameContract(GameTime.FromSeconds(TradeManager.GetSkipDuration(trade)));
				Player.Commerce.ValidateContract(contract);
				Player.Commerce.SaveContract(contract);
				contract.Start();
				
				tdata.CooldownTimer = contract;
				contract.IsReady(OnHomeTradeCooldownComplete, false);
			}

			flags[tdata.Presence.LivesHere ? HOME_TRADES_DIRTY : VISIT_TRADES_DIRTY] = true;
		}

		private void OnHomeTradeCooldownComplete(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			flags[HOME_TRADES_DIRTY] = true;
		}

		private void OnVisitTraderCooldownComplete(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			flags[VISIT_TRADES_DIRTY] = true;
		}

		#endregion

		/// <summary>
		/// Visiting traders are validated before home traders.
		/// </summary>
		private void Validate()
		{
			if (flags[VISIT_TRADES_DIRTY])
			{
				ValidateVisitTraders();
			}
			
			if (flags[HOME_TRADES_DIRTY])
			{
				ValidateHomeTraders();
			}
		}

		/// <summary>
		/// Runs the visit validation immediately instead of waiting for LateUpdate.
		/// </summary>
		public void ForceInvalidateVisitTraders()
		{
			ValidateVisitTraders();
		}

		private void ValidateVisitTraders()
		{
			// The bit is cleared before any work, so a flag set by callbacks during this pass
			// triggers another pass on the next frame.
			flags[VISIT_TRADES_DIRTY] = false;
			
			int oldSize = Traders.Traders.size;
			Traders.ValidateIslandTraders();
			// NPC runtime is rebuilt only when island validation added traders.
			if (Traders.Traders.size > oldSize)
			{
				NpcManager.Mono.UpdateRuntimeFromModel();
			}
			
			var traders = Traders.Traders;
			for (int i = 0; i < traders.size; i++)
			{
				PlayerTrader playerTrader = traders.array[i];
				var locations = playerTrader.Locations;
				for (int j = 0; j < locations.size; j++)
				{
					PlayerTraderPresence presence = locations.array[j];
					if (!presence.IsAvailable)
					{
						continue;
					}
					if (presence.LivesHere)
					{
						continue;
					}
					// A present visitor leaves when its visit timer is missing or finished, or
					// when all of its trades are complete. An absent visitor returns once its away
					// timer is finished.
					if (presence.PresentHereNow)
					{
						if (presence.CooldownTimer == null ||
						    presence.CooldownTimer.IsReadyView ||
						    presence.IsAllTradesComplete())
						{
							TraderLeaveLocation(playerTrader, presence, true);
						}
					}
					else if (presence.CooldownTimer != null && presence.CooldownTimer.IsReadyView)
					{
						TraderVisitLocation(playerTrader, presence);
					}
				}
			}
		}

		/// <summary>
		/// Clears the home bit, then for each home trade on cooldown whose timer reads ready,
		/// deletes the contract, clears the trade and emits PlayerHomeTraderTradeReadyEvent. Trades
		/// with no raw player trade are skipped.
		/// </summary>
		private void ValidateHomeTraders()
		{
			flags.ClearUnsafe(HOME_TRADES_DIRTY);
			
			for (int i = 0; i < Traders.Traders.size; i++) 
			{
				PlayerTrader playerTrader = Traders.Traders.array[i];
				DynamicArray<PlayerTraderPresence> locations = playerTrader.Locations;
				if (locations == null)
				{
					Debug.LogError("Trader's locations is null " + playerTrader.EntityID);
					continue;
				}
				for (int j = 0; j < locations.size; j++)
				{
					PlayerTraderPresence location = locations.array[j];
					if (!location.IsAvailable)
					{
						continue;
					}
					
					if (location.LivesHere == false)
					{
						continue;
					}
					
					for (int k = 0; k < location.Trades.size; k++)
					{
						PlayerTraderTrade trade = location.Trades.array[k];
						PlayerTrade playerTrade = trade.GetRawPlayerTrade();
						if (playerTrade == null)
						{
							continue;
						}

						if (trade.IsOnCooldown)
						{
							PlayerGameContract contract;
						    if ((contract = trade.CooldownTimer).IsReadyView)
						    {
							    Player.Commerce.DeleteContract(contract);
							    trade.CooldownTimer = null;
						    	trade.PlayerTrade = null;
						    	
						    	Context.Game.Emit(new PlayerHomeTraderTradeReadyEvent
						    	{
						    		trade = trade
						    	});
						    }
						}
					}
				}
			}
		}

		/// <summary>
		/// If the trader is not already among the default city's visitors and CanVisitLocation
		/// refuses, the visitor at index 0 of that list is sent away first. TraderVisitLocation
		/// checks CanVisitLocation again, so the visit still does nothing if no slot was freed.
		/// </summary>
		public void TraderVisitLocationForce(PlayerTrader playerTrader, PlayerTraderPresence presence)
		{
			int newCityId = Player.country.GetDefaultCity().ID;
		
			// special logic for visit traders:
			// if new island visit trader can't visit, then must remove another trader first!
			var visitTraders = DynamicArray<PlayerTrader>.Lazy.Get();
			Traders.GetCityVisitTraders(newCityId, visitTraders);
			if (!visitTraders.Contains(playerTrader))
			{
				if (!Player.Traders.CanVisitLocation(playerTrader, presence))
				{
					//remove trader
					PlayerTrader lastTrader = visitTraders.Get(0);
					if (lastTrader != null)
					{
						TraderLeaveLocation(lastTrader, lastTrader.GetTraderLocation(newCityId), true);
					}
				}
                    
			}
			DynamicArray<PlayerTrader>.Lazy.Return(ref visitTraders);
			
			//add trader
			this.TraderVisitLocation(playerTrader, presence);
		}

		public void TraderVisitLocation(PlayerTrader playerTrader, PlayerTraderPresence presence)
		{
			// Returns without changes when CanVisitLocation refuses; otherwise the presence's old
			// contract and every trade cooldown are deleted, and all trades are cleared.
			if (!Player.Traders.CanVisitLocation(playerTrader, presence))
			{
				return;
			}

			PlayerGameContract timer = presence.CooldownTimer;
			if (timer != null)
			{
				Player.Commerce.DeleteContract(timer);
			}

			// calculate max trades time
			int mxTime  = DEBUG_VILLAGE_TRADERS ? 100 : 0;
			for (int k = 0; k < presence.Trades.size; k++)
			{
				PlayerTraderTrade trade = presence.Trades.array[k];
				if (trade.IsOnCooldown)
				{
					timer = trade.CooldownTimer;
					if (timer != null)
					{
						Player.Commerce.DeleteContract(timer);
					}
					trade.CooldownTimer = null;
				}
				trade.PlayerTrade = null;
				
				if (!DEBUG_VILLAGE_TRADERS && trade.PlayerTrade != null)
				{
					VisitTradeLevelConfig levelTrade = GameData.VisitTradersConfig.GetLevelConfig(VisitTraderConfig.PlayerTypeToDifficulty(trade.PlayerTrade.type), Player.Level);
					mxTime = levelTrade.time;
				}
			}

			// With mxTime still 0, the visit length comes from the Normal-difficulty config for
			// the player's level; in debug mode the 100 seconds stand.
			if (mxTime == 0)
			{
				// fallback
				VisitTradeLevelConfig levelTrade = GameData.VisitTradersConfig.GetLevelConfig(VisitTraderConfig.PlayerTypeToDifficulty(PlayerTradeType.Normal), Player.Level);
				mxTime = levelTrade.time;
			}

			PlayerGameContract contract = this.Player.Commerce.CreateGameContract(GameTime.FromSeconds(mxTime));
			Player.Commerce.ValidateContract(contract);
			Player.Commerce.SaveContract(contract);
			// This visit contract is not started here; TraderWasActivated starts it while it is
			// still Pending.
			contract.IsReady(OnVisitTraderCooldownComplete, false);

			presence.PresentHereNow = true;
			presence.CooldownTimer = contract;

			PlayerTraderPresence.VISIT.Emit(presence);
			NpcCityManager.NpcShortcuts.StartTradeShipArrival(playerTrader);

			Debug.LogFormat("VISIT: {0} island {1}. Visit time: {2}", playerTrader, presence.Entity.cityID, contract.GetDuration().TotalSeconds);
		}

		/// <summary>
		/// Null trader or presence returns with no change; otherwise the presence's visit contract
		/// is replaced with an away contract that is started immediately.
		/// </summary>
		private void TraderLeaveLocation(PlayerTrader playerTrader, PlayerTraderPresence presence, bool executeView)
		{
			if (playerTrader == null || presence == null)
			{
				return;
			}

			PlayerGameContract timer = presence.CooldownTimer;
			if (timer != null)
			{
				Player.Commerce.DeleteContract(timer);
			}

			// Away time is the entity's cooldownTime lerped at a random point in 0..1, or 20
			// seconds in debug mode.
			TimeSpan lt = GameTime.FromSeconds(DEBUG_VILLAGE_TRADERS ? 20 : presence.Entity.cooldownTime.Lerp(UnityEngine.Random.value));
			PlayerGameContract contract = this.Player.Commerce.CreateGameContract(lt);
			Player.Commerce.ValidateContract(contract);
			Player.Commerce.SaveContract(contract);
			contract.IsReady(OnVisitTraderCooldownComplete, false);
			contract.Start();
			
			presence.PresentHereNow = false;
			presence.CooldownTimer = contract;

			// The port is read before it is cleared so the departure view can still sail from it.
			PlayerBuilding port = playerTrader.CurrentPort;
			playerTrader.CurrentPort = null;

			// With executeView false there is no departure ship and no LEAVE event; LEAVE is also
			// skipped when every trade was completed.
			if (executeView)
			{
				NpcCityManager.NpcShortcuts.StartTradeShipDepart(playerTrader, port);
				if (!presence.IsAllTradesComplete())
				{
					PlayerTraderPresence.LEAVE.Emit(presence);
				}
			}

			for (int k = 0; k < presence.Trades.size; k++)
			{
				PlayerTraderTrade trade = presence.Trades.array[k];
				trade.PlayerTrade = null;
			}

			Debug.LogFormat("LEAVE: {0} island {1}. Return time {2}", playerTrader, presence.Entity.cityID, contract.GetDuration().TotalSeconds);
		}

		/// <summary>
		/// Starts a Pending visit timer and emits GIVEN; it does nothing if the timer is missing or
		/// already past Pending.
		/// </summary>
		public static void TraderWasActivated(PlayerTraderPresence presence)
		{
			if (presence.CooldownTimer != null)
			{
				if (presence.CooldownTimer.DataState == ContractState.Pending)
				{
					presence.CooldownTimer.Start();
					PlayerTraderPresence.GIVEN.Emit(presence);
				}
			}
		}
	}
}

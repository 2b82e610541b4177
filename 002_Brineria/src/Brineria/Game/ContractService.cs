/*
 * Runs the lifecycle of building contracts: it launches floor construction and upgrades, boosts
 * contract timers with coins or money, and reacts when a contract becomes ready. Ready contracts
 * arrive through OnContractReady, which branches on the contract purpose and, for build contracts,
 * on DetermineBuildOperation. Construction then moves on through AdvanceConstruction, which
 * launches another floor contract, opens the base through FinishBaseConstruction, or completes an
 * upgrade through FinishUpgrade. Those coroutines are started as promises, so their callers return
 * before the visual work ends, and several of them wait for the building's UI control to exist
 * first. State is shared through static accessors onto the active player, its city and each
 * building's contract queue, and checks report failure as negative codes or as false, often with a
 * logged error.
 */
#define TRACE
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder;
using CityBuilder.Buildings;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using CityBuilder.Managers;
using JetBrains.Annotations;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.AI;
using Brineria.Game.AI.Flow;
using Brineria.Game.AI.Managers;
using Brineria.Game.AI.Runtime;
using Brineria.Game.Finders;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.Game.Waypoints;
using Brineria.MVCS;
using Promises;
using BRARIMEX.Data;
using BRARIMEX.ServiceLocation;
using BRARIMEX;
using UE = UnityEngine;
using Brineria.UI;
namespace Brineria.Game
{
	/// <summary>
	/// Implements IEventInjection so a dispatcher can tie the contract-ready event to
	/// OnContractReady; every other member is static and reads player state through the active
	/// player service.
	/// </summary>
	public class ContractService : IEventInjection, IService
	{
		/// <summary>
		/// Keys returned by GetOpenConstructionErrorText, one for each negative code produced by
		/// CanOpenBaseConstruction, plus a fallback for any other code.
		/// </summary>
		public const string ALREADY_OPEN = "BUILDING_ALREADY_OPEN";
		public const string ALREADY_HAS_BASE = "ALREADY_HAS_BASE";
		public const string IS_UNDER_CONSTRUCTION = "IS_UNDER_CONSTRUCTION";
		public const string HAS_CONTRACT_NOT_READY = "HAS_CONTRACT_NOT_READY";
		public const string NO_ITEMS = "NO_ITEMS";
		public const string UNKNOWN_ERROR = "UNKNOWN_ERROR";

		
		/// <summary>
		/// Commerce service resolved on first use; it creates and launches the level-1 income
		/// contract after an auto-contract launches and after a building of category None opens.
		/// </summary>
		protected static LazyService<PlayerCommerceService> lazyCommerce;
		
		private static Action<GameQueueObject> gwq;

		
		
		/// <summary>
		/// Routes every EVENT_CONTRACT_READY emission to OnContractReady, so all contract finishes
		/// pass through the switch there.
		/// </summary>
		public void InjectEvents(IEventDispatcher dispatcher)
		{
			dispatcher.Tie<PlayerContract>(PlayerContractQueue.EVENT_CONTRACT_READY, OnContractReady);
		}
		
		
		/// <summary>
		/// Resolved on each access, so static helpers always act on whichever player service is
		/// active at call time.
		/// </summary>
		protected static Player Player
		{
			get { return PlayerService.Player; }
		}

		
		protected static PlayerService PlayerService
		{
			get { return GameService.ActivePlayerService; }
		}
		protected static PlayerInventory Inventory  {get {return Player.Inventory;}}

		//##############################################
		// INIT CONTRACT
		//##############################################

		public static int InitContract(PlayerBuilding entity)
		{
			// Result codes: 0 on success, -1 if the building already holds a contract, -2 if it
			// has no city, -3 if no building entity is found, -4 if that entity has no settings.
			if (entity.Contract != null)
				return -1;

			if (entity.City == null)
				return -2;

			var buildingEntity = entity.GetBuilding();
			if (buildingEntity == null)
			{
				Debug.LogError(string.Format("Error while acquire base construction of: {0}", entity.BuildingID));
				return -3;
			}

			var settings = buildingEntity.GetSettings();
			if (settings == null)
			{
				Debug.LogError(string.Format("Error while acquire settings of construction: {0} [{1}]", buildingEntity.Name, buildingEntity.ID));
				return -4;
			}

			// The player comes from the active view here, not from the static Player property; a
			// contract waiting in its commerce for this construction ID is put back on this
			// building's queue.
			var player = GameService.Active.View.ActiveView.Player;
			var commerce = player.Commerce;
			var contractsToExecute = commerce.GetContractsToExecute();
			// Find returns the first match only, so at most one pending contract is restored per
			// call.
			var pendingContract = contractsToExecute.Find(x => x.ConstructionID == entity.ID);
			if (pendingContract != null)
				entity.contractQueue.Enqueue(pendingContract);

			// Auto-contract only when nothing was restored and the building is an autocontract
			// building with a one-floor layout, contract jobs and at least one job id; the first
			// job id is used.
			if (entity.Contract == null && buildingEntity.IsAutocontractBuilding() && entity.Layout.GetFloors() == 1
			    && entity.Building.HasContractJobs() && buildingEntity.jobs.Count > 0)
			{
				var jobId = buildingEntity.jobs.FirstOrDefault();
				var job = DataRepositoryExtensions.GetByID<JobEntity>(GameData.Jobs, jobId);
				var contextWindow = ContextWindow.Mono;
				var autoContract = contextWindow.CreateContract(entity, entity.ContractMaxLevel, job);
				// Each step runs only if the earlier ones succeeded: if CreateContract returns
				// null, neither CanLaunchContract nor LaunchContract is called.
				var launched = true;
				launched = launched && autoContract != null;
				launched = launched && contextWindow.CanLaunchContract(autoContract);
				launched = launched && contextWindow.LaunchContract(entity, autoContract) >= 0;
				if (launched)
				{
					// After a successful launch a level-1 income contract is also created, and
					// launched only when CanLaunchContract returns a non-negative code.
					var commerceService = lazyCommerce.Service;
					var incomeContract = commerceService.CreateContract(entity, 1);
					if (commerceService.CanLaunchContract(incomeContract) >= 0)
						commerceService.LaunchContract(incomeContract);
				}
			}

			// While the tutorial locks contract completion, a lockable contract gets its
			// completion lock set and is counted in the tutorial's lockedContractCount.
			if (entity.Contract != null && player.Tutorial.LockContractCompletion() && entity.Contract.CanBeLocked())
			{
				entity.Contract.view.Data.HasCompletionLock = true;
				player.Tutorial.lockedContractCount++;
			}

			// Returns 0 even when no contract was restored or launched.
			return 0;
		}

		//##############################################
		// BOOST: TIME -> COINS
		//##############################################
		
		public static bool CanBoostContract(PlayerBuilding entity)
		{
			// Returns false without a contract; returns true straight away when the timer has run
			// out, since nothing needs paying.
			if (entity == null || entity.Contract == null)
				return false;
			
			if (entity.Contract.TimeLeft <= 0)
				return true;

			var price = entity.Contract.GetCoinsPriceToForce();
			
			// Only checks affordability and never withdraws; when coins are short it opens the
			// bank on the coins tab as a side effect and returns false.
			if (!Player.CanWithdraw(price, CurrencyType.Coins))
			{
				var bank = WindowService.BankWindow;
				bank.TabToSelect = BankTabId.Coins;
				bank.Clenup();
				bank.Open(true).ToFront();
				return false;
			}

			return true;
		}

		/// <summary>
		/// Forwards to the contract overload, so a null building and a building without a contract
		/// both give false.
		/// </summary>
		public static bool BoostContract(PlayerBuilding entity)
		{
			if (entity == null)
				return false;

			return BoostContract(entity.Contract);
		}

		public static bool BoostContract(PlayerContract contract)
		{
			if (contract == null)
				return false;

			// An expired contract counts as boosted and nothing is charged.
			if (contract.TimeLeft <= 0)
				return true;

			var price = contract.GetCoinsPriceToForce();
			
			// Affordability is checked before anything changes; if short, the bank opens on the
			// coins tab and nothing is withdrawn.
			if (!Player.CanWithdraw(new GameEntityCount(GameEntity.Coins, price)))
			{
				var bank = WindowService.BankWindow;
				bank.TabToSelect = BankTabId.Coins;
				bank.Clenup();
				bank.Open(true).ToFront();
				return false;
			}

			// When the construction already holds a contract, InitContract returns -1 at once
			// without touching it; its result is not checked here.
			InitContract(contract.Construction);

			var viewBooster = contract.view;
			// Thrown before any currency is withdrawn, so a contract without a view costs nothing.
			if (viewBooster==null) throw new Exception("BoostContract: PANIC #1");

			var itemPrice = new GameEntityCount(GameEntity.Coins, price);
			// Withdrawal failing after CanWithdraw passed throws, after which the contract is not
			// forced.
			if (!PlayerService.Withdraw(itemPrice))
				throw new Exception("BoostContract: PANIC #2");
			// Emitted after payment with the contract and the exact coin amount charged.
			PlayerContractQueue.EVENT_CONTRACT_SPEEDUP_PRICE_ITEM.Emit(contract, itemPrice);
			
			// Once forced, the building's UI control collects the result right away.
			contract.ForceContract();
			
			var bm = UIBuildingControl.ByEntity(contract.Construction);
			bm.CollectMoney(false);
			return true;
		}
		//##############################################
		// FINISH CONTRACT
		//##############################################

		protected static bool CanPayContract(BuildingEntity entity, int level)
		{
			// The price depends on the building and the contract level and is always charged in
			// Money; PayContract below computes the same amount, so both agree.
			var count = new GameEntityCount(GameEntity.Money, BuildingCalc.GetContractPrice(entity, level));
			return Player.CanWithdraw(count);
		}

		
		protected static bool PayContract(BuildingEntity entity, int level)
		{
			var count = new GameEntityCount(GameEntity.Money, BuildingCalc.GetContractPrice(entity, level));
			return PlayerService.Withdraw(count);
		}

		
		/// <summary>
		/// Ignores null contracts and contracts whose view data or view is not in the ready state,
		/// so a repeated or early event does nothing.
		/// </summary>
		public static void OnContractReady(PlayerContract playerContract)
		{
			var contract = playerContract;
			if (contract == null)
			{
				return;
			}

			if (!contract.view.Data.IsReady)
			{
				return;
			}

			// The building displayer may be missing, in which case wrapper stays null and every
			// animation step below is skipped.
			var bd = Services.Get<CityBuilder.Managers.BuildingDisplayer>();
			PlayerBuilding playerBuilding = contract.Construction;
			if (playerBuilding == null)
				return;
			var wrapper = bd != null ? bd.GetPlacingWrapper(playerBuilding) : null;

			if (!contract.view.IsReadyView)
			{
				return;
			}

			// uiControl is only set through the wrapper, so it is null whenever the displayer or
			// the wrapper is missing.
			UIBuildingControl uiControl = null; 
			var placingBuilding = playerBuilding.GetPlacingBuilding();
			if (wrapper != null)
				uiControl = wrapper.placingBuilding.BuildingIconManager;

			var bm = Services.Get<IBuildingManager>();

			switch (contract.Purpose)
			{
				case ContractType.None:
				case ContractType.Income:
					// Set by branches that leave the building showing a ready result; the ready
					// animation plays at the end only when a wrapper exists.
					var checkAnimation = false;

					// BARTER FINISH
					var isBarter = contract.sale != null;
					// A contract with a sale attached is a barter contract.
					if (isBarter)
					{
						// The finish flow is deferred until UIBuildingControl.ByEntity finds a
						// control for this building, because the flow is assigned to it.
						PromiseHelpers.WhenFunc(() => UIBuildingControl.ByEntity(playerBuilding) != null)
							.Done(() =>
							{
								var barterFinish = new FlowBarterContractFinish(playerBuilding);
								barterFinish.AssignToBuilding(false);
							});
						checkAnimation = true;
					}

					// FISHING
					else if (playerBuilding.GetBuilding().ID == 1047)
					{
						// Reached for one specific building ID; it gets a fishing finish flow,
						// also deferred until a UI control exists, and does not set
						// checkAnimation.
						PromiseHelpers.WhenFunc(() => UIBuildingControl.ByEntity(playerBuilding) != null)
							.Done(() =>
							{
								var fishingFinisher = new FlowFishingContractFinish(playerBuilding);
								fishingFinisher.AssignToBuilding(false);
							});
					}

					// ONGOING -> DESTROY JOB FINISH
					else if (playerContract.JobEntity.IsDestroyJob)
					{
						// Destroy jobs: money is collected first, then the bound professional's
						// view is hidden and silently spawned again after two seconds.
						placingBuilding.BuildingIconManager.CollectMoney(true);

						var boundProfessional = NpcManager.Mono.GetBoundProfessional(playerBuilding);
						if (boundProfessional != null)
						{
							boundProfessional.TryDespawnView();
							PromiseHelpers.Delay(2f).Done(() =>
							{
								boundProfessional.TrySilentSpawnView();
							});
						}

						FocusService.Mono.UI.Blur(true);
						// Any running focus flow is stopped and its process moved one step before
						// the building is destroyed, and the focus UI is blurred.
						var asFlow = placingBuilding.FlowFocusObject;
						if (asFlow != null)
						{
							asFlow.Stop();
							asFlow.FlowProcess.MoveNext();
						}
						GameState.DestroyBuildingFLow(placingBuilding, false).AsPromise();
						// CleanUp quests always advance here; tree buildings also advance
						// CleanUpTree.
						QuestService.Advance(ConstructionAdvanceData.FromBuilding(placingBuilding, ConstractionAction.CleanUp));
						if (placingBuilding.BuildingEntity.IsTreeBuilding())
							QuestService.Advance(ConstructionAdvanceData.FromBuilding(placingBuilding, ConstractionAction.CleanUpTree));
					}

					// ONGOING -> RESTORATION JOB FINISH
					else if (playerContract.JobEntity.IsRestorationJob)
					{
						// Restoration jobs: after collecting, the job's rewards are scanned in
						// order for the first entity that converts to a construction, which
						// becomes the building's replacement.
						placingBuilding.BuildingIconManager.CollectMoney(false);
						BuildingEntity convertEntity = null;
						for (var i = 0; i < playerContract.JobEntity.reward.Count; i++)
						{
							var reward = playerContract.JobEntity.reward[i];
							var count = reward.Reward;
							convertEntity = count.entity.AsConstruction();
							if (convertEntity != null)
								break;		// no need to search for other construction reward
						}
						// With no construction reward nothing is replaced.
						if (convertEntity != null)
						{
							placingBuilding.BuildingIconManager.Collect(true);
							// Position and rotation are captured before the old building is
							// destroyed, so the replacement lands on the same spot.
							var spot = new BuildingSpot()
							{
								position = placingBuilding.PlacementPivotPoint,
								rotation = placingBuilding.PlacableRotation
							};
							var flow = placingBuilding.FlowFocusObject;
							if (flow != null)
							{
								flow.Stop();
								flow.FlowProcess.MoveNext();
							}

							FocusService.Mono.UI.Blur(true);
							GameState.DestroyBuilding(playerBuilding, false);

							// The replacement starts with one floor and is passed through
							// IslandGenerator.FixBuilding before being built.
							var newPlayerBuilding = new PlayerBuilding(convertEntity.ID);
							newPlayerBuilding.Rotation = spot.rotation;
							newPlayerBuilding.PivotPoint = spot.position;
							newPlayerBuilding.Floors = 1;
							IslandGenerator.FixBuilding(newPlayerBuilding);

							if (convertEntity.IsMauiChallenge)
							{
								// A queue object with priority -1000 and an empty Func holds the
								// window queue until the three chained flows finish and call
								// Complete.
								var queueObject = new GameQueueObject()
								{
									Priority = -1000,
									Func = a =>
									{
									}
								};

								WindowSystem.Mono.Queue.Enqueue(queueObject);
								FlowManager.Mono.StartFlow(245, () =>
								{
									FlowManager.Mono.StartFlow(246, () =>
									{
									    FlowManager.Mono.StartFlow(241, queueObject.Complete);
									});
								});

								// The new placing is built at once, but the old placing is only
								// disposed after eight seconds, when the new one is spawned,
								// bounced, added to waypoints and grid conflicts are updated.
								var adder = new BuildingAddingParam(newPlayerBuilding)
								{
									factoryCtor = param => new PlacingBuilding(newPlayerBuilding)	
								};
								var newPlacing = bm.Build(adder, false);

								PromiseHelpers.Delay(8f).Done(() =>
			                    {
				                    placingBuilding.Dispose();
				                    
				                    newPlacing.PlacingWrapper.SpawnDefault(false).Done(() =>
				                    {
					                    newPlacing.PlacingWrapper.Bounce();
				                    });
				                    
			                        WaypointManager.Mono.Add(newPlacing.PlacingWrapper);

			                        GridCellManager.Mono.ConflictUpdate();
			                    });
							}
							else
							{
								// Without the challenge, the old placing is disposed first and the
								// replacement is built, spawned and given a waypoint at once.
								placingBuilding.Dispose();
								
								var adder = new BuildingAddingParam(newPlayerBuilding)
								{
									factoryCtor = param => new PlacingBuilding(newPlayerBuilding)	
								};
								var newPlacing = bm.Build(adder, false);

								newPlacing.PlacingWrapper.SpawnDefault(false).Done(() =>
								{
									newPlacing.PlacingWrapper.Bounce();
								});

								WaypointManager.Mono.Add(newPlacing.PlacingWrapper);
							}
			                // THIS is needed for city to give production orders for this building in
			                // GameState.
			                GameService.ActivePlayer.City.Build(newPlayerBuilding);
			                // Opening the base on the city marks the replacement as open straight
			                // away, with no floor contracts.
			                GameService.ActivePlayer.City.OpenBaseConstruction(newPlayerBuilding);
			                
			                // For trading-canoe replacements a transport is created and bound to
			                // the new building; runtimes are then refreshed so its runtime can be
			                // found by model and spawned silently.
			                if(convertEntity.HasTag( GameTags.TRADING_CANOE ))
			                {
			                	// trading canoe is no professional, yet:
			                	var runtimeCanoeEntity = DataRepositoryExtensions.GetByID<CreatureEntity>(GameData.CreatureEntities, 37);
			                
					            var transport = Player.Staff.CreateTransport(runtimeCanoeEntity);
					            // the runtime might have not been created yet - but there's only one canoe
					            transport.playerBuildingID = newPlayerBuilding.ID;
					            NpcManager.Mono.UpdateRuntimeFromModel();
					            var runtime = NpcManager.Mono.GetRuntimeTransport(x => x.model == transport);
					            runtime.TrySilentSpawnView();
							}
						}
					}

					// DEFAULT FINISH BEHAVIOUR
					else if (uiControl != null && playerContract.FinishedByBoosting && uiControl.CanCollectContractOnClick())
					{
						// Reached when the contract was finished by boosting and the control
						// allows collecting on click; if collecting fails and no contract is
						// active, the ready animation plays instead.
						if (!uiControl.CollectMoney(false) && playerBuilding.contractQueue.GetActiveContract() == null)
						{
							checkAnimation = true;
						}

						uiControl.Focuser.Blur();
						// In the tutorial the contract window is also closed after collecting.
						if (HUDWindow.Mono.IsTutorial)
							WindowService.ContractWindow.Close(true);
					}
					else
					{
						// Every other income finish just shows the ready animation.
						checkAnimation = true;
					}

					if (checkAnimation && wrapper != null)
					{
						wrapper.PlayContractReadyAnimation();
					}
					break;

				case ContractType.MaterialIncome:
					// Stopping before playing restarts the ready animation even if one is already
					// running.
					if (wrapper != null)
					{
						wrapper.StopContractAnimation();
						wrapper.PlayContractReadyAnimation();
					}

					// FREE DRIVER WHEN CHANGING INPUT ITEM
					if (!BuildingOpeningFlowService.HasFlowRequiredItem(playerBuilding.GetBuilding()))
					{
						// When the building lacks its flow-required item, the professional
						// assigned to it is released if it is driving.
						var npc = Services.Get<NpcManager>();
						var placing = bm.GetByEntity(playerBuilding);
						// Each link in the chain is null-checked, so only a professional whose
						// assigned building is this placing's building entity matches.
						var prof = npc.GetProfessional(item => { 
								
								if (placing == null)
									return false;
								if (placing.PlayerBuildingEntity == null)
									return false;
								if (item == null)
									return false;
								if (item.model == null)
									return false;
								if (item.model.AssignedPlayerBuilding == null)
									return false;
								
								return item.model.AssignedPlayerBuilding == placing.PlayerBuildingEntity;
							});

						// Only a spawned professional whose current behaviour is a driver
						// behaviour is freed; it is set Free, sent wandering and moved to its next
						// behaviour.
						if (prof != null && prof.HasView && prof.BehaviorController.CurrentBehavior is DriverBehaviorDescription)
						{
							prof.model.OccupationStatus = OccupationStatus.Free;
							prof.SetDefaultWandering();
							prof.BehaviorController.ApplyNextBehavior();
						}
					}
					break;

				case ContractType.Build:
					// ONGOING CONSTRUCTION

					var buildOperation = DetermineBuildOperation(playerBuilding);
					// Worked example: with a three-floor layout and Floors 1 the result is
					// NoBaseConstruction, so Floors becomes 2 on the normal path.
					switch (buildOperation)
					{
						case BuildContractOperation.None:
							Debug.LogError("Unknown build operation type on contract finish");
							break;
						case BuildContractOperation.NoBaseConstruction:
						case BuildContractOperation.OpenBaseConstruction:
						// These three operations share one path: a boosted finish jumps Floors to
						// the layout's floor count and advances construction; otherwise one floor
						// is added.
						case BuildContractOperation.Upgrade:
							Debug.Log("Upgrading construction finished");
							if (playerContract.FinishedByBoosting)
							{
								var currencyType = playerContract.ForceCurrencyType;

								playerBuilding.Floors = playerBuilding.Layout.GetFloors();

								AdvanceConstruction(playerBuilding);
							}
							else
							{
								playerBuilding.Floors++;
								if (buildOperation == BuildContractOperation.OpenBaseConstruction &&
								    wrapper != null)
								{
									// Only the opening floor of a non-boosted build tells the
									// construction processor that its last floor finished.
									wrapper.constructionProcessor.OnLastFloorFinished();
								}
							}
							break;
						default:
							throw new ArgumentOutOfRangeException();
					}

					// Hover is refreshed only when both the wrapper and the control exist.
					if(wrapper != null && uiControl != null)
						uiControl.UpdateHover();
					
					break;

				// Contracts of type Unknow are logged and skipped; any value outside the enum
				// throws below.
				case ContractType.Unknow:
					Debug.LogError("Contract have unknown type!");
					break;

				default:
					throw new ArgumentOutOfRangeException("source", playerContract.Purpose, string.Empty);
			}
		}

		/// <summary>
		/// Logs the text and returns the given value, so checks can fail with a message on one
		/// line.
		/// </summary>
		protected static T Error<T>(string text, T retVal)
		{
			Debug.LogError(text);
			return retVal;
		}

		//##############################################
		// NEW
		//##############################################
		public static bool AdvanceConstruction(PlayerBuilding entity)
		{
			// ##############################################
			// Check if can move next floor and start construction

			if (entity.IsOpen)
				return Error("Cant advance construction while open!", false);

			// Open buildings are refused; with a contract present, construction must be stopped
			// and the contract ready.
			if (entity.HasContract())
			{
				if (entity.IsUnderConstruction())
					return Error("Cant advance construction while under construction!", false);
				
				if (!entity.HasReadyContract())
					return Error("Cant advance construction while don't have ready contract!", false);
			}
			// ##############################################

			// base and floor building
			if (!entity.HasBase())
			{
				//##############################################
				// Check if we have to start floor or build construction
				// FLOORS LOGIC
				var has_floors = entity.HasMinFloors();

				// Below the minimum floors, another floor contract is launched and its launch
				// result is returned.
				if(!has_floors)
				{
					return LaunchFloorConstruction(entity, false);
				}
				//##############################################

				//##############################################
				// Check base construction and open
				var hasBase = CanOpenBaseConstruction(entity) >= 0;

				// At the minimum floors, the base opens only if CanOpenBaseConstruction returns 0,
				// which also needs the open items; the construction context window is closed,
				// items consumed and the base opened on the city.
				if (hasBase)
				{
					var store = WindowRegistry.Mono.GetWindow<uGUIConstructionContextController>();
					if (store != null)
						store.Close(true);

					ConsumeOpenItems(entity);
					Player.City.OpenBaseConstruction(entity);
				}

				// Runs whether or not the base opened, with hasBase choosing between the open and
				// not-open paths; this branch always returns false.
				FinishBaseConstruction(entity, hasBase).AsPromise();
				//##############################################

				return false;
			}
			else
			{
				// A building that already has a base is reopened on the city and finished as an
				// upgrade, which returns true.
				Player.City.SetOpen(entity, true);
				FinishUpgrade(entity).AsPromise();
				return true;
			}
		}

		public static IEnumerator StartNextFloorConstruction(PlayerBuilding playerBuilding, bool upgrade)
		{
			UIBuildingControl uiControl = null;
			// Waits one frame at a time until the building's UI control exists.
			do
			{
				uiControl = UIBuildingControl.ByEntity(playerBuilding);
				if (uiControl == null)
					yield return null;
			} while (uiControl == null);

			var placingBuilding = uiControl.BuildingObject;
			// Interactions stay blocked while floors are added and workers spawned.
			placingBuilding.InteractionsBlocked = true;
			
			var constructionProcessor = placingBuilding.PlacingWrapper.constructionProcessor;
			var addedConstructionFloors = new List<ConstructionElement>();
			var overrideFloorCount = HasBaseConstructionFloorCountOverride(playerBuilding.GetBuilding());

			// Without a layout exactly one floor is added; with an override that many are added;
			// otherwise the processor matches the layout modules and reports the floors it added.
			if (playerBuilding.Layout == null)
			{
				yield return Promise.Yield(constructionProcessor.AddFloor().Tap( x => addedConstructionFloors.Add(x)));
			}
			else if (overrideFloorCount.HasValue)
			{
				for (int i = 0; i < overrideFloorCount.Value; i++)
				{
					yield return Promise.Yield(constructionProcessor.AddFloor().Tap( x => addedConstructionFloors.Add(x)));
				}
			}
			else
			{
				yield return constructionProcessor.UpdateConstructionToMatchModules(playerBuilding, addedConstructionFloors, upgrade);
			}

			// Each newly added floor gets a worker, one after another.
			for (int i = 0; i < addedConstructionFloors.Count; i++)
			{
				var addedConstructionFloor = addedConstructionFloors[i];
				yield return constructionProcessor.SpawnWorker(addedConstructionFloor);
			}
			
			// Upgrades leave interactions blocked; only the base path unblocks them here.
			if (!upgrade)
				placingBuilding.InteractionsBlocked = false;
		}

		/// <summary>
		/// Returns a fixed floor count for one building ID and null for all others; a value makes
		/// StartNextFloorConstruction add that many floors instead of matching layout modules.
		/// </summary>
		public static int? HasBaseConstructionFloorCountOverride(BuildingEntity buildingEntity)
		{
			if (buildingEntity.ID == 745)
				return 2;
			
			return null;
		}

		protected static IEnumerator FinishBaseConstruction(PlayerBuilding playerBuilding, bool openConstruction)
		{
			// The UI control is read once without waiting, so it must exist when this coroutine
			// starts.
			var uiControl = UIBuildingControl.ByEntity(playerBuilding);
			var placingBuilding = uiControl.BuildingObject;
			var wrapper = placingBuilding.PlacingWrapper;
			var isRequiredProfBuilding = BuildingOpeningFlowService.IsFlowBuilding(wrapper.placingBuilding.PlayerBuildingEntity);
			bool buildBaseConstruction = true;
			buildBaseConstruction &= !isRequiredProfBuilding;
			var lastContract = playerBuilding.Contract;

			// Worked example: a non-flow building with no construction elements and a contract not
			// finished by boosting gives false, so no base construction is built.
			buildBaseConstruction &= wrapper.constructionProcessor.ConstructionElements.Count > 0 || (lastContract != null && lastContract.FinishedByBoosting);
			
			// Some buildings have flow that starts on last construction floor
			if (isRequiredProfBuilding && !openConstruction)
			{
				buildBaseConstruction = true;
			}

			// A coin boost skips the floor-by-floor path, so the missing floors are laid out here
			// before the base is built.
			if (lastContract != null && lastContract.FinishedByBoosting && lastContract.ForceCurrencyType == CurrencyType.Coins)
			{
				yield return StartNextFloorConstruction(playerBuilding, false);
			}
			
			if (buildBaseConstruction)
			{
				wrapper.BuildBaseConstruction().AsPromise();
			}
			
			if (openConstruction)
			{
				// Flow buildings keep their construction elements; others wait for removal before
				// the opening steps.
				if (!BuildingOpeningFlowService.IsFlowBuilding(playerBuilding)) // Flow buildings need it for a while
					yield return wrapper.constructionProcessor.RemoveConstruction().AsPromise();
				
				AITools.ConstructionFinished(playerBuilding);
				QuestService.Advance(ConstructionAdvanceData.FromBuilding(playerBuilding, ConstractionAction.Open));
				// When a build intent takes over the UI, the finished routine and highlight
				// removal are skipped.
				var hasIntent = OnOpenBaseConstruction(playerBuilding);
				if (!hasIntent)
				{
					wrapper.OnBuildingConstructionFinished().AsPromise();
					if(uiControl)
						HighlightService.HighlightOff(uiControl.gameObject);
				}

				wrapper.DispatchBuildingOpened();

				wrapper.LaunchOpenConstructionFlow();
				//##############################################
				// PROFESSIONAL SPAWN

				var needProf = wrapper.placingBuilding.BuildingEntity.HasWorkingProfessional();
				needProf &= placingBuilding.PlayerBuildingEntity.GetBuilding().RequireItems.IsNullOrEmpty();
				
				if (needProf)
				{
					var npc = Services.Get<NpcCityManager>();
					var prof = npc.CreateBoundProfessional(playerBuilding);
					if (prof != null && AITools.RequiresStaticProfessional(playerBuilding))
					{
						prof.model.IsQualified = true;
						npc.SpawnProfessionalNearBuilding(prof);
					}
				}
				// END PROFESSIONAL SPAWN
				//##############################################
				
				if (!DropService.Notify(playerBuilding, DropEvent.Finish))
				{
					Debug.LogError(string.Format("Fail to drop items on {0} event!", DropEvent.Finish));
				}

				//##############################################
				// BUILDING CREATE INCOME CONTRACT

				var category = playerBuilding.GetBuilding().Category;
				if (category == BuildingClass.None)
				{
					var commerceService = lazyCommerce.Service;
					var playerContract = commerceService.CreateContract(playerBuilding, 1);
					if (commerceService.CanLaunchContract(playerContract) >= 0)
					{
						commerceService.LaunchContract(playerContract);
					}
				}
				// END BUILDING CREATE INCOME CONTRACT
				//##############################################
			}
			else
			{
				// When not opening, flow buildings are marked finished and their professional goes
				// out.
				if(BuildingOpeningFlowService.IsFlowBuilding(wrapper.placingBuilding.PlayerBuildingEntity))
				{
					BuildingOpeningFlowService.BuildingFinished(wrapper.placingBuilding);
					AITools.ProfessionalGoesOut(wrapper.placingBuilding.PlayerBuildingEntity);
				}
			}

			// The finished contract leaves the queue only after all steps above, including the
			// awaited ones.
			playerBuilding.contractQueue.Dequeue();

			placingBuilding.BuildingIconManager.UpdateHoverPoint();
			placingBuilding.BuildingIconManager.UpdateHover();
			
			// The building is focused outside the tutorial only.
			if (!HUDWindow.Mono.IsTutorial)
			{
				placingBuilding.BuildingIconManager.Focuser.FocusOrUpdate();
			}
			yield return null;
		}


		protected static IEnumerator FinishUpgrade(PlayerBuilding playerBuilding)
		{
			var contract = playerBuilding.Contract;
			// Without a contract the upgrade finish does nothing and nothing is dequeued.
			if (contract == null)
				yield break;

			UIBuildingControl uiControl = null;
			do
			{
				uiControl = UIBuildingControl.ByEntity(playerBuilding);
				if (uiControl == null)
					yield return null;
			} while (uiControl == null);

			var placingBuilding = uiControl.BuildingObject;
			var wrapper = placingBuilding.PlacingWrapper;

			// Floors are recalculated first because the request asks for one more: a recalculated
			// 3 requests 4.
			playerBuilding.RecalculateFloors();

			// Flow buildings skip the visual rebuild and construction removal.
			if (BuildingOpeningFlowService.IsFlowBuilding(playerBuilding) == false)
			{
				var request = new BuildingOperationRequest(playerBuilding)
				{
					Floors = playerBuilding.Floors + 1,
						AnimateFloors = true,
						NoRoof = false,
						AssignDecor = true,
						TriggerConstruction = false,
						TriggerConstructionMovement = true,
						Upgrade = true,
						Open = true,
				};

				// The executor and the construction removal run in order, each awaited before the
				// next.
				yield return wrapper.NewExecutor(request).AsPromise();

				yield return wrapper.constructionProcessor.RemoveConstruction().AsPromise();
			}

			// Recalculated again after the rebuild, then the finished contract is dequeued.
			playerBuilding.RecalculateFloors();
			playerBuilding.contractQueue.Dequeue();

			Debug.Log("UPGRADE COMPLETE!");

			DropService.Notify(playerBuilding, DropEvent.Upgrade, true);
			
			QuestService.Advance(ConstructionAdvanceData.FromBuilding(playerBuilding, ConstractionAction.Upgrade));

			// Upgrading the capitol moves the city entity's era up by one.
			if (placingBuilding == BuildingManager.GetCapitol())
			{
				Player.City.Entity.SetEra(Player.City.Entity.Era + 1);
			}
		}
		
		public static IEnumerator LaunchUpgradeRoutine(PlayerBuilding playerBuilding)
		{
			// The UI control is looked up twice without waiting, so it must already exist.
			var wrapper = UIBuildingControl.ByEntity(playerBuilding).BuildingWrapper;
			var placingBuilding = UIBuildingControl.ByEntity(playerBuilding).BuildingObject;
			placingBuilding.InteractionsBlocked = true;

			playerBuilding.RecalculateFloors();
			
			// Runs the executor with construction and movement triggers, no roof, and the floor
			// count just recalculated.
			yield return wrapper.NewExecutor(new BuildingOperationRequest(playerBuilding)
			{
				TriggerConstruction = true, NoRoof = true, Floors = playerBuilding.Floors, TriggerConstructionMovement = true, Upgrade = true
			});
		}

		//##############################################
		// LAUNCHING CONTRACT
		//##############################################

		//### BASE CONSTRUCTION LAUNCHER
		public static bool LaunchBaseConstruction(PlayerBuilding entity)
		{
			if (entity.HasBase)
				return Error("Building already has base!", false);

			if (entity.HasContract())
				return Error("Building already has another contract!", false);

			// Refused when the building has a base or any contract; otherwise it is a plain
			// non-upgrade floor construction.
			if (!LaunchFloorConstruction(entity, false))
				return Error("Fail to launch floor construction!", false);

			return true;
		}

		//### UPGRADE CONSTRUCTION LAUNCHER
		public static bool LaunchUpgrade(PlayerBuilding entity, bool errorLog = true)
		{
			// Validation logs by default here, unlike calling CanLaunchUpgrade directly.
			if (CanLaunchUpgrade(entity, errorLog) == false)
				return false;

			// Without a free worker, one is acquired and the same call is retried when that
			// promise completes; this call returns false.
			if (!GameService.ActivePlayer.Staff.HasFreeWorker())
			{
				AITools.AcquireWorker().Done(() => { LaunchUpgrade(entity, errorLog); });
				return false;
			}

			// The building is closed in the city before the floor contract launches.
			Player.City.SetOpen(entity, false);

			Debug.LogError("Have to add extra floor to data here");
			LaunchFloorConstruction(entity, true);

			// The upgrade routine runs alongside the floor coroutine started by
			// LaunchFloorConstruction.
			LaunchUpgradeRoutine(entity).AsPromise();
			return true;
		}

		//### FLOOR CONSTRUCTION LAUNCHER
		protected static bool LaunchFloorConstruction(PlayerBuilding playerBuilding, bool upgrade)
		{
			// The visual floor coroutine starts first, then the current contract is disposed and
			// dequeued so the queue no longer holds it when the new floor contract launches.
			StartNextFloorConstruction(playerBuilding, upgrade).AsPromise();
			playerBuilding.Contract.TryDispose();
			playerBuilding.contractQueue.Dequeue();

			// ##############################################
			// PLAYER LEVEL is used just ONLY here - only one place
			var buildTime = BuildingCalc.GetFloorBuildTime(playerBuilding.GetBuilding(), Player);

			// ##############################################

			var contractFloor = ContractServiceSys.CreateContract(playerBuilding.ID, 0, buildTime);
			var result = playerBuilding.Player.Commerce.LaunchContract(contractFloor);

			// True when the commerce launch code is non-negative.
			return result >= 0;
		}

		//##############################################
		// OPEN BUILDING
		//##############################################

		protected static bool ConsumeOpenItems(PlayerBuilding playerBuilding)
		{
			// Items are withdrawn one by one; the first failure stops the loop and returns false
			// with a log.
			var buildingEntity = playerBuilding.GetBuilding();
			foreach (var requireItem in buildingEntity.RequireItems)
				if (!GameService.ActivePlayerService.Withdraw(requireItem))
					return Error(string.Format("Fail to consume construction item: {0}", requireItem), false);

			return true;
		}

		public static int CanOpenBaseConstruction(PlayerBuilding entity)
		{
			// Checks run in order and the first failure decides the code: -1 open, -2 has base, -3
			// under construction, -4 contract not ready, -5 missing items, 0 otherwise; an open
			// building with a base gives -1.
			if (entity.IsOpen)
				return -1;

			if (entity.HasBase())
				return -2;

			if (entity.IsUnderConstruction())
				return -3;

			if (entity.HasContract() && !entity.HasReadyContract())
				return -4;

			if (!HasBaseOpenItems(entity))
				return -5;

			return 0;
		}

		/// <summary>
		/// Maps the codes from CanOpenBaseConstruction to their keys; 0 or any other code gives
		/// UNKNOWN_ERROR.
		/// </summary>
		public static string GetOpenConstructionErrorText(int errorCode)
		{
			switch (errorCode)
			{
				case -1:
					return ALREADY_OPEN;
				case -2:
					return ALREADY_HAS_BASE;
				case -3:
					return IS_UNDER_CONSTRUCTION;
				case -4:
					return HAS_CONTRACT_NOT_READY;
				case -5:
					return NO_ITEMS;
				default:
					return UNKNOWN_ERROR;
			}
		}

		/// <summary>
		/// The first failing rule picks the message: the building must be open, its floors within
		/// MinFloors up to but not including MaxFloors, and its category None, Business, Factory or
		/// Material. With MaxFloors 3 and Floors 3 the message is the max-upgrade one.
		/// </summary>
		public static bool CanLaunchUpgrade(PlayerBuilding entity, bool errorLog = false)
		{
			var buildingEntity = entity.GetBuilding();
			var settings = buildingEntity.GetSettings();
			string errMsg;

			if (!entity.IsOpen)
				errMsg = "Can't launch upgrade construction while building is not open!";
			else if (entity.Floors < settings.MinFloors)
				errMsg = "Can't launch upgrade without base!";
			else if (entity.Floors >= settings.MaxFloors)
				errMsg = "Building already has max upgrade!";
			else if (buildingEntity.Category != BuildingClass.None
			         && buildingEntity.Category != BuildingClass.Business
			         && buildingEntity.Category != BuildingClass.Factory
			         && buildingEntity.Category != BuildingClass.Material)
				errMsg = "Cannot upgrade this category: " + buildingEntity.Category;
			else
			{
				return true;
			}

			if (errorLog)
				Debug.LogError(errMsg);

			return false;
		}

		/// <summary>
		/// A null entity fails, while a null or empty requirement list passes; each entry must be
		/// matched by at least its Count in the inventory.
		/// </summary>
		public static bool HasBaseOpenItems(PlayerBuilding entity)
		{
			if (entity == null)
				return false;

			var buildingEntity = entity.GetBuilding();
			var requirement = buildingEntity.RequireItems;
			if (requirement == null)
				return true;

			var inv = Player.Inventory;
			
			foreach (var item in requirement)
			{
				if (inv.Count(item) < item.Count)
					return false;
			}

			return true;
		}

		//##############################################
		// MANAGEMENT: STUFFS FOR CONTRACT QUEUE
		//##############################################
		public static bool BoostConstruction(PlayerBuilding entity, CurrencyType currency)
		{
			if (entity == null)
				return false;

			var buildingEntity = entity.GetBuilding();
			// The boost price depends on the building, the currency and the building's owner; if
			// it cannot be paid, the bank opens on the coins or money tab and nothing changes.
			var price = BuildingCalc.GetFloorBoostPrice(buildingEntity, currency, entity.Player);

			if (Player.CanWithdraw(price, currency) == false)
			{
				var bank = WindowService.BankWindow;
				bank.TabToSelect = currency == CurrencyType.Coins ? BankTabId.Coins : BankTabId.Money;
				bank.Clenup();
				bank.Open(true).ToFront();
				return false;
			}

			// The entity starts as Void and stays so for CurrencyType.None; only Money and Coins
			// map to a real entity.
			var gec = new GameEntityCount(GameEntity.Void, price);

			switch (currency)
			{
				case CurrencyType.None:
					// do nothing
					break;
				case CurrencyType.Money:
					gec.entity = GameEntity.Money;
					break;
				case CurrencyType.Coins:
					gec.entity = GameEntity.Coins;
					break;
				default:
					throw new ArgumentOutOfRangeException("currency", currency, null);
			}

			if (PlayerService.Withdraw(gec) == false)
				return Error("BoostConstruction: fail to withdraw funds!", false);

			// Funds are withdrawn before the boost runs, so the NoConsume step never charges
			// again.
			return BoostConstructionNoConsume(entity, currency);
		}

		/// <summary>
		/// A ready contract is left alone; otherwise the currency is recorded on the contract for
		/// DetermineBuildOperation and FinishBaseConstruction to read, and Money or Coins start a
		/// speedup flow, passing true when the building is not focused.
		/// </summary>
		protected static bool BoostConstructionNoConsume(PlayerBuilding entity, CurrencyType currency)
		{
			if (entity == null || entity.Contract == null)
				return false;

			var buildingEntity = entity.GetBuilding();
			if (entity.Contract.view.Data.IsReady)
				return true;

			entity.Contract.ForceCurrencyType = currency;
			switch (currency)
			{
				case CurrencyType.Money:
				case CurrencyType.Coins:
				{
					var uic = UIBuildingControl.ByEntity(entity).BuildingObject;
					var flow = new FlowConstructionSpeedup(entity);
					{
						flow.playerContract = entity.Contract;
					}
					flow.AssignToBuilding(uic.Focuser().IsFocused == false);
				}
					break;
			}

			return true;
		}

		/// <summary>
		/// Makes the same decision as the start of OnOpenBaseConstruction without its UI steps: if
		/// the intent targets this building's own type, the intent is cleared and false returned.
		/// </summary>
		public static bool CanBuildIntentConstruction(PlayerBuilding playerBuildingEntity)
		{
			var intent = IntentService.BuildConstruction;
			if (intent == null || intent.Building == null)
				return false;

			if (intent.Building == playerBuildingEntity.GetBuilding())
			{
				intent.Clear();
				return false;
			}

			var resourceIntent = intent.Resources;
			var city = Player.City;
			if (city.CanSupply(intent.Building))
			{
				// Prevent building it if the resource building is closed awaiting for something
				// when there's intent to build them
				if (resourceIntent.Find != null)
				{
					var resourceBuilding = resourceIntent.Find.playerBuilding;
					// A found resource building that is still closed blocks the intent.
					if (resourceBuilding != null && resourceBuilding.IsOpen == false)
					{
						return false;
					}
				}
				
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns true when a build or resource intent takes over the UI after a base opens, which
		/// makes FinishBaseConstruction skip its finished routine.
		/// </summary>
		public static bool OnOpenBaseConstruction(PlayerBuilding entity)
		{
			var intent = IntentService.BuildConstruction;
			if (intent == null || intent.Building == null)
				return false;

			if (intent.Building == entity.GetBuilding())
			{
				intent.Clear();
				return false;
			}

			var resourceIntent = intent.Resources;
			var city = Player.City;
			if (city.CanSupply(intent.Building))
			{
				// Prevent building it if the resource building is closed awaiting for something
				// when there's intent to build them
				if (resourceIntent.Find != null)
				{
					var resourceBuilding = resourceIntent.Find.playerBuilding;
					if (resourceBuilding != null && resourceBuilding.IsOpen == false)
					{
						return false;
					}
				}

				// Clears the active build, focuses the store if hidden, unlocks the camera and
				// focuses the intent building in the store.
				BuildService.Active.Clear();

				var store = WindowService.StoreUI;

				if (!store.Visible)
				{
					store.Focus();
				}

				ConstructionsWindowTools.UnlockCameraView();

				if (store != null)
				{
					WindowTools.constructions.CanApplySliderValues = false;
					store.FocusConstruction(intent.Building.ID);
				}

				return true;
			}

			if (resourceIntent.Find != null)
			{
				if (resourceIntent.Find.building == entity.GetBuilding())
				{
					// While this building is the one the resource intent needs and fewer are
					// complete than required, the store is focused on it; with 1 of 3 complete the
					// log reads 1/3.
					if (resourceIntent.Complete < resourceIntent.Find.count)
					{
						Debug.Log(string.Format("BUILD {1} {2}/{3} TO GET {0}", resourceIntent.RequireType, entity.GetBuilding().GetNameWithID(), resourceIntent.Complete, resourceIntent.Find.count));
						
						
						var store = WindowService.StoreUI;

						if (store != null)
						{
							store.FocusConstruction(entity.BuildingID);

							store.Focus();
							
							store.Repaint(false);
						}

						return true;
					}
				}
				else
				{
					// A resource intent that points at another building is cleared.
					resourceIntent.Clear();
				}
			}

			if (resourceIntent.Find != null)
			{
				// Only the Open action reports a lack of city resource; Build, Upgrade and None do
				// nothing, and any other value throws.
				switch (resourceIntent.Find.action)
				{
					case ResourceFinder.DoAction.Open:
						CityService.LackCityResource(resourceIntent.RequireType, resourceIntent.RequireCount);
						break;
					case ResourceFinder.DoAction.None:
					case ResourceFinder.DoAction.Build:
					case ResourceFinder.DoAction.Upgrade:
						break;
					default:
						throw new ArgumentOutOfRangeException(string.Empty, resourceIntent.Find.action, string.Empty);
				}
			}

			return false;
		}

		//##############################################
		// HELPERS
		//##############################################

		public static BuildContractOperation DetermineBuildOperation(PlayerBuilding playerBuilding)
		{
			// The target floor count comes from the layout, or from MinFloors when there is none.
			var layout = playerBuilding.Layout;
			int floors;
			var minFloors = playerBuilding.GetBuilding().GetSettings().MinFloors;
			if (layout == null)
				floors = minFloors;
			else 
				floors = layout.GetFloors();

			var contract = playerBuilding.Contract;
			// Worked example: target 3 gives NoBaseConstruction at Floors 1, OpenBaseConstruction
			// at Floors 2 and Upgrade at Floors 3; a coin boost below MinFloors always opens the
			// base, and None is never returned.
			if (contract.ForceCurrencyType == CurrencyType.Coins && playerBuilding.Floors < minFloors)
			{
				return BuildContractOperation.OpenBaseConstruction;
			}
			
			var nextFloor = playerBuilding.Floors + 1;
			if(nextFloor > floors)
				return BuildContractOperation.Upgrade;
			if (nextFloor == floors)
				return BuildContractOperation.OpenBaseConstruction;

			return BuildContractOperation.NoBaseConstruction;
		}

		[Obsolete("Not needed anymore, use AdvanceConstruction")]
		public static bool MoveNextFloor(PlayerBuilding entity, bool openConstruction)
		{
			// Open buildings are refused; otherwise Floors is raised by one before construction
			// advances.
			if (entity.IsOpen)
			{
				Debug.LogError(string.Format("Trying to move next floor on construction with UID:{0} ID:{1} when it's open!",
					entity.ID, entity.BuildingID));
				return false;
			}

			entity.Floors++;

			return AdvanceConstruction(entity);
		}

		public static class Cheats
		{
			public static void OpenBaseConstruction(PlayerBuilding entity)
			{
				var minFloors = entity.GetBuilding().GetSettings().MinFloors;

				// Repeats MoveNextFloor, each call adding a floor, until the building is open and
				// has at least MinFloors floors.
				while (entity.IsOpen == false || entity.Floors < minFloors)
					MoveNextFloor(entity, entity.Floors + 1 >= minFloors);
			}
		}
	}
}

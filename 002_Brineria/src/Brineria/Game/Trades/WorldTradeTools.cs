/*
 * Builds a generated player save from a WorldTrade and sorts tradeable items into categories.
 * GenerateSave first fills a PlayerCityRequirements through FillCityRequirements, using the trade
 * rewards, the quest objectives and the buildings unlocked at the player's level. It then creates
 * a default save, deposits the trade rewards and subtracts buildings the starting city already
 * has. The remaining requirements go to an IslandGenerator, and the save is completed
 * asynchronously. GetAvailableItems tags items with a WorldTradeItemType, and FilterNeededItems
 * and FilterItemByType append subsets of that list to a caller-supplied buffer.
 */
namespace Brineria.Game.Trades
{
	using System;
	using UnityEngine;
	using Brineria.Game.Jobs;
	using Brineria.Game.Network;
	using BRARIMEX;
	using BRARIMEX.Collections;
	public class WorldTradeTools 
	{
		/// <summary>
		/// Writes building requirements in three passes. The first covers production buildings for
		/// the player-actor trade rewards. The second covers buildings, switches and territories
		/// named by quest objectives. The third covers every building without the NOGEN tag whose
		/// level is at or below the player's. How repeated IDs combine is left to
		/// PlayerCityRequirements.
		/// </summary>
		public void FillCityRequirements(WorldTrade trade,PlayerCityRequirements requirements)
		{
			requirements.playerLevel = trade.playerInfo.level;
			requirements.playerName = trade.playerInfo.name;
			var rewards = DynamicArray<GameEntityCount>.Lazy.Get();
			for(int i=0;i<trade.Trades.size;i++)
			{
				PlayerTrade playerTrade = trade.Trades.array[i];
				for(int j=0;j<playerTrade.Reward.size;j++)
				{
					var reward = playerTrade.Reward.array[j];
					if (reward.IsPlayerActor)
					{
						rewards.Add(reward.item);
					}
				}
			}
			GameEntityTools.Minify(rewards,true);
			var responses = DynamicArray<ItemResponse>.Lazy.Get();
			var buildings = DynamicArray<BuildingEntity>.Lazy.Get();
			// Each lookup asks for a single unit of the reward item, since count is set to 1
			// below, and includes job sources. The real amount is kept in total.
			var request = new ItemRequest()
			{
				delivery = GameEntityTransfer.Player(GameEntityCount.Void),
				findInJobs = true,
				mode = ItemMode.Collect 
			};
			for(int i=0;i<rewards.size;i++)
			{
				GameEntityCount itemCount = rewards.array[i];
				// Example: a reward of 10 units, with a response naming 2 buildings and a job
				// whose reward count is 3, gives 10/2 = 5, then 5/3 ≈ 1.67. That rounds up to 2 on
				// each of the 2 buildings.
				float divide = itemCount.count;
				float total = divide;
				itemCount.count = 1;
				request.delivery.item = itemCount;
				responses.Clear();
				CollectionItemTools.Mono.LookupItem(request,responses);
				// divide starts again from the reward count for each response.
				for(int j=0;j<responses.size;j++)
				{
					ItemResponse itemResponse = responses.array[j];
					buildings.Clear();
					itemResponse.GetBuildings(buildings);
					// If a response has no buildings, this float division yields infinity. The
					// loop over buildings then runs zero times, so nothing is recorded for that
					// response.
					divide = total/buildings.size;
					JobEntity job = itemResponse.job;
					if (job != null && job.reward.Count>0)
					{
						divide/=job.reward.Count;
					}
					// Rounding up keeps each building's share at or above its fractional need.
					int quntity = Mathf.CeilToInt(divide); 
					for(int k=0;k<buildings.size;k++)
					{
						BuildingEntity building = buildings.array[k];
						requirements.UpdateBuildingRequirement(building.ID,quntity);
					}
				}
			}
			// Only rewards is returned here. The buildings buffer is reused by the quest pass and
			// returned at the end.
			DynamicArray<GameEntityCount>.Lazy.Return(ref rewards);
			var enumarator = GameData.Quests.GetEnumerator();
			while(enumarator.MoveNext())
			{
				IQuestEntity quest = enumarator.Current;
				if (quest==null)
				{
					continue;
				}
				for(int i=0;i<quest.Tasks.Count;i++)
				{
					IQuestTaskEntity task = quest.Tasks[i] as IQuestTaskEntity;
					if (task==null)
					{
						continue;
					}
					// Build and Open construction objectives each require one of the target
					// building. Other actions record nothing but still skip the remaining checks.
					var constructObj = task.Objective as ConstructionObjective;
					if (constructObj!=null)
					{
						switch(constructObj.Action)
						{
							case ConstractionAction.Build:
							case ConstractionAction.Open:
								requirements.UpdateBuildingRequirement(constructObj.Entity.ID,1);
								break;
						}
						continue;
					}
					var jobObj  = task.Objective as JobObjective;
					if (jobObj!=null)
					{
						JobEntity jobEnt;
						if (!jobObj.Entity.AsJob(out jobEnt))
						{
							continue;
						}
						// For this job ID, every building holding the contract job is switched to
						// 0 instead of to a construction.
						if (jobEnt.ID == 268)
						{
							buildings.Clear();
							CollectionItemTools.Mono.GetBuildingWithContractJob(jobObj.Entity.ID,buildings);
							for(int j=0;j<buildings.size;j++)
							{
								var building = buildings.array[j];
								requirements.SwitchBuilding(building.ID,0);
							}
							continue;
						}
						// For restoration jobs, each strict reward that is a construction switches
						// every building holding the job to that construction's ID. A job
						// objective matching neither branch falls through to the CityObjective
						// cast, which fails.
						if (jobEnt.IsRestorationJob)
						{
							foreach(var rewardItem in jobEnt.reward)
							{
								if (rewardItem.IsStrict())
								{
									GameEntityCount reward = rewardItem.Reward;
									BuildingEntity newBuilding;
									if (reward.entity.AsConstruction(out newBuilding))
									{
										buildings.Clear();
										CollectionItemTools.Mono.GetBuildingWithContractJob(jobObj.Entity.ID,buildings);
										for(int j=0;j<buildings.size;j++)
										{
											var building = buildings.array[j];
											requirements.SwitchBuilding(building.ID,newBuilding.ID);
										}
									}
								}
							}
							continue;
						}
					}
					var cityObj = task.Objective as CityObjective;
					if (cityObj!=null)
					{
						switch(cityObj.Action)
						{
							case  CityAction.OpenTerritory:
							// AddUnique with the integer comparer keeps each territory ID once.
							requirements.OpenTerritories.AddUnique(cityObj.Entity.ID, Int32Comparer.Default);
							break;
						}
						continue;
					}
				}
			}
			var buildingItemenum = GameData.Buildings.GetEnumerator();
			while(buildingItemenum.MoveNext())
			{
				BuildingEntity buildingDefault =  buildingItemenum.Current;
				if (buildingDefault==null)
				{
					continue;
				}
				if (TagUtility.HasTag(buildingDefault,GameTags.NOGEN))
				{
					continue;
				}
				if (buildingDefault.Level<=trade.playerInfo.level)
				{
					requirements.UpdateBuildingRequirement(buildingDefault.ID,1);
				}
			}
			DynamicArray<BuildingEntity>.Lazy.Return(ref buildings);
			ItemResponse.Lazy.ReturnAllNotNull(ref responses);
		}
		/// <summary>
		/// Requires buildings for count units of an item. The units are split over the job's
		/// per-run yield and rounded up. It then recurses into the item entries of the job's price,
		/// but only while the item's Tier is above zero.
		/// </summary>
		private void FillItemDependencies(ItemEntity itemEntity,int count,PlayerCityRequirements requirements)
		{
			JobEntity job = itemEntity.ProduceJob;
			if (job == null) 
			{
				return;
			}

			var buildings = DynamicArray<BuildingEntity>.Lazy.Get();
			CollectionItemTools.Mono.GetBuildingWithContractJob(job.ID,buildings);
			for(int i=0;i<buildings.size;i++)
			{
				BuildingEntity building = buildings.array[i];
				float divide = count;
				// Example: 7 units from a job yielding 2 per run gives ceil(3.5) = 4 on each
				// building with that job. A yield of 0 leaves the count undivided.
				int jobReward = job.GetRewardCount(itemEntity);
				if (jobReward>0)
				{
					divide/=jobReward;
				}
				requirements.UpdateBuildingRequirement(building.ID,Mathf.CeilToInt(divide));
			}
			DynamicArray<BuildingEntity>.Lazy.Return(ref buildings);
			if (itemEntity.Tier<=0)
			{
				return ;
			}
			foreach(GameEntityCount pric in job.price)
			{
				ItemEntity item;
				if (pric.entity.AsItem(out  item))
				{
					FillItemDependencies(item,pric.count,requirements);
				}
			}
		}
		public struct WorldTradeItem
		{
			public ItemEntity item;
			public WorldTradeItemType type;
		}
		protected static WorldTradeTools mono;
		/// <summary>
		/// Creates the shared instance on first read and reuses it afterward.
		/// </summary>
		public static WorldTradeTools Mono 
		{
			get
			{ 
				return mono ?? (mono = new WorldTradeTools());
			}
		}

		public WorldTradeTools(){}

		/// <summary>
		/// Returns a future for the new save. The player ID is one above the current maximum. The
		/// money and coin balances start at 0 before the trade rewards are deposited, and the intro
		/// is marked as done.
		/// </summary>
		public IFuture<PlayerSave> GenerateSave(WorldTrade trade,bool autoLoad= true)
		{
			var requirements = new PlayerCityRequirements();
			requirements.Init();
			FillCityRequirements(trade,requirements);
			int id = GameFileServer.Active.GetMaxPlayerID()+1;

			GameSaveService savesService = GameService.Active.SaveService;
			PlayerSave save  = savesService.CreateDefaultPlayerSave(id);
			Player player = save.player;
			player.Level = trade.playerInfo.level;
			int xpToNextlevel = GameData.DynamicConfig.player.GetNextLevelDeltaXP(player.Level);

			// The integer overload of Range excludes its upper bound, so XP lands between 1 and
			// xpToNextlevel - 1, within the current level.
			player.XP = UnityEngine.Random.Range(1,xpToNextlevel);
			player.Money = 0;
			player.Coins = 0;
			save.profile.name = trade.playerInfo.name;
			save.PlayerIntroEntity.done = true;
			save.Tutorial.PlayedIntro =new DynamicArray<string>()
			{
				GameLevels.Default
			};
			for(int i=0;i<trade.Trades.size ;i++)
			{
				PlayerTrade playerTrade = trade.Trades.array[i];
				// All rewards are deposited here, including those that are not player-actor
				// rewards and so were left out of the requirements.
				foreach(GameEntityTransfer reward in playerTrade.Reward)
				{
					player.Deposit(reward,GameTransferGenesis.Default,true);
				}
			}
			// Each building already in the default city lowers its requirement by one, so the
			// generator places only the remainder.
			foreach(var building in player.City.Entity.buildings)
			{
				requirements.RemoveBuildingReqirement(building.Value.BuildingID,1);
			}

			IslandGenerationParameters parameters = new IslandGenerationParameters()
			{
				save = save,
				buildingEntities = 	requirements.Buildings,
				restorations = requirements.Restorations
			};
			IslandGenerator generator = new IslandGenerator(parameters);
			// Once generation completes, the generator writes into the save, which is optionally
			// loaded. Finally runs requirements.Cleanup after that callback.
			return generator.Complete.Return(()=>
			{
				generator.FillPlayerSave(save);
				if (autoLoad)
				{
					LoadSave(save);
				}
				return save;
			}).Finally(requirements.Cleanup);
		}

		public void LoadSave(PlayerSave save)
		{
			Player player = save.CreatePlayer();
			GameService.Active.GoToPlayerCity(player);
		}
		/// <summary>
		/// Appends every world-gen item up to the player's level. The type checks run in order:
		/// resource type 4 comes before 5, and both come before the night-only check. An item
		/// matching none keeps Default.
		/// </summary>
		public void GetAvailableItems(PlayerInfo player,DynamicArray<WorldTradeItem> buffer)
		{
			var itemBuffer = DynamicArray<ItemEntity>.Lazy.Get();
			AvailableItemsRequest request = new AvailableItemsRequest(){maxLevel = player.level,gen = ItemGenType.World};
			CollectionItemTools.Mono.GetAvailableItems(request,itemBuffer);
			for(int i=0;i<itemBuffer.size;i++)
			{
				ItemEntity item = itemBuffer.array[i];
				WorldTradeItemType itemType = WorldTradeItemType.Default;
				if (item.ResourceTypeID == 4)
				{
					itemType = WorldTradeItemType.Tools;
				}
				else if (item.ResourceTypeID == 5)
				{
					itemType = WorldTradeItemType.Special;
				}
				else if (item.IsOnlyNightProduct)
				{
					itemType = WorldTradeItemType.Night;
				}
				buffer.Add(
					new WorldTradeItem()
					{
						item = item,
						type = itemType
					}
				);
			}
			DynamicArray<ItemEntity>.Lazy.Return(itemBuffer);
		}
		/// <summary>
		/// Collects the price items of active village trades and of trades offered by traders
		/// available and present now in the player's current city, skipping trades on cooldown. It
		/// then appends the available items whose item is in that set.
		/// </summary>
		public void FilterNeededItems(Player player,DynamicArray<WorldTradeItem> availableItems,DynamicArray<WorldTradeItem> buffer)
		{
			var trades = player.Trades.ActiveVillageTrades;
			int cityID = player.City.ID;
			var itemBuffer = DynamicArray<ItemEntity>.Lazy.Get();
			for(int i=0;i<trades.size;i++)
			{
				GetNeededItemsForTrade(trades.array[i],itemBuffer);
			}

			var traders = player.Traders.Traders;
			for(int i=0;i<traders.size;i++)
			{
				PlayerTrader trader = traders.array[i];
				var presence = trader.Locations;
				if(presence!=null)
				{
					for(int j=0;j<presence.size;j++)
					{
						PlayerTraderPresence trad = presence.array[j];
						if(trad.IsAvailable && trad.PresentHereNow &&  trad.Entity.cityID == cityID)
						{
							for(int k=0;k<trad.Trades.size;k++)
							{
								var tradeInstance = trad.Trades.array[k] ;
								if(tradeInstance.IsOnCooldown)
								{
									continue;
								}
								GetNeededItemsForTrade(tradeInstance.PlayerTrade,itemBuffer);
							}
						}
					}
				}

			}

			for(int i=0;i<availableItems.size;i++)
			{
				WorldTradeItem worldItem = availableItems.array[i];
				if (itemBuffer.Contains(worldItem.item))
				{
					buffer.Add(worldItem);
				}
			}
			DynamicArray<ItemEntity>.Lazy.Return(ref itemBuffer);
		}
		private void GetNeededItemsForTrade(PlayerTrade playerTrade,DynamicArray<ItemEntity> buffer)
		{
			// Null, complete or skipped trades add nothing. AddUniqueObject stops an item that
			// appears in several trades from being listed twice.
			if(playerTrade==null || playerTrade.IsComplete || playerTrade.IsSkipped)
			{
				return;
			}
			for(int i=0;i<playerTrade.Price.Count;i++)
			{
				GameEntityCount priceItem = playerTrade.Price[i];
				if (priceItem.entity.type == GameEntity.ITEM)
				{
					buffer.AddUniqueObject(priceItem.entity.AsItem());
				}
			}			
		}
		/// <summary>
		/// Appends matching entries without clearing buffer, so earlier contents stay.
		/// </summary>
		public void FilterItemByType(WorldTradeItemType itemType,DynamicArray<WorldTradeItem> availableItems,DynamicArray<WorldTradeItem> buffer)
		{
			for(int i=0;i<availableItems.size;i++)
			{
				WorldTradeItem worldItem = availableItems.array[i];
				if (worldItem.type == itemType)
				{
					buffer.Add(worldItem);
				}
			}
		}
	}
}

/*
 * Manages one player's contracts. It keeps two lists: contracts tied to constructions, and game
 * contracts. Launching validates a contract against the executer's city, the building, the
 * construction's queue and a per-player limit. It then saves the contract and either enqueues it
 * on the construction or, for an extern contract this player created, launches a copy through the
 * executer's commerce. Launches and deletions of construction contracts are reported to an
 * optional network service. InitializeContracts rebuilds every referenced construction's queue
 * from the saved list and must run after contracts are loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brineria.Game.Jobs;
using Brineria.MVCS;
using Brineria.Game.Network;
using BRARIMEX;
using UnityEngine;

using BRARIMEX.Data;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using ServiceLocation = BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
	public class PlayerCommerce : IHavePlayer
	{
		/// <summary>
		/// Failure codes are negative and None is 0. CanLaunchContract and LaunchContract return
		/// them cast to int, and GetError maps an int back to a message.
		/// </summary>
		public enum Error
		{
			DoesNotBelongToPlayerCity = -1000,
			AlreadyHaveContract       =  -999,
			CantHaveContract          =  -998,
			CantPayToLaunchContract   =  -997,
			DoesNotTakePart           =  -996,
			CantHaveMoreContractsWith =  -995,
			ContractQueueIsFull		  = -994,

			Exception                 =     -2,
			Unknown                   =     -1,
			None                      =      0,
		}


		protected Player player;

		/// <summary>
		/// Holds both the contracts this player executes and the ones it created for other players.
		/// Readers tell them apart by comparing CreatorID and ExecuterID with the player's ID.
		/// </summary>
		public readonly DynamicArray<PlayerContract> contracts;

		/// <summary>
		/// God contracts.
		/// </summary>
		public readonly DynamicArray<PlayerGameContract> gameContracts;

		public PlayerCommerce(Player player)
		{
			this.player = player;

			contracts     = new DynamicArray<PlayerContract>();
			gameContracts = new DynamicArray<PlayerGameContract>();
		}

		public Player Player { get { return player; } }

		/// <summary>
		/// Rebuilds construction contract queues from the saved contract list. It clears each
		/// queue, refills it in list order, and only then initializes timing, so no queue keeps
		/// stale or duplicate entries and timing sees its full contents.
		/// </summary>
		public void InitializeContracts()
		{
			// Cleanup lists.
			contracts.RemoveNulls();
			gameContracts.RemoveNulls();

			// Clear constructions contract queues.
			var constructions = DynamicArray<object>.Lazy.Get();
			// Only constructions referenced by at least one saved contract are collected, so a
			// construction with no contracts keeps its queue untouched.
			this.GetConstructions(constructions);
			for (int i = 0; i < constructions.size; i++)
			{
				var construction = constructions.array[i] as PlayerBuilding;
				construction.contractQueue.Contracts.Clear();
			}

			// Put missing contracts to queue.
			for (int i = 0; i < this.contracts.size; ++i)
			{
				var contract = this.contracts.array[i];
				var construction = contract.Construction;
				if (construction == null) continue;

				// Contracts are appended in list order, so the queue order follows the order in
				// which the contracts were saved.
				construction.contractQueue.Contracts.Add(contract);
			}

			// Initialize queue timing.
			for (int i = 0; i < constructions.size; i++)
			{
				var construction = constructions.array[i] as PlayerBuilding;
				construction.contractQueue.Initialize();
			}

			// Return lazy resources.
			DynamicArray<object>.Lazy.Return(ref constructions);
		}



		/// <summary>
		/// Returns true if saving was succsesfull.
		/// </summary>
		public bool SaveContract(PlayerContract contract)
		{
			// Zero creator or executer IDs are first filled with this player's ID, so a freshly
			// created contract always passes the participation check. This overload throws instead
			// of returning false, and returns true whenever it does not throw.
			this.InitDefaultContract(contract.view);

			if (!contract.TakesPart(this.player))
			{
				throw new ArgumentException(string.Format("Player does not take any part in contract! CreatorID:{0} ExecuterID:{1} PlayerID:{2}", contract.CreatorID, contract.ExecuterID, this.player.ID));
			}

			this.contracts.Add(contract);
			return true;
		}

		public bool SaveContract(PlayerGameContract contract)
		{
			if (!contract.TakesPart(this.player))
			{
				throw new ArgumentException(string.Format("Player does not take any part in contract! CreatorID:{0} ExecuterID:{1} PlayerID:{2}", contract.CreatorID, contract.ExecuterID, this.player.ID));
			}

			this.gameContracts.Add(contract);
			return true;
		}

		public List<PlayerContract> GetContractsToExecute()
		{
			var buffer = new List<PlayerContract>();
			this.GetContractsToExecute(buffer);
			return buffer;
		}

		public List<PlayerContract> GetExternalContracts()
		{
			var buffer = new List<PlayerContract>();
			this.GetExternalContracts(buffer);
			return buffer;
		}

		/// <summary>
		/// Collects every construction contract this player executes, whoever created it.
		/// </summary>
		public void GetContractsToExecute(IList<PlayerContract> buffer)
		{
			var playerID = this.player.ID;
			for (int i = 0; i < this.contracts.size; i++)
			{
				var contract = this.contracts.array[i];
				if (contract.ExecuterID != playerID) continue;

				buffer.Add(contract);
			}
		}

		/// <summary>
		/// Collects contracts this player created for someone else. A contract the player both
		/// created and executes is excluded.
		/// </summary>
		public void GetExternalContracts(IList<PlayerContract> buffer)
		{
			var playerID = this.player.ID;
			for (int i = 0; i < this.contracts.size; i++)
			{
				var contract = this.contracts.array[i];
				if (contract.CreatorID != playerID) continue;
				if (contract.ExecuterID == playerID) continue;

				buffer.Add(contract);
			}
		}

		public void GetGameContractsToExecute(IList<PlayerGameContract> buffer)
		{
			var playerID = this.player.ID;
			for (int i = 0; i < this.gameContracts.size; i++)
			{
				var contract = gameContracts.array[i];
				if (contract.ExecuterID != playerID) continue;

				buffer.Add(contract);
			}
		}

		public bool DeleteContract(int constructionID)
		{
			// Uses this player as the executer.
			return this.DeleteContract(this.player.ID, constructionID);
		}

		public bool DeleteContract(int executerID, int constructionID)
		{
			// Searches from the end, so when several contracts match, only the most recently added
			// one is removed.
			for (var i = this.contracts.size - 1; i >= 0; i--)
			{
				var contract = this.contracts.array[i];
				if (contract.ExecuterID != executerID) continue;
				if (contract.ConstructionID != constructionID) continue;

				return this.DeleteContractByIndex(i);
			}
			return false;
		}

		public bool DeleteContract(int executerID, int constructionID, int index)
		{
			for (var i = this.contracts.size - 1; i >= 0; i--)
			{
				var contract = this.contracts.array[i];
				if (contract.ExecuterID != executerID) continue;
				if (contract.ConstructionID != constructionID) continue;
				// The queue index separates otherwise identical contracts for the same executer
				// and construction.
				if (contract.index != index) continue;

				return this.DeleteContractByIndex(i);
			}
			return false;
		}

		/// <summary>
		/// Returns true if success.
		/// </summary>
		public bool DeleteContract(PlayerContract contract)
		{
			// The match is by reference, so an equal but distinct instance is not found and only
			// an error is logged.
			var index = this.contracts.IndexOfReference(contract);
			if (index >= 0)
			{
				return this.DeleteContractByIndex(index);
			}

			Debug.LogError("Can't delete non-existing contract: " + contract + " from Player: " + this.Player.ID);
			return false;
		}

		/// <summary>
		/// Returns true if success.
		/// </summary>
		public bool DeleteContract(PlayerGameContract contract)
		{
			var index = this.gameContracts.IndexOfReference(contract);
			if (index >= 0)
			{
				// Game contracts are removed without any network notification.
				this.gameContracts.RemoveAt(index);
				return true;
			}

			Debug.LogError("Can't delete non-existing contract: " + contract + " from Player: " + this.Player.ID);
			return false;
		}

		protected bool DeleteContractByIndex(int index)
		{
			// The contract is read before RemoveAt so it can still be passed to the network
			// service after it leaves the list.
			var contract = this.contracts[index];
			this.contracts.RemoveAt(index);

			// The network service is optional. Without it, deletion is purely local.
			var network = ServiceLocation.Services.Get<INetworkContractService>();
			if (network != null)
			{
				network.DeleteContract(contract);
			}

			return true;
		}

		public void ClearContracts()
		{
			this.contracts.Clear();
			this.gameContracts.Clear();
		}

		public void GetConstructions(IList buffer)
		{
			// A pooled set of construction IDs removes duplicates, so each construction is added
			// once, in the order its first contract appears. Null contracts and contracts whose
			// construction cannot be resolved are skipped.
			var unique = HashSetPool<int>.Lazy.Get();

			for (int i = 0; i < this.contracts.size; i++)
			{
				var contract = this.contracts.array[i];
				if (contract == null) continue;

				var construction = contract.Construction;
				if (construction == null) continue;

				if (unique.Add(construction.ID))
				{
					buffer.Add(construction);
				}
			}

			HashSetPool<int>.Lazy.Return(ref unique);
		}

		public void ValidateContract(PlayerGameContract entity)
		{
			if (entity == null) throw new ArgumentNullException("entity");
			this.InitDefaultContract(entity);


			// A non-participant is only logged here, unlike SaveContract, and the contract is
			// still linked to this player below.
			if (!entity.TakesPart(this.player))
			{
				Debug.LogError(string.Format("Player does not take any part in contract! CreatorID:{0} ExecuterID:{1} PlayerID:{2}", entity.CreatorID, entity.ExecuterID, this.player.ID));
			}

			entity.Player = this.Player;
			// When this player is both creator and executer, only Creator is assigned, because the
			// first branch wins.
			if (this.player.ID == entity.CreatorID)
			{
				entity.Creator = this.player;
			}
			else if (this.player.ID == entity.ExecuterID)
			{
				entity.Executer = this.player;
			}
		}

		public void ValidateContract(PlayerContract entity)
		{
			if (entity == null) throw new ArgumentNullException("entity");

			this.InitDefaultContract(entity.view);

			if (!entity.TakesPart(this.player))
			{
				Debug.LogError(string.Format("Player does not take any part in contract! CreatorID:{0} ExecuterID:{1} PlayerID:{2}", entity.view.CreatorID, entity.view.ExecuterID, this.player.ID));
			}

			this.ValidateContract(entity.view);


			// Mission data is resolved only for construction contracts with no job. Level is
			// 1-based: Level 2 with 3 missions gives Missions[1], Level 4 with 3 missions gives
			// null, and Level 0 leaves MissionEntity unchanged.
			var construction = entity.Construction;
			if (construction != null && entity.JobEntity == null)
			{
				entity.ContractEntity = GameData.Contracts.GetByID(construction.GetBuilding().ContractID);
				if (entity.ContractEntity != null)
				{
					if (entity.Level > 0)
						entity.MissionEntity = (entity.ContractEntity.Missions.Count >= entity.Level)
							? entity.ContractEntity.Missions[entity.Level - 1]
							: null;
				}
			}
		}

		private void InitDefaultContract(PlayerGameContract contract)
		{
			// Only a zero ID counts as unset. Any other value, including a negative one, is kept.
			if (contract == null) return;

			var playerID = this.player.ID;
			if (contract.CreatorID == 0)
			{
				contract.CreatorID = playerID;
			}

			if (contract.ExecuterID == 0)
			{
				contract.ExecuterID = playerID;
			}
		}

		public PlayerContract CreateContract(Player creator, Player executer, PlayerBuilding construction, int level)
		{
			PlayerContract contract = null;
			this.CreateContract(ref contract, creator, executer, construction, level);
			return contract;
		}

		public PlayerContract CreateContract(Player creator, Player executer, PlayerBuilding construction, int level, JobEntity contractJob)
		{
			PlayerContract contract = null;
			this.CreateContract(ref contract, creator, executer, construction, level, contractJob);
			return contract;
		}

		public PlayerContract CreateContract(Player creator, Player executer, PlayerBuilding construction, PlayerSale sale)
		{
			PlayerContract contract = null;
			this.CreateContract(ref contract, creator, executer, construction, sale);
			return contract;
		}

		protected PlayerContract CreateSameContract(PlayerContract contract)
		{
			return contract.Clone();
		}

		/// <summary>
		/// Checks run in a fixed order and the first failure is returned. Missing executer or
		/// construction data throws instead of returning a code. Funds are not checked here;
		/// CanPayToLaunchContract does that separately.
		/// </summary>
		public int CanLaunchContract(PlayerContract contract)
		{
			if (contract == null) throw new ArgumentNullException("contract");

			if (contract.Executer == null) throw new NullReferenceException("contract.Executer");
			if (contract.Construction == null) throw new NullReferenceException("contract.ConstructionEntity");

			if (!contract.TakesPart(this.player))
				return (int)PlayerCommerce.Error.DoesNotTakePart;

			var player       = contract.Executer;
			var construction = contract.Construction;
			var contractQueue = construction.contractQueue;

			// The construction must be in the executer's city, which is not necessarily this
			// player's.
			if (!player.City.Entity.buildings.ContainsKey(construction.ID))
				return (int)PlayerCommerce.Error.DoesNotBelongToPlayerCity;

			var entity = contract.Construction.GetBuilding();
			if (entity == null) throw new NullReferenceException();

			if (!entity.CanHaveContract())
				return (int)Error.CantHaveContract;

			if (contractQueue.IsFull)
				return (int)Error.ContractQueueIsFull;

			// Check if can have more contracts with the executer.
			if (contract.IsExtern() && contract.HasCreator(this.player.ID))
			{
				if (!CanHaveMoreContractsWith(contract.Executer))
					return (int) Error.CantHaveMoreContractsWith;
			}

			return  (int)Error.None;
		}

		public bool CanPayToLaunchContract(PlayerContract contract)
		{
			var price = DynamicArray<GameEntityCount>.Lazy.Get();
			contract.GetPrice(price);

			// A non-negative result from CanWithdraw counts as affordable. Nothing is withdrawn
			// here.
			var result = (player.CanWithdraw(price) >= 0);
			DynamicArray<GameEntityCount>.Lazy.Return(ref price);
			return result;
		}

		public int LaunchContract(PlayerContract contract)
		{
			if (contract == null) throw new ArgumentNullException("contract");

			// Tutorial lock.
			if (this.player.Tutorial.LockContractCompletion())
			{
				if (contract.CanBeLocked())
				{
					contract.view.Data.HasCompletionLock = true;
					this.player.Tutorial.lockedContractCount++;
				}
			}

			// Validate contract
			int error = this.CanLaunchContract(contract);
			if (error != (int)Error.None) return error;

			// Update contract data.
			contract.UpdateEntity();

			// Save contract.
			if (!this.SaveContract(contract)) return -1;

			// Auto launch same contract for extern player
			if (contract.IsExtern() && contract.Creator == this.player)
			{
				var commerce = contract.Executer.Commerce;
				var contractCopy = commerce.CreateSameContract(contract);
				commerce.LaunchContract(contractCopy);
			}
			else
			{
				var contractQueue = contract.Construction.contractQueue;
				contractQueue.Enqueue(contract);
			}

			// Synchronize with network.
			var network = ServiceLocation.Services.Get<INetworkContractService>();
			// Each LaunchContract call notifies the network, so an extern launch reports both the
			// original and the executer's copy.
			if (network != null)
			{
				network.LaunchContract(contract);
			}

			ServiceLocation.Services.Get<SoundManager>().PlaySound("Contract1");

			contract.Construction.Counter.Modify(ConstructionCounter.LaunchContract(), 1);

			// Success returns 0, which equals Error.None. A failed save returns -1, which equals
			// Error.Unknown.
			return 0;
		}

		public bool CanHaveMoreContractsWith(Player executer, int count = 1)
		{
			// A limit of -1 means unlimited. Zero or any other negative limit always refuses, and
			// a request for zero contracts is then always allowed.
			int limit = GameData.Settings.MaxExternContractsPerPlayer;
			if (limit == -1) return true;
			if (limit <= 0) return false;
			if (count == 0) return true;

			var otherplayerContracts = executer.Commerce.contracts;

			// With no contracts on the executer's side, the request only has to fit within the
			// limit. For example, count 2 with limit 1 is refused.
			if (otherplayerContracts.IsNullOrEmpty()) return count <= limit;

			int PlayerId = this.player.ID;
			int executerId = executer.ID;
			var ownPlayerContracts = DynamicArray<object>.Lazy.Get();
			// Counts contracts in the executer's list that this player created for that executer.
			// For example, with a limit of 3 and 2 such contracts, a request for 1 gives 2 + 1 <=
			// 3, which is allowed, while a request for 2 is refused.
			for (int i = 0; i < otherplayerContracts.size; ++i)
			{
				var c = otherplayerContracts.array[i];
				// Not our contract
				if (c.CreatorID != PlayerId) continue;

				// Not to us
				if (c.ExecuterID != executerId) continue;
				ownPlayerContracts.Add(c);
			}

			bool result = ownPlayerContracts.Count + count <= limit;

			DynamicArray<object>.Lazy.Return(ref ownPlayerContracts);
			return result;
		}

		public void GetContractsByProductionID(int itemID, IList<PlayerContract> results)
		{
			// A null results list is ignored, and contracts with no production item are skipped.
			if (results == null) return;

			for (int i = 0; i < contracts.size; ++i)
			{
				var contract = contracts.array[i];
				var item = contract.ProductionItem;
				if (item == null) continue;

				if (item.ID == itemID)
				{
					results.Add(contract);
				}
			}
		}

		public virtual string GetError(int errorCode)
		{
			// Codes with no case here, including any positive number, fall through to the generic
			// message, which shows both the raw code and the enum name.
			switch ((Error)errorCode)
			{
				case Error.DoesNotBelongToPlayerCity: return "Construction does not belong to player's city!";
				case Error.AlreadyHaveContract: return "Construction already have contract!";
				case Error.CantHaveContract: return "Construction cant have contract!";
				case Error.CantPayToLaunchContract: return "Player don't have enough funds to pay for contract launch!";
				case Error.DoesNotTakePart: return "Player doesn't take any part in contract execution.";
				case Error.CantHaveMoreContractsWith: return "Can't have more contracts with this player.";
				case Error.None: return "None";
				default: return string.Format("Unknown error! ErrorCode: {0} Error:{1}", errorCode, (Error)errorCode);
			}
		}

		protected void CreateContract(ref PlayerContract playerContract, Player creator, Player executer, PlayerBuilding construction, int level)
		{
			if (creator == null) throw new ArgumentNullException("creator");
			if (executer == null) throw new ArgumentNullException("executer");
			if (construction == null) throw new ArgumentNullException("construction");

			// A passed-in instance is cleared and reused. Otherwise a new contract is created
			// whose view belongs to this player.
			if (playerContract != null) playerContract.Clear();
			else playerContract = new PlayerContract(this.player);

			PlayerGameContract view = playerContract.view;


			playerContract.Creator = creator;
			playerContract.Executer = executer;
			playerContract.Construction = construction;
			playerContract.Level = level;

			playerContract.ContractEntity = GameData.Contracts.GetByID(construction.GetBuilding().ContractID);
			if (playerContract.ContractEntity != null)
			{
				// The mission uses a zero-based index, so Level 1 maps to the first mission.
				playerContract.MissionEntity = playerContract.ContractEntity.GetMission(playerContract.Level - 1);
			}

			// The duration is computed only after construction, level and mission are set, because
			// GetContractDuration reads them through Purpose.
			view.duration = GameTime.FromSeconds(playerContract.GetContractDuration());
			playerContract.UpdateEntity();
		}

		protected void CreateContract(ref PlayerContract playerContract, Player creator, Player executer, PlayerBuilding construction, int level, JobEntity contractJob)
		{
			if (creator == null) throw new ArgumentNullException("creator");
			if (executer == null) throw new ArgumentNullException("executer");
			if (construction == null) throw new ArgumentNullException("construction");

			if (playerContract != null) playerContract.Clear();
			else playerContract = new PlayerContract(this.player);

			PlayerGameContract view = playerContract.view;

			playerContract.Creator = creator;
			playerContract.Executer = executer;
			playerContract.Construction = construction;
			playerContract.Level = level;
			playerContract.JobEntity = contractJob;

			view.duration = GameTime.FromSeconds(playerContract.GetContractDuration());

			// Destroy jobs, and restoration jobs lasting at most 1 time unit, are flagged to
			// expire when forced.
			if (contractJob.IsDestroyJob || (contractJob.IsRestorationJob && contractJob.duration <= 1))
				view.Data.HasForceExpiration = true;

			playerContract.UpdateEntity();
		}

		protected void CreateContract(ref PlayerContract playerContract, Player creator, Player executer, PlayerBuilding construction, PlayerSale sale)
		{
			if (creator == null) throw new ArgumentNullException("creator");
			if (executer == null) throw new ArgumentNullException("executer");
			if (construction == null) throw new ArgumentNullException("construction");

			if (playerContract != null) playerContract.Clear();
			else playerContract = new PlayerContract(this.player);

			PlayerGameContract view = playerContract.view;

			playerContract.Creator = creator;
			playerContract.Executer = executer;
			playerContract.Construction = construction;
			// Sale contracts always use level 1. Price, rewards and duration come from the sale
			// instead.
			playerContract.Level = 1;
			playerContract.sale = sale;

			view.duration = GameTime.FromSeconds(playerContract.GetContractDuration());

			playerContract.UpdateEntity();
		}

		/// <summary>
		/// Returns null if not found.
		/// </summary>
		public PlayerGameContract GetGameContractByID(int id)
		{
			// Returns the first contract with a matching ID.
			for (int i = 0; i < this.gameContracts.size; i++)
			{
				var contract = this.gameContracts.array[i];
				if (contract.ID == id)
				{
					return contract;
				}
			}
			return null;
		}

		public int GetMaxGameContractID()
		{
			// Returns 0 for an empty list, and also when every ID is zero or negative.
			var maxID = 0;
			for (int i = 0; i < this.gameContracts.size; i++)
			{
				var contract = this.gameContracts.array[i];
				var contractID = contract.ID;
				if (contractID > maxID)
				{
					maxID = contractID;
				}
			}
			return maxID;
		}

		/// <summary>
		/// Creates the game contract placeholder and assings it as owned by player.
		/// </summary>
		public PlayerGameContract CreateGameContract(System.TimeSpan duration)
		{
			// The new contract is not added to gameContracts; SaveContract(PlayerGameContract)
			// must be called to store it. This player is both creator and executer.
			var contract = new PlayerGameContract(this.player)
			{
				duration   = duration,
				Creator    = this.player,
				Executer   = this.player,
			};
			return contract;
		}
	}
}

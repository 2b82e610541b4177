/*
 * Wraps a PlayerGameContract view, which holds the creator, the executer, timing and state, and
 * adds what decides the contract's price, rewards and duration. That source is a job, a sale, or a
 * construction with a level, checked in that priority order. The construction is loaded lazily by
 * ID from the executing player's city, and the job is loaded lazily by ID from game data, with
 * both cached after the first lookup. Identity, cloning and disposal pass through to the view.
 */
using System;
using System.Collections.Generic;
using BRARIMEX;
using BRARIMEX.Collections;
using Brineria.Game.Jobs;
using Brineria.MVCS;

namespace Brineria.Game
{
	public class PlayerContract : TinyDisposableObject, ICloneable, IHavePlayer, ICommerceAgent, IEquatable<PlayerContract>, ICanCopy<PlayerContract>, ICloneable<PlayerContract>
	{
		protected PlayerBuilding            construction;
		protected int                       level;
		protected int                       constructionID;
		public    readonly PlayerGameContract view;
		protected CurrencyType              forceCurrenyType;
		protected MissionEntity             missionEntity;            // mission entity for this contract
		public    int                       jobEntityId;
		protected JobEntity jobEntity;

		protected ContractEntity            contractEntity;
		protected ItemEntity                productionItem;

		/// <summary>
		/// Only compared in PlayerCommerce.DeleteContract. Equals and Copy ignore it.
		/// </summary>
		public int index; // Index in contractqueue. Used only to identify entierly same contracts between sender and reseiver

		public PlayerSale sale;

		public PlayerContract(Player player) : this(new PlayerGameContract(player))
		{

		}

		public PlayerContract(PlayerGameContract view)
		{
			this.view = view;
		}

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Player, who execute this contract.
		/// </summary>
		public Player Player
		{
			get { return this.view.Player; }
			set { this.view.Player = value; }
		}

		/// <summary>
		/// Creator's Id.
		/// </summary>
		public int CreatorID
		{
			get { return this.view.CreatorID; }
			set { this.view.CreatorID = value; }
		}

		/// <summary>
		/// Executer's Id.
		/// </summary>
		public int ExecuterID
		{
			get { return this.view.ExecuterID; }
			set { this.view.ExecuterID = value; }
		}

		public int ConstructionID
		{
			get { return this.constructionID; }
			set
			{
				this.constructionID = value;
				// A different ID drops the cached construction, so the Construction getter reloads
				// the matching one from the city.
				if (construction != null && construction.ID != value)
				{
					construction = null;
				}
			}
		}

		/// <summary>
		/// Mission id. 
		/// </summary>
		public int Level
		{
			get { return this.level; }
			set { this.level = value; }
		}

		public CurrencyType ForceCurrencyType
		{
			get { return forceCurrenyType; }
			set { forceCurrenyType = value; }
		}

		/// <summary>
		/// Construction, assigned to this contract.
		/// </summary>
		[UnityEngine.HideInInspector]
		public PlayerBuilding Construction
		{
			get
			{
				if (this.construction != null) return this.construction;
				// Returns null for a non-positive ID or when no player is set. Otherwise the city
				// lookup result is cached, even when it is null.
				if (this.constructionID <= 0) return null;

				if (this.Player == null) return null;
				return this.construction = this.Player.City.Entity.GetConstructionByID(this.constructionID);
			}

			set
			{
				this.construction = value;
				this.constructionID = (value != null) ? value.ID : 0;
			}
		}

		public Player Creator
		{
			get { return this.view.Creator; }
			set { this.view.Creator = value; }
		}

		public Player Executer
		{
			get { return this.view.Executer; }
			set { this.view.Executer = value; }
		}

		public ContractType Purpose
		{
			// A contract with no construction has no purpose. Any job makes it Income. Otherwise
			// level 0 means building and levels 1 to 3 mean income. For example, level 5 gives
			// Unknow.
			get
			{
				if (this.constructionID <= 0) return ContractType.None;
				if (this.JobEntity != null) return ContractType.Income;

				if (this.level == 0) return ContractType.Build;

				if (this.level >= 1 && this.level <= 3) return ContractType.Income;

				return ContractType.Unknow;
			}
		}

		public bool IsUpgradeContract { get; set; }

		/// <summary>
		/// Exchanges made for a contract may overflow storage, as ContextWindow allows them.
		/// </summary>
		public bool AllowOverflowStorage { get { return true; } }

		public ContractState DataState { get { return view.DataState; } }
		public ContractState ViewState { get { return view.ViewState; } }

		/// <summary>
		/// Contract entity containts set of missions.
		/// </summary>
		public ContractEntity ContractEntity
		{
			get { return contractEntity; }
			set { contractEntity = value; }
		}

		/// <summary>
		/// Mission entity for this contract.
		/// </summary>
		public MissionEntity MissionEntity
		{
			get { return missionEntity; }
			set { missionEntity = value; }
		}

		public JobEntity JobEntity
		{
			get
			{
				if (jobEntity != null) return jobEntity;

				// Only a positive ID triggers a lookup. The result is cached in jobEntity and also
				// set jobEntityId, and the setter keeps the two in step.
				if (jobEntityId > 0)
				{
					jobEntity = GameData.Jobs.GetByID(jobEntityId);
				}

				return jobEntity;
			}
			set
			{
				jobEntity = value;
				jobEntityId = (jobEntity != null) ? jobEntity.ID : 0;
			}
		}

		public bool FinishedByBoosting { get { return this.view.FinishedByBoosting; } }

		/// <summary>
		/// Whole seconds, truncated toward zero.
		/// </summary>
		public int TimeLeft { get { return (int)this.view.Data.TimeLeft.TotalSeconds; } }

		public ItemEntity ProductionItem { get { return productionItem; } set { productionItem = value; } }

		public int GetXP()
		{
			// These reward methods resolve the job through the property, so a job known only by
			// ID is found. Otherwise construction must not be null.
			if (JobEntity != null) return jobEntity.GetRewardCount(GameEntity.XP);
			if (this.sale != null) return 0;

			var building = construction.GetBuilding();
			return (building != null) ? BuildingCalc.GetContractXP(building, level) : 0;
		}

		public int GetMoney()
		{
			if (JobEntity != null) return jobEntity.GetRewardCount(GameEntity.Money);
			if (this.sale != null) return this.sale.GetMoneyTotal();

			var building = construction.GetBuilding();
			return (building != null) ? BuildingCalc.GetContractMoney(building, level) : 0;
		}

		public void ForceContract()
		{
			// The speed-up event is emitted only when the view accepts the force.
			if (!this.view.ForceContract()) return ;

			PlayerContractQueue.EVENT_CONTRACT_SPEEDUP.Emit(this);
		}

		public void UpdateEntity() { }

		/// <summary>
		/// Drops cached references and clears the view. The constructionID, level, jobEntityId and
		/// sale fields are left unchanged.
		/// </summary>
		public void Clear()
		{
			construction = null;
			contractEntity = null;
			missionEntity = null;
			jobEntity = null;

			if (this.view != null)
			{
				view.Clear();
			}
			forceCurrenyType = CurrencyType.None;
		}

		/// <summary>
		/// Unlike GetXP and GetMoney, this reads the jobEntity field directly, so a job known only
		/// by jobEntityId is used here only after the JobEntity property has loaded it.
		/// </summary>
		public int GetContractMoneyPrice()
		{
			if (jobEntity != null) return jobEntity.GetPriceCount(GameEntity.Money);
			if (this.sale != null) return 0;

			var building = construction.GetBuilding();
			return BuildingCalc.GetContractPrice(building, this.Level);
		}

		public GameEntity GetOutcomeView()
		{
			if (jobEntity != null) return jobEntity.GetIconView();
			return GetMainOutcome(false).entity;
		}

		public GameEntityCount GetMainOutcome(bool includeGenerics = true)
		{
			// Walks the outcomes in order and returns the first one for the player actor that is
			// not Stars, and not generic when generics are excluded. If none qualifies it returns
			// Void. The pooled buffer is returned on both paths.
			var buffer = DynamicArray<GameEntityTransfer>.Lazy.Get();
			this.GetOutcome(buffer);

			for (int i = 0; i < buffer.size; i++)
			{
				var outcome = buffer.array[i];
				if (!outcome.IsPlayerActor) continue;
				// With includeGenerics false, generic entities are skipped. Stars are always
				// skipped.
				if (!includeGenerics && outcome.item.entity.type == GameEntity.GENERIC) continue;

				if (outcome.item.entity.AsItem(out var item) && item.ResourceTypeID == ResourceType.Stars) continue;

				DynamicArray<GameEntityTransfer>.Lazy.Return(ref buffer);
				return outcome.item;
			}

			DynamicArray<GameEntityTransfer>.Lazy.Return(ref buffer);
			return GameEntityCount.Void;
		}

		public void GetOutcome(IList<GameEntityTransfer> buffer)
		{
			if (this.jobEntity != null)
			{
				jobEntity.GetOutcome(buffer);
			}
			else if (this.sale != null)
			{
				this.sale.GetOutcome(buffer);
			}
			else if (construction != null)
			{
				buffer.Add(GameEntityTransfer.Player(GameEntity.XP, BuildingCalc.GetContractXP(construction.Building, level)));
				buffer.Add(GameEntityTransfer.Player(GameEntity.Money, BuildingCalc.GetContractMoney(construction.Building, level)));
			}

			// Realtime reward buffs are applied on top of the base outcome. GetStrictOutcome omits
			// this step.
			BuffsService.Mono.ApplyContractRealtimeRewardBuffs(this, buffer);
		}

		public void GetStrictOutcome(IList<GameEntityTransfer> buffer)
		{
			if (this.jobEntity != null)
			{
				this.jobEntity.GetStrictOutcome(buffer);
			}
			else if (this.sale != null)
			{
				this.sale.GetStrictOutcome(buffer);
			}
			else if (this.construction != null)
			{
				buffer.Add(GameEntityTransfer.Player(GameEntity.XP, BuildingCalc.GetContractXP(this.construction.Building, this.level)));
				buffer.Add(GameEntityTransfer.Player(GameEntity.Money, BuildingCalc.GetContractMoney(this.construction.Building, this.level)));
			}
		}

		public int GetContractDuration()
		{
			if (jobEntity != null)
				return GameBalance.Mono.GetJobContractDuration(jobEntity);

			if (this.sale != null)
				return this.sale.GetContractDuration();

			// Level 0 uses the floor build time for the executing player. Income and every other
			// purpose use the contract time for the level.
			var t = Purpose;
			var building = Construction.GetBuilding();
			switch (t)
			{
				case ContractType.Build:  return BuildingCalc.GetFloorBuildTime(building, this.Player);
				case ContractType.Income: return BuildingCalc.GetContractTime(building, level);
				default:                  return BuildingCalc.GetContractTime(building, level);
			}
		}

		public bool IsConstructionContract()
		{
			return Purpose == ContractType.Build;
		}

		public bool IsComplete()
		{
			return this.view.IsReadyView;
		}

		public float GetProgress()
		{
			return this.view.ViewProgress;
		}

		public int CompleteTime => this.view.CompleteTime;

		public int GetCompleteIncome(CurrencyType currency)
		{
			switch (currency)
			{
				// None is treated as Coins. Contracts without a job give no coins.
				case CurrencyType.None:
				case CurrencyType.Coins:
					if (this.jobEntity != null) return jobEntity.GetRewardCount(GameEntity.Coins);
					if (this.sale != null) return 0;
					return 0;

				case CurrencyType.Money:
					if (this.jobEntity != null) return jobEntity.GetRewardCount(GameEntity.Money);
					if (this.sale != null) return this.sale.GetMoneyTotal();
					return BuildingCalc.GetContractMoney(construction.GetBuilding(), this.Level);
			}

			// Any currency other than None, Coins or Money throws.
			throw new ArgumentOutOfRangeException("currency", currency, string.Empty);
		}

		public int GetCurrentIncome(CurrencyType currency)
		{
			// Progress times the full income, truncated. For example, 0.5 progress on 75 money
			// gives 37.
			return (int)(GetProgress() * this.GetCompleteIncome(currency));
		}

		public int GetCoinsPriceToForce()
		{
			return this.view.GetCoinsPriceToForce();
		}

		public int GetMoneyPriceToForce()
		{
			return this.view.GetMoneyPriceToForce();
		}

		public bool Equals(PlayerContract other)
		{
			if (other == null) return false;

			if (!view.Equals(other.view)) return false;
			if (constructionID != other.constructionID) return false;
			if (level != other.level) return false;
			// The job is compared by reference. Sale, index and the cached entities do not affect
			// equality.
			if (jobEntity != other.jobEntity) return false;

			return true;
		}

		public void Copy(PlayerContract other)
		{
			if (other == null) return;

			// Copies the view and the identifying fields. Contract entity, mission entity,
			// production item, index and forced currency are not copied.
			this.view.Copy(other.view);

			this.construction = other.construction;
			this.constructionID = other.constructionID;
			this.IsUpgradeContract = other.IsUpgradeContract;
			this.level = other.level;
			this.jobEntity = other.jobEntity;
			this.jobEntityId = other.jobEntityId;
			this.sale = other.sale;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			// Disposes the shared view along with this object.
			this.view.TryDispose();
		}

		public PlayerContract Clone()
		{
			// The clone gets a new view for the same player, which Copy then fills from this
			// contract's view.
			var clone = new PlayerContract(this.view.Player);
			clone.Copy(this);
			return clone;
		}

		public bool IsCreator()
		{
			return view.IsCreator();
		}

		public bool IsExecuter()
		{
			return view.IsExecuter();
		}

		public bool IsExtern()
		{
			return view.IsExtern();
		}

		public bool HasCreator(int playerID)
		{
			return view.HasCreator(playerID);
		}

		public bool HasExecuter(int playerID)
		{
			return view.HasExecuter(playerID);
		}

		public bool IsCropContract
		{
			get { return jobEntity != null && jobEntity.IsCropJob; }
		}

		public bool IsCraftContract
		{
			get { return jobEntity != null && jobEntity.IsCraftJob; }
		}

		public bool TakesPart(Player participant)
		{
			return view.TakesPart(participant);
		}

		public void GetPrice(DynamicArray<GameEntityCount> buffer)
		{
			if (jobEntity != null)
			{
				buffer.AddRange(jobEntity.price);
			}
			else if (this.sale != null)
			{
				this.sale.GetPrice(buffer);
			}
			else if (construction != null)
			{
				buffer.Add(new GameEntityCount(GameEntity.Money, BuildingCalc.GetContractPrice(construction.Building, this.Level)));
			}
		}

		public void GetReward(DynamicArray<GameEntityTransfer> buffer)
		{
			GetOutcome(buffer);
		}

		public bool CanBeLocked()
		{
			// Reproducible jobs, the job named by JOB_ID_SAVE_HEIHEI, destroy jobs and restoration
			// jobs are never locked.
			if (jobEntity != null)
			{
				if (jobEntity.IsReproducible())
					return false;

				if (jobEntity != null)
				{
					if (jobEntity.ID == GameConstants.JOB_ID_SAVE_HEIHEI) return false;

					if (jobEntity.IsDestroyJob)
						return false;

					if (jobEntity.IsRestorationJob)
						return false;
				}
			}

			// Contracts lasting at most 1 second cannot be locked either.
			if (this.GetContractDuration() <= 1) return false;

			return true;
		}
	}
}

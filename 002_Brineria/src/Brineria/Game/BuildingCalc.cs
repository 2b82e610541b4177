/*
 * Computes building purchase prices, floor-boost costs and contract time, price, money and XP. The
 * BuildingCalc extensions either count the player's active buildings with the same ID and pass
 * that count to the entity's own price overloads, or borrow a pooled BuildingCalculator, bind it
 * to a building, force a contract level, read one value and return it. BuildingCalculator caches
 * its results behind a bit state: SetBuilding and the override setters mark it dirty, and the next
 * property read runs Calculate, which recomputes everything. The nested BuildingData adapters
 * supply decor level, floors, contract level and city resources for each kind of binding.
 */
using System;
using CityBuilder.Buildings.Data;
using CityBuilder.Buildings.Wrappers;
using Brineria.Game.AI;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Windows;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using Mathf = UnityEngine.Mathf;

namespace Brineria.Game
{
	/// <summary>
	/// Используется для рассчета цен на здания.
	/// </summary>
	public static class BuildingCalc
	{
		#region контракт

		/// <summary>
		/// Each contract helper borrows a calculator from the pool, binds it to the entity, forces
		/// the contract level, reads one value and returns the calculator. The return must come
		/// after the read, because OnReturn clears the computed fields.
		/// </summary>
		public static int GetContractTime(this BuildingEntity entity, int level)
		{
			BuildingCalculator calculator = BuildingCalculator.Lazy.Get();
			calculator.SetBuilding(entity);
			// Every assignment here flags the contract part dirty, so the read below runs
			// Calculate even if this pooled calculator already held the same entity.
			// RecalculateContract treats levels outside 1..3 as 1.
			calculator.ContractLevelOverride = level;

			int time = calculator.ContractTime;

			BuildingCalculator.Lazy.Return(calculator);

			return time;
		}

		public static int GetContractPrice(this BuildingEntity entity, int level)
		{
			BuildingCalculator calculator = BuildingCalculator.Lazy.Get();
			calculator.SetBuilding(entity);
			calculator.ContractLevelOverride = level;

			int price = calculator.ContractPrice;

			BuildingCalculator.Lazy.Return(calculator);

			return price;
		}

		public static int GetContractXP(this BuildingEntity entity, int level)
		{
			BuildingCalculator calculator = BuildingCalculator.Lazy.Get();
			calculator.SetBuilding(entity);
			calculator.ContractLevelOverride = level;

			int xp = calculator.ContractXP;

			BuildingCalculator.Lazy.Return(calculator);
			return xp;
		}

		public static int GetContractMoney(this BuildingEntity entity, int level)
		{
			BuildingCalculator calculator = BuildingCalculator.Lazy.Get();
			calculator.SetBuilding(entity);
			calculator.ContractLevelOverride = level;

			int money = calculator.ContractMoney;

			BuildingCalculator.Lazy.Return(calculator);
			return money;
		}

		/// <summary>
		/// Only Material buildings give income: levels 1, 2 and 3 give 200, 500 and 1000, and every
		/// other level or category gives 0. These are the same numbers as the Material XP and
		/// contract price tables in BuildingCalculator.
		/// </summary>
		public static int GetProducedMaterialIncomeAmount(this BuildingEntity entity, int level)
		{
			if (entity == null)
			{
				throw new ArgumentNullException("entity");
			}

			int amount = 0;

			if (entity.Category == BuildingClass.Material)
			{
				if (level == 1)
				{
					amount = 200;
				}
				if (level == 2)
				{
					amount = 500;
				}
				if (level == 3)
				{
					amount = 1000;
				}
				return amount;
			}
			return amount;
		}

		public static GameEntity GetProducedMaterial(this BuildingEntity entity)
		{
			if (entity == null)
			{
				throw new ArgumentNullException("entity");
			}

			// Maps specific Material building IDs to the generic entity they produce, and two IDs
			// share one result. Any other ID, and any non-Material building, gets
			// GameEntity.Undefined rather than null.
			if (entity.Category == BuildingClass.Material)
			{
				// сталь
				if (entity.ID == 780)
				{
					return GameEntity.Generic(10001);
				}
				// бетон
				if (entity.ID == 784)
				{
					return GameEntity.Generic(10003);
				}
				// медь
				if (entity.ID == 779)
				{
					return GameEntity.Generic(10004);
				}
				// кожа
				if (entity.ID == 777 || entity.ID == 778)
				{
					return GameEntity.Generic(10002);
				}
				return GameEntity.Undefined;
			}
			return GameEntity.Undefined;
		}

		#endregion

		#region цена

		/// <summary>
		/// Only Money and Coins are priced. Any other currency returns int.MaxValue instead of
		/// throwing, unlike GetFloorBoostPrice.
		/// </summary>
		public static int GetPrice(this BuildingEntity entity, Player player, CurrencyType currency)
		{
			switch (currency)
			{
				case CurrencyType.Money:
					return GetNextMoneyPrice(entity, player);
				case CurrencyType.Coins:
					return GetNextCoinsPrice(entity, player);
			}
			return int.MaxValue;
		}

		/// <summary>
		/// The next price depends on how many buildings with this ID the player already has active,
		/// and that count is passed to the entity's own overload. With no player the price is 0.
		/// </summary>
		public static int GetNextMoneyPrice(this BuildingEntity entity, Player player)
		{
			if (player == null)
			{
				return 0;
			}

			int active = player.City.ActiveBuildingsCount(entity.ID);
			return entity.GetNextMoneyPrice(active);
		}

		public static int GetNextCoinsPrice(this BuildingEntity entity, Player player)
		{
			if (player == null)
			{
				return 0;
			}

			int active = player.City.ActiveBuildingsCount(entity.ID);
			return entity.GetNextCoinsPrice(active);
		}

		/// <summary>
		/// Unlike the price methods, build time counts only active buildings that have a base.
		/// </summary>
		public static int GetNextBuildTime(this BuildingEntity entity, Player player)
		{
			if (player == null)
			{
				return 0;
			}

			int active = player.City.ActiveBuildingsWithBaseCount(entity.ID);
			return entity.GetNextBuildTime(active);
		}

		/// <summary>
		/// Добавил так как нигде не используется field CanBuyForMoney и  нужна была проверка на то что нельзя строить за зелёнку.
		/// </summary>
		public static bool OnlyCoinsPrice(this BuildingEntity entity, Player player)
		{
			if (player == null)
			{
				return false;
			}
			int active = player.City.ActiveBuildingsCount(entity.ID);
			// True only when the next coins price is positive and the next money price is zero or
			// negative. For example, coins 5 with money 0 gives true, and coins 5 with money 100
			// gives false.
			return entity.GetNextCoinsPrice(active) > 0 && !(entity.GetNextMoneyPrice(active) > 0);
		}
		#endregion

		#region ускорение

		#region Буст за зелёнку

		/// <summary>
		/// Время в секундах для ускорения постройки здания.
		/// </summary>
		public static int GetFloorBuildTime(this BuildingEntity entity, Player player)
		{
			// Чтобы не сломалось на оригинальном билдинге.
			BuildingEntity original = GameData.Buildings.GetByID(entity.ID);
			// The time comes from the catalogue entry with the same ID, not from the passed
			// instance.
			return GetNextBuildTime(original, player);
		}

		public static int GetFloorBoostCoinsPrice(this BuildingEntity entity, Player player)
		{
			// The result is clamped to at least 1 coin, so a boost never costs nothing, even when
			// the build time is 0 or the player is null.
			return Mathf.Max(1, GameBalance.Mono.GetTimeCoinsPrice(GetFloorBuildTime(entity, player)));
		}

		#endregion

		#region Буст за деньги

		public static int GetFloorBoostMoneyPrice(this BuildingEntity entity, Player player)
		{
			// Floors is at least 1, so the divisions below never divide by zero when MinFloors is
			// 0 or negative.
			int floors = Mathf.Max(entity.Settings.MinFloors, 1);

			// This is the price per floor. Integer division truncates, so a money price of 5 over
			// 3 floors gives 1. A price smaller than the floor count becomes 0 and falls through
			// to the coins-based steps.
			int price = entity.GetNextMoneyPrice(player) / floors;
			// Зданий не выйло купить за деньги.
			if (price <= 0)
			{
				// они покупаются за бонусные алмазы.
				price = GameBalance.Mono.ExchangeCoinsToMoney(entity.GetNextCoinsPrice(player)) / floors;
			}
			// Reached when neither the next money price nor the exchanged next coins price gives a
			// positive per-floor value. The boost coins price is at least 1, but after exchange
			// and division it can still end at 0.
			if (price <= 0)
			{
				// и теперь за алмазы.
				price = GameBalance.Mono.ExchangeCoinsToMoney(entity.GetFloorBoostCoinsPrice(player)) / floors;
			}
			return price;
		}

		#endregion

		public static int GetFloorBoostPrice(this BuildingEntity entity, CurrencyType currency, Player player)
		{
			switch (currency)
			{
				case CurrencyType.Money:
					return GetFloorBoostMoneyPrice(entity, player);
				case CurrencyType.Coins:
					return GetFloorBoostCoinsPrice(entity, player);
			}
			// Currencies other than Money and Coins are rejected here.
			throw new ArgumentOutOfRangeException("currency");
		}

		#endregion
	}

	/// <summary>
	/// Holds lazily computed price and contract values for one bound building. Instances come from
	/// the Lazy pool. Data, player and the decor and floor overrides survive OnReturn, so a
	/// borrower should set whatever it relies on.
	/// </summary>
	public class BuildingCalculator : INativePoolObject
	{
		#region class fields

		/// <summary>
		/// The shared pool used by the BuildingCalc helpers. It is created in the static
		/// constructor.
		/// </summary>
		public static readonly NativeObjectPool<BuildingCalculator> Lazy;

		#endregion

		#region fields

		private Player player;

		#endregion

		#region class

		protected const int BUILDING	= 1;
		protected const int PRICE		= 2;
		protected const int CONTACT		= 3;
		/// <summary>
		/// ALL is 2|4|8 = 14, the bit positions 1, 2 and 3 that BUILDING, PRICE and CONTACT name.
		/// SetBuilding assigns it, so a new binding re-reads the building and recomputes both
		/// parts.
		/// </summary>
		protected const int ALL			= 	1 << 1 |
											1 << 2 | 
											1 << 3;

		#endregion

		#region Поля

		/// <summary>
		/// Dirty flags. Any nonzero value makes the next property read call Calculate, and only a
		/// completed pass sets it back to 0.
		/// </summary>
		protected Bit8	state = new Bit8();
		/// <summary>
		/// Adapter over the bound building. Its concrete type follows the SetBuilding overload last
		/// used, and it is null after binding a null placing building.
		/// </summary>
		private BuildingData Data;

		protected BuildingEntity building;

		// цены
		protected float moneyPrice;
		protected float coinsPrice;
		protected bool canBuyForCoins;
		protected bool canBuyForMoney;
		
		// контракты
		protected bool canHaveContract;
		protected int contractMoney;
		protected int contractTime;
		protected int contractPrice;
		protected int contractXP;
		protected int buildTime;

		// переопределения

		protected float? decorsLevelOverride;
		/// <summary>
		/// Null means the value from Data is used. A set value takes precedence in BuildingFloors,
		/// BuildingDecorsLevel and RecalculateContract.
		/// </summary>
		protected int? floorsOverride;
		protected int? contractLevelOverride;

		#endregion

		#region свойства

		public Player Player
		{
			get
			{
				// Falls back to the active player when none was assigned, so prices are computed
				// for the current player by default.
				return this.player ?? GameService.ActivePlayer;
			}
			set { this.player = value; }
		}
		
		#region цена

		/// <summary>
		/// Each getter in these regions uses the same lazy check: a nonzero state runs a full
		/// Calculate before the cached field is returned.
		/// </summary>
		protected float MoneyPrice
		{
			get
			{
				if (this.state.value > 0)
				{
					this.Calculate();
				}
				return this.moneyPrice;
			}
		}

		protected float CoinsPrice
		{
			get
			{
				if (this.state.value > 0)
				{
					this.Calculate();
				}
				return this.coinsPrice;
			}
		}

		protected bool CanBuyForCoins
		{
			get
			{
				if (this.state.value > 0)
				{
					this.Calculate();
				}
				return this.canBuyForCoins;
			}
		}

		protected bool CanBuyForMoney
		{
			get
			{
				if (this.state.value > 0)
				{
					this.Calculate();
				}
				return this.canBuyForMoney;
			}
		}

		#endregion

		#region контракт
		
		protected bool CanHaveContract
		{
			get
			{
				if (this.state.value > 0)
				{
					this.Calculate();
				}
				return this.canHaveContract;
			}
		}

		public int ContractTime
		{
			get
			{
				if (this.state.value > 0)
				{
					this.Calculate();
				}
				return this.contractTime;
			}
		}

		public int ContractPrice
		{
			get
			{
				if (this.state.value > 0)
				{
					this.Calculate();
				}
				return this.contractPrice;
			}
		}

		public int ContractMoney
		{
			get
			{
				if (this.state.value > 0)
				{
					this.Calculate();
				}
				return this.contractMoney;
			}
		}

		public int ContractXP
		{
			get
			{
				if (this.state.value > 0)
				{
					this.Calculate();
				}
				return this.contractXP;
			}
		}

		#endregion

		#region переопределение

		public float? DecorsLevelOverride
		{
			get { return this.decorsLevelOverride; }
			set
			{
				// Assigning the same value leaves the cache valid.
				if (this.decorsLevelOverride == value)
				{
					return;
				}
				this.decorsLevelOverride = value;
				// Only PRICE is set here, but Calculate recomputes the contract part too.
				this.state.Set(PRICE);
			}
		}

		public int? FloorsOverride
		{
			get { return this.floorsOverride; }
			set
			{
				if (this.floorsOverride == value)
				{
					return;
				}
				this.floorsOverride = value;
				this.state.Set(PRICE);
			}
		}

		public int? ContractLevelOverride
		{
			get { return this.contractLevelOverride; }
			set
			{
				this.contractLevelOverride = value;
				// There is no equality check, so every assignment, even of the same level,
				// invalidates the cache.
				this.state.Set(CONTACT);
			}
		}

		#endregion
		#endregion

		#region методы

		static BuildingCalculator()
		{
			Lazy = new NativeObjectPool<BuildingCalculator>();
			// Hands Factory a delegate that creates a fresh BuildingCalculator.
			Factory.Initialize(()=> new BuildingCalculator());
		}

		protected void Calculate()
		{
			if (this.state.value <= 0)
			{
				return;
			}
			// сбрасываем то что было посчитано
			this.Reset();
			// Both parts are forced on, whichever flag caused the call, so any dirty bit leads to
			// a full recalculation.
			this.state.Set(PRICE);
			this.state.Set(CONTACT);

			// Without Data or a resolved building, the method returns with all results reset and
			// state still nonzero, so every later read calls Calculate again.
			if (this.Data == null)
			{
				return;
			}

			// The building is re-read from Data only when BUILDING is set. Otherwise the entity
			// resolved earlier is reused.
			if (this.state[BUILDING])
			{
				this.building = this.Data.GetBuilding();
			}

			if (this.building == null)
			{
				return;
			}

			if (this.state[PRICE])
			{
				this.RecalculatePrice();
				// Logs when RecalculatePrice left neither currency usable.
				if (!this.canBuyForMoney && !this.canBuyForCoins)
				{
					Debug.LogWarning("Something wrong with building price: "+this.building);
				}
			}

			if (this.state[CONTACT])
			{
				this.RecalculateContract();
			}

			// The state is cleared only after both parts have been recomputed.
			this.state.value = 0;
		}

		/// <summary>
		/// Clears computed results only. The building, Data, overrides and player stay as they are.
		/// </summary>
		protected void Reset()
		{
			// цены
			this.moneyPrice = 0;
			this.coinsPrice = 0;
			this.canBuyForMoney = false;
			this.canBuyForCoins = false;
			
			// контракт
			this.canHaveContract = false;
			this.contractTime = 0;
			this.contractPrice = 0;
			this.contractMoney = 0;
			this.contractXP = 0;
		}

		#region рассчете контракта

		private void RecalculateContract()
		{
			// When the building cannot have contracts, all contract results stay at their reset
			// defaults.
			this.canHaveContract = this.building.CanHaveContract(); ;

			if (this.canHaveContract == false)
			{
				return;
			}

			// определяем level
			int level = this.contractLevelOverride ?? this.Data.GetContractLevel();
			// Levels outside 1..3, from an override or from Data, become 1. This keeps the
			// Missions[level - 1] lookups below in range.
			if (level < 1 || level > 3)
			{
				level = 1;
			}

			// Time is computed first because a time of 0 or less disables the contract, and Living
			// money reads contractTime.
			this.contractTime  = this.GetContractTime(level);
			if (this.contractTime <= 0)
			{
				this.canHaveContract = false;
				return;
			}

			this.contractPrice = this.GetContractPrice(level);
			this.contractMoney = this.GetContractMoney(level);
			this.contractXP    = this.GetContractXP(level);
		}

		private int GetContractMoney(int level)
		{
			BuildSettingsEntity settings = this.building.GetSettings();
			
			switch (this.building.Category)
			{
				case BuildingClass.Living:
					// сколько населения можно предоставить для пользования
					CityResources effect = this.Data.GetCityResouces();
					int freePopulation = effect.people;

					// With no free population, the settings' flat CollectMoney is returned
					// instead.
					if (freePopulation <= 0)
					{
						return settings.CollectMoney;
					}

					float minuteTime = this.contractTime * (1f / 60f);

					// Living money is free population × contract minutes × (1 + Level ×
					// LivingMoneyLevelMult). For example, 10 people with contractTime 120 give 2
					// minutes and 20, before the level factor.
					return (int) (freePopulation * minuteTime * (1f + (this.building.Level * GameData.Settings.LivingMoneyLevelMult)));

				case BuildingClass.Business:

					float money = settings.CollectMoney;

					money *= GameData.Settings.GetContractMoneyMult(level, false);

					// Business money is CollectMoney × the level money multiplier (non-price
					// variant) × the floors/decor scale.
					money *= this.GetBaseScale();

					return (int) money;

				case BuildingClass.Factory:

					ContractEntity contract = GameData.Contracts.GetByID(this.building.ContractID);
					if (contract != null)
					{
						// The mission index is level - 1, so levels 1..3 read missions 0..2.
						// Factory money is not scaled by floors or decor.
						return contract.Missions[level - 1].MoneyEarn;
					}

					Debug.LogWarning(String.Format("Cant find contract with ID {0} for building {1}", this.building.ContractID, this.building.Name));
					return 0;

				default:
					return 0;
			}
		}

		private float GetBaseScale()
		{
			float decorLevel = this.GetDecorEffect();
			// Only floors above MinFloors add to the scale. For example, 5 floors, MinFloors 3,
			// DeliveryFloorsCoeff 0.1 and a decor term of 0.1 give 1 + 0.2 + 0.1 = 1.3. For a bare
			// BuildingEntityData without overrides, floors and decor are 0, so the scale is 1.
			float floors = BRARIMEXMath.Max(0, this.BuildingFloors - this.building.GetSettings().MinFloors) * GameData.Settings.DeliveryFloorsCoeff;
			return 1 + floors + decorLevel;
		}

		private float GetDecorEffect()
		{
			// The decor level is already clamped to 0..1 by BuildingDecorsLevel before the
			// coefficient is applied.
			return this.BuildingDecorsLevel * GameData.Settings.DeliveryDecorCoeff;
		}
		
		private int GetContractXP(int level)
		{
			switch (this.building.Category)
			{
				case BuildingClass.Living:
				case BuildingClass.Business:

					// Living and Business XP is CollectXP × the XP level multiplier × the base
					// scale, truncated to int.
					return (int) (this.building.Settings.CollectXP * GameData.Settings.GetContractXPMult(level, false) * this.GetBaseScale());

				case BuildingClass.Factory:
					ContractEntity contract = GameData.Contracts.GetByID(this.building.ContractID);
					if (contract != null)
					{
						int xpRecieve = contract.Missions[level - 1].XpEarn;
						// Factory XP scales with floors and decor, unlike factory money and price.
						return (int) (xpRecieve*this.GetBaseScale());
					}
					Debug.LogWarning(String.Format("Cant find contract with ID {0} for building {1}", this.building.ContractID, this.building.Name));
					return 0;
				
				case BuildingClass.Material:
					switch (level)
					{
						case 1:
							return 200;
						case 2:
							return 500;
						case 3:
							return 1000;
						default:
							return 0;
					}
			}
			return 0;
		}

		private int GetContractTime(int level)
		{
			float timemult;
			BuildSettingsEntity settings = this.building.GetSettings();
			switch (this.building.Category)
			{
				case BuildingClass.Living:
					timemult = GameData.Settings.GetContractTimeMult(level);
					// For Living, CollectTime is divided by 60 and multiplied by the level
					// multiplier. For example, CollectTime 3600 with multiplier 2 gives 120.
					return (int)(settings.CollectTime * (1f / 60f) * timemult);

				case BuildingClass.Business:
					timemult = GameData.Settings.GetContractTimeMult(level);
					// Business and Factory times are scaled by 0.2. For example, CollectTime 1000
					// with multiplier 1 gives 200.
					return (int)(settings.CollectTime * timemult*0.2f);

				case BuildingClass.Factory:
					ContractEntity contract = GameData.Contracts.GetByID(this.building.ContractID);
					if (contract != null)
					{
						return (int) (contract.Missions[level - 1].Time*0.2f);
					}
					Debug.LogWarning(String.Format("Cant find contract with ID {0} for building {1}", this.building.ContractID, this.building.Name));
					return 0;

				case BuildingClass.Material:
					// 30,120,3600
					switch (level)
					{
						case 1:
							return 30;
						case 2:
							return 120;
						case 3:
							return 3600;
						default:
							return 0;
					}
			}
			// Unlisted categories return 0, which RecalculateContract treats as having no
			// contract.
			return 0;
		}

		private int GetContractPrice(int level)
		{
			switch (this.building.Category)
			{
				case BuildingClass.Business:
					// Business price uses the price variant (true) of the money multiplier and the
					// base scale. Living and other unlisted categories fall through to 0.
					return (int) (this.building.GetSettings().ContractPrice*GameData.Settings.GetContractMoneyMult(level, true)*this.GetBaseScale());

				case BuildingClass.Factory:
					// Levels reaching here are already in 1..3 after RecalculateContract's clamp,
					// but this path still checks them itself.
					if (level < 1 || level > 3)
					{
						throw new ArgumentOutOfRangeException("level", "value = " + level);
					}
					ContractEntity contract = GameData.Contracts.GetByID(this.building.ContractID);

					if (contract != null)
					{
						return contract.Missions[level - 1].MoneyPrice;
					}

					Debug.LogWarning(String.Format("Cant find contract with ID {0} for building {1}", this.building.ContractID, this.building.Name));
					return 0;

				case BuildingClass.Material:
					switch (level)
					{
						case 1:
							return 200;
						case 2:
							return 500;
						case 3:
							return 1000;
						default:
							return 0;
					}
			}
			return 0;
		}
		
		#endregion
		#region рассчет цены

		private void RecalculatePrice()
		{
			BuildSettingsEntity settings = this.building.Settings;

			// устанавливаем цену зеленых алмазов
			int price = this.building.GetNextMoneyPrice(this.Player);

			// The next money price for the calculator's player is scaled by floors and decor.
			this.moneyPrice = price * this.GetBaseScale();
			this.canBuyForMoney = this.moneyPrice > 0;
			if (this.canBuyForMoney)
			{
				// When money is accepted, coins are also offered only if MinFloors is positive,
				// the building is not part of the opening flow and the HUD is not in tutorial
				// mode.
				this.canBuyForCoins  = settings.MinFloors > 0;
				this.canBuyForCoins &= !BuildingOpeningFlowService.IsFlowBuilding(this.building);
				this.canBuyForCoins &= !HUDWindow.Mono.IsTutorial;
			}
			else
			{
				// A building with no positive money price is always offered for coins.
				this.canBuyForCoins = true;
			}

			if (!this.canBuyForCoins)
			{
				return;
			}
			
			int coinsPrice = this.building.GetNextCoinsPrice(this.Player);
			// A coins price of 0 or less becomes 3, so coins-only buildings always get a positive
			// base price.
			if (coinsPrice <= 0)
			{
				// добываем средствами из пальца, чтоб совсем ничего не сломать.
				coinsPrice = 3;
			}
			this.coinsPrice = coinsPrice * this.GetBaseScale();
			this.canBuyForCoins = this.coinsPrice > 0;
		}

		
		#endregion
		#region геттеры переопределения

		/// <summary>
		/// Задекорированность.
		/// </summary>
		private float BuildingDecorsLevel
		{
			get
			{
				// The override is used first, then Data. The result is clamped to 0..1 whichever
				// source it came from.
				float decorsLevel = this.decorsLevelOverride ?? this.Data.GetDecorsLevel();
				return BRARIMEXMath.Clamp01(decorsLevel);
			}
		}

		/// <summary>
		/// Количество этажей в здании.
		/// </summary>
		private int BuildingFloors
		{
			// The override is used first. A bare BuildingEntityData reports 0 floors.
			get { return this.floorsOverride ?? this.Data.GetFloors(); }
		}

		#endregion

		#region Set

		public void SetBuilding(BuildingEntity buildingEntity)
		{
			// The existing adapter is reused only when it already has the right type. Switching
			// between overloads allocates a new one.
			BuildingEntityData data = this.Data as BuildingEntityData;
			if (data == null)
			{
				data = new BuildingEntityData();
				this.Data = data;
			}

			// Rebinding the same entity keeps the cached results valid. The other overloads always
			// invalidate them.
			if (data.building == buildingEntity)
			{
				return;
			}

			data.building = buildingEntity;

			this.state.value = ALL;
		}

		public void SetBuilding(ComplexBuilding complexBuilding)
		{
			ComplexBuildingData data = this.Data as ComplexBuildingData;
			if (data == null)
			{
				data = new ComplexBuildingData();
				this.Data = data;
			}

			data.building = complexBuilding;

			this.state.value = ALL;
		}

		public void SetBuilding(PlayerBuilding playerBuilding)
		{
			PlayerBuildingData data = this.Data as PlayerBuildingData;
			if (data == null)
			{
				data = new PlayerBuildingData();
				this.Data = data;
			}

			data.building = playerBuilding;

			this.state.value = ALL;
		}

		public void SetBuilding(IPlacingBuilding placingBuilding)
		{
			// A null placing building unbinds Data and leaves state as it is, so Calculate then
			// exits early with zeroed results.
			if (placingBuilding == null)
			{
				this.Data = null;
				return;
			}

			PlacingWrapper complexWrapper = placingBuilding.PlacingWrapper;
			ComplexBuilding complexBuilding = complexWrapper != null ? complexWrapper.complexBuilding : null;

			// A placing building backed by a complex building is bound through it, so decor level
			// and floors come from the complex and its construction. Otherwise its player building
			// entity is bound.
			if (complexBuilding != null)
			{
				this.SetBuilding(complexBuilding);
				return;
			}
			this.SetBuilding(placingBuilding.PlayerBuildingEntity);
		}

		#endregion

		#region реализация интерфейсов
		public void OnAcquire()
		{
		}

		public void OnReturn()
		{
			this.Reset();
			// Clears results and dirty bits before the instance goes back to the pool.
			this.state.value = 0;
		}

		#endregion

		#endregion

		/// <summary>
		/// Lets the calculator read decor, floors, contract level and city resources the same way
		/// for each kind of binding.
		/// </summary>
		internal abstract class BuildingData
		{
			public abstract float GetDecorsLevel();

			public abstract BuildingEntity GetBuilding();

			public abstract int GetFloors();
			
			public abstract int GetContractLevel();
			
			public abstract CityResources GetCityResouces();
		}

		/// <summary>
		/// A catalogue entity with no placement: no decor, no floors and contract level 1.
		/// </summary>
		internal class BuildingEntityData : BuildingData
		{
			public BuildingEntity building;

			public override float GetDecorsLevel()
			{
				return 0;
			}

			public override BuildingEntity GetBuilding()
			{
				return this.building;
			}

			public override int GetFloors()
			{
				return 0;
			}

			public override int GetContractLevel()
			{
				return 1;
			}

			public override CityResources GetCityResouces()
			{
				var firstFloor = this.building.GetSettings();
				// City resources for an unplaced entity come from the active player's city, not
				// from the calculator's Player.
				return GameService.ActivePlayer.City.CalculateBaseEffect(this.building);
			}
		}

		internal class PlayerBuildingData : BuildingData
		{
			public PlayerBuilding building;

			public override float GetDecorsLevel()
			{
				// Decor needs the building's UI control and its complex building. If either is
				// missing, a warning is logged and 0 is used.
				UIBuildingControl ui = UIBuildingControl.ByEntity(this.building);
				if (ui == null)
				{
					Debug.LogWarning("can't get placing wrapper for building "+this.building);
					return 0;
				}

				PlacingWrapper wrapper = ui.BuildingWrapper;
				ComplexBuilding cb = wrapper != null ? wrapper.complexBuilding : null;
				if (cb == null)
				{
					Debug.LogWarning("can't get complex building for building "+this.building);
					return 0;
				}

				int decorDecount = cb.GetDecorSlotCount();
				if (decorDecount <= 0)
				{
					return 0;
				}

				int occupied = cb.GetDecorSlotCountOccupied();
				// The share of occupied decor slots: for example, 3 of 4 gives 0.75. No slots
				// gives 0.
				return BRARIMEXMath.Clamp01((float)occupied / decorDecount);
			}

			public override BuildingEntity GetBuilding()
			{
				return this.building.Building;
			}

			public override int GetFloors()
			{
				return this.building.Floors;
			}

			public override int GetContractLevel()
			{
				// The contract level is the building's highest available contract level.
				return this.building.ContractMaxLevel;
			}

			public override CityResources GetCityResouces()
			{
				return this.building.CalculateCityEffect();
			}
		}

		internal class ComplexBuildingData : BuildingData
		{
			public ComplexBuilding building;

			public override float GetDecorsLevel()
			{
				int decorDecount = this.building.GetDecorSlotCount();
				if (decorDecount <= 0)
				{
					return 0;
				}

				int occupied = this.building.GetDecorSlotCountOccupied();
				return BRARIMEXMath.Clamp01((float)occupied/decorDecount);
			}

			public override BuildingEntity GetBuilding()
			{
				// Everything is read through Construction. With no construction, the building is
				// null (so Calculate stops), floors are 0 and the contract level is 1.
				PlayerBuilding construction = this.building.Construction;
				return construction != null ? construction.Building : null;
			}

			public override int GetFloors()
			{
				PlayerBuilding construction = this.building.Construction;
				return construction != null ? construction.Floors : 0;
			}

			public override int GetContractLevel()
			{
				PlayerBuilding construction = this.building.Construction;
				return construction != null ? construction.ContractMaxLevel : 1;
			}
			
			public override CityResources GetCityResouces()
			{
				return this.building.Construction.CalculateCityEffect();
			}
		}
	}
}

/*
 * Turns balance rules into numbers: speed-up prices in coins and money, a coin-to-money rate that
 * grows with player level, coin values of resource lists, and adjusted job durations. The shared
 * instance comes from the lazily created Mono, formula coefficients come from
 * GameData.DynamicConfig, and the player comes from GameService.ActivePlayer. Money prices are
 * built on coin prices. Job durations pass through the timer overrides held in RuntimeConfig.
 */
using Brineria.Game.Jobs;
using UnityEngine;
using BRARIMEX;
using BRARIMEX.Collections;
using System.Collections.Generic;
using System;

namespace Brineria.Game
{
	public class GameBalance
	{
		/// <summary>
		/// Type codes and generic IDs matched in ExchangeResourceToCoins; any other type or generic
		/// ID is logged and priced at zero.
		/// </summary>
		private const int ItemEntityType = 5;
		private const int GenericEntityType = 255;
		private const int CoinsID = 1002;
		private const int MoneyID = 1001;

		protected static GameBalance mono;
		private Player player;

		public GameBalance()
		{
		}

		public static GameBalance Mono
		{
			get
			{
				return GameBalance.mono ?? (GameBalance.mono = new GameBalance());
			}
		}

		public RuntimeBalanceConfig RuntimeConfig = new RuntimeBalanceConfig();

		public DynamicConfig Config
		{
			get
			{
				return GameData.DynamicConfig;
			}
		}

		public Player Player
		{
			get
			{
				// ActivePlayer is read only while nothing is cached, so a later change of the
				// active player is not seen until the setter is used.
				return this.player ?? (this.player = GameService.ActivePlayer);
			}
			set
			{
				this.player = value;
			}
		}

		/// <summary>
		/// Free for the main player in the primary tutorial and for times up to freeTime; otherwise
		/// the square root of whole minutes, minus sqrt(minutes × coef) in the later bands, and
		/// never less than 1 coin.
		/// </summary>
		public int GetTimeCoinsPrice(int seconds)
		{
			if (this.Player.IsMain && this.Player.Tutorial.IsPrimaryTutorial())
			{
				return 0;
			}
			if (seconds <= this.Config.speedupFormula.freeTime)
			{
				return 0;
			}
			if (seconds < 0)
			{
				seconds = 0;
			}
			float cost;
			// 150 seconds gives 3 minutes; with time0 of at least 3 the cost is sqrt(3) ≈ 1.73,
			// which rounds up to 2 coins.
			int ceilMin = Mathf.CeilToInt(seconds / 60f);
			float squareRootSpeedupTime = Mathf.Sqrt(ceilMin);
			if (ceilMin <= this.Config.speedupFormula.time0)
			{
				cost = squareRootSpeedupTime;
			}
			else if (ceilMin <= this.Config.speedupFormula.time1)
			{
				cost = squareRootSpeedupTime - Mathf.Sqrt(ceilMin * this.Config.speedupFormula.coef1);
			}
			else
			{
				cost = squareRootSpeedupTime - Mathf.Sqrt(ceilMin * this.Config.speedupFormula.coef2);
			}
			if (cost < 1f)
			{
				return 1;
			}
			return Mathf.CeilToInt(cost);
		}

		public int GetTimeMoneyPrice(int seconds)
		{
			int coinsValue = this.GetTimeCoinsPrice(seconds);
			return this.ExchangeCoinsToMoney(coinsValue);
		}

		/// <summary>
		/// The rate per coin is sqrt(level + coef1) + sqrt(level)^(coef2 × sqrt(level)); level 4
		/// with coef1 0 and coef2 1 gives 2 + 2² = 6. The total is divided by roundTo, rounded with
		/// BRARIMEXMath.Round, multiplied back, and kept at 1 or more for any positive coin amount.
		/// </summary>
		public int ExchangeCoinsToMoney(int coins)
		{
			if (coins <= 0)
			{
				return 0;
			}
			float a = this.Config.exchange.coef1;
			float b = this.Config.exchange.coef2;
			int d = this.Config.exchange.roundTo;
			int playerLevel = this.Player.Level;
			float squareRootPlayerLevel = Mathf.Sqrt(playerLevel);
			float rate = Mathf.Sqrt(playerLevel + a) + Mathf.Pow(squareRootPlayerLevel, b * squareRootPlayerLevel);
			int money = Mathf.RoundToInt(BRARIMEXMath.Round(coins * rate / d) * d);
			if (money < 1)
			{
				money = 1;
			}
			return money;
		}

		/// <summary>
		/// One coin is worth at least 1 money, so the division never hits zero; the floored
		/// quotient is raised to 1, even for zero money.
		/// </summary>
		public int ExhangeMoneyToCoins(int money)
		{
			int moneyPerCoin = ExchangeCoinsToMoney(1);
			return BRARIMEXMath.Max(1, Mathf.FloorToInt((float)money / (float)moneyPerCoin));
		}

		/// <summary>
		/// Items are worth count × CoinsPrice, or 0 when AsItem gives null; generic coins count one
		/// to one, and generic money goes through ExhangeMoneyToCoins.
		/// </summary>
		public int ExchangeResourceToCoins(GameEntityCount resource)
		{
			GameEntity entity = resource.entity;
			switch(entity.type)
			{
				case ItemEntityType:
					ItemEntity itemEntity = entity.AsItem();
					return itemEntity == null ? 0 : resource.count * itemEntity.CoinsPrice;
				case GenericEntityType:
					switch(entity.ID)
					{
						case CoinsID:
							return resource.count;
						case MoneyID:
							return this.ExhangeMoneyToCoins(resource.count);
						default:
							Debug.LogError("Unknown hard-currency price for generic " + entity);
							return 0;
					}
				default:
					Debug.LogError("Unknown hard-currency price for " + entity);
					return 0;
			}
		}

		/// <summary>
		/// Считает сколько монет стоят переданные ресурсы и предметы
		/// </summary>
		/// <param name="resources">Разные предметы</param>
		/// <returns>Возвращает суммарную цену списка</returns>
		public int ExchangeResourcesToCoins(IList<GameEntityCount> resources)
		{
			int sum = 0;
			for(int i = 0; i < resources.Count; i++)
			{
				sum += this.ExchangeResourceToCoins(resources[i]);
			}
			return sum;
		}

		/// <summary>
		/// Считает сколько монет стоят переданные ресурсы и предметы
		/// </summary>
		/// <param name="resources">Разные предметы</param>
		/// <returns>Возвращает суммарную цену списка</returns>
		public int ExchangeResourcesToCoins(IList<GameEntityTransfer> resources)
		{
			int sum = 0;
			for(int i = 0; i < resources.Count; i++)
			{
				sum += this.ExchangeResourceToCoins(resources[i].item);
			}
			return sum;
		}

		/// <summary>
		/// Restoration and destroy jobs, durations of 1 or less, and jobs of no timer type keep
		/// their raw duration; all others get the runtime override for their type, held at 10 or
		/// more.
		/// </summary>
		public int GetJobContractDuration(JobEntity jobEntity)
		{
			if(jobEntity.IsRestorationJob || jobEntity.IsDestroyJob)
			{
				return jobEntity.duration;
			}
			if(jobEntity.duration <= 1)
			{
				return jobEntity.duration;
			}
			GameBalanceTimersConfig.TimersType type = GameBalanceTimersConfig.TimersType.None;
			if(jobEntity.IsTreeJob)
			{
				type = GameBalanceTimersConfig.TimersType.Tree;
			}
			else if(jobEntity.IsCropJob)
			{
				type = GameBalanceTimersConfig.TimersType.Crop;
			}
			else if(jobEntity.IsCraftJob)
			{
				type = GameBalanceTimersConfig.TimersType.Craft;
			}

			if(type == GameBalanceTimersConfig.TimersType.None)
			{
				return jobEntity.duration;
			}

			float duration = RuntimeConfig.TimersConfig.FixValue(type, jobEntity.duration);

			// A duration of 60 with a Crop scale of 0.1 and an add of 0 gives 6, which is raised
			// to 10.
			return (duration < 10) ?
				10 :
				UnityEngine.Mathf.RoundToInt(duration);
		}
	}

	public class RuntimeBalanceConfig
	{
		public GameBalanceTimersConfig TimersConfig = new GameBalanceTimersConfig();
	}

	/// <summary>
	/// Holds at most one value per timer type and action, searched linearly. Unset pairs give
	/// DefaultValue (scale 1, add 0), so FixValue leaves durations unchanged until ApplyValue sets
	/// overrides.
	/// </summary>
	public class GameBalanceTimersConfig
	{
		public enum TimersType
		{
			None,
			Crop,
			Craft,
			Tree,
			Trade
		}

		public GameBalanceTimersConfig()
		{
			values = new DynamicArray<GameBalanceValue>();
		}

		private DynamicArray<GameBalanceValue> values;

		public void ApplyValue(TimersType type, TimersAction actionType, float value)
		{
			for(int i = 0; i < values.size; i++)
			{
				GameBalanceValue existingValue = values.array[i];
				if(existingValue.type == type
				   && existingValue.action == actionType)
				{
					existingValue.value = value;
					// The struct read above is a copy, so the change only takes effect once it is
					// written back into the array.
					values.array[i] = existingValue;

					return;
				}
			}

			var newValue = new GameBalanceValue
			{
				type = type,
				action = actionType,
				value = value
			};

			values.Add(newValue);
		}

		public float GetValue(TimersType type, TimersAction actionType)
		{
			for(int i = 0, sz = values.size; i < sz; i++)
			{
				GameBalanceValue existingValue = values.array[i];
				if(existingValue.type == type && existingValue.action == actionType)
				{
					return existingValue.value;
				}
			}
			return DefaultValue(actionType);
		}


		public enum TimersAction
		{
			None,
			Scale,
			Add
		}

		public float DefaultValue(TimersAction actionType)
		{
			switch(actionType)
			{
				case TimersAction.None:
					return 0;
				case TimersAction.Scale:
					return 1;
				case TimersAction.Add:
					return 0;
				default:
					throw new ArgumentOutOfRangeException("actionType", actionType, null);
			}
		}

		public float FixValue(TimersType type, float value)
		{
			float scale = GetValue(type, TimersAction.Scale);
			float add = GetValue(type, TimersAction.Add);
			return value * scale + add;
		}

		private struct GameBalanceValue
		{
			public TimersType type;
			public TimersAction action;
			public float value;
		}
	}
}

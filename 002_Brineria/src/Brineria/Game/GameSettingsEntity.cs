using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using Brineria.Game.Xml;
using BRARIMEX;
using BRARIMEX.Data;
using BRARIMEX.Reactive;
using UnityEngine;

namespace Brineria.Game
{
	/// <summary>
	/// Key/value settings sent by the server. Typed getters read them with hard-coded defaults.
	/// </summary>
	[Serializable]
	public class GameSettingsEntity : ReactiveObject, IEnumerable<KeyValuePair<string, object>>, IDataContext, ICanCopy<GameSettingsEntity>
	{
		protected IDictionary<string, object> context;

		public GameSettingsEntity() : this(new Dictionary<string, object>())
		{
		}

		public GameSettingsEntity(IDictionary<string, object> context)
		{
			this.context = context ?? new Dictionary<string, object>();
		}

		public static class Values
		{
			private static Dictionary<string, int> flx;

			/// <summary>
			/// Parses a raw value as int first, then float, and otherwise keeps the string. "5"
			/// becomes an int and "5.5" a float. Float parsing uses the invariant culture.
			/// </summary>
			public static object GetObject(string name, string value)
			{
				var writer = new ValueUnion();
				string n = name.ToLower();
				switch(n)
				{
					default:
					{
						if(int.TryParse(value, out writer.Int32))
						{
							return writer.Int32;
						}
						if(float.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out writer.Float))
						{
							return writer.Float;
						}
						return value;
					}
				}
			}

			/// <summary>
			/// Базовое время постройки в секундах
			/// </summary>
			public const string BuildTime = "floor_build_time";

			/// <summary>
			/// Дополнительный коэффициент умножения времени постройки от уровня игрока
			/// </summary>
			public const string BuildTimeLevelMult = "floor_level_coeff";

			/// <summary>
			/// Дополнительный коэффициент умножения времени постройки для жилых построек
			/// </summary>
			public const string BuildTimeLivingMult = "floor_bcoeff_living";

			/// <summary>
			/// Дополнительный коэффициент умножения времени постройки для бизнесов
			/// </summary>
			public const string BuildTimeBusinessMult = "floor_bcoeff_business";

			/// <summary>
			/// Дополнительный коэффициент умножения времени постройки для фабрик
			/// </summary>
			public const string BuildTimeFactoryMult = "floor_bcoeff_factories";

			/// <summary>
			/// Время на которое дается 1 монет при мгновенном копировании.
			/// </summary>
			public const string TimeForCoin = "increasespeedtimetocost";

			/// <summary>
			/// Коэффициент на который домножается цена ускорения.
			/// </summary>
			public const string TimePriceMult = "increasespeedcost";

			/// <summary>
			/// Минимальная цена ускорения.
			/// </summary>
			public const string MinTimeCoinsPrice = "increasespeedcost_min";

			/// <summary>
			/// Увеличивает цену доставки в зависимости от количества построенных этажей
			/// это процент от цены доставки одного стандартного рецепта
			/// </summary>
			public const string DeliveryFloorsCoeff = "delivery_floors_coeff";

			/// <summary>
			/// Уменьшает цену доставки поставки в зависимости от количества построенных декораций
			/// это процент от цены доставки одного стандартного рецепта
			/// </summary>
			public const string DeliveryDecorCoeff = "delivery_decor_coeff";

			/// <summary>
			/// Максимальная цена ускорения.
			/// </summary>
			public const string MaxTimeCoinsPrice = "increasespeedcost_max";

			/// <summary>
			/// Коэффициент на который домножается начисление монет жильцам в зависимости от уровня здания.
			/// </summary>
			public const string LivingMoneyLevelMult = "living_collect_lvl_muliplier";

			/// <summary>
			/// Урок в монетах на 1 доллар
			/// </summary>
			public const string CoinsRate = "convert_cb_dol";

			/// <summary>
			/// Коэффициент на который домножается цена ускорения постройки, покупаемого за монеты
			/// </summary>
			public const string BuildBoostPriceMult = "increase_cost_dollars_multiplier";

			/// <summary>
			/// Шанс, с которым один горожанин начнет взаимодействие с другим.
			/// </summary>
			public const string WanderInteractChance = "wander_interact_chance";

			public const string MaxExternContractsPerPlayer = "max_extern_contracts_per_player";
			public const string ItemsDropOnlyByIntent = "items_drop_only_by_intent";
			public const string QuestVirtualPolicy = "quest_virtual_policy";
			public const string QuestOneByOne = "quest_one_by_one";
			public const string QuestMixByLevel = "quest_mix_by_level";
			public const string QuestUseOldBuildings = "quest_use_old_buildings";
			public const string QuestExcludeBuildings = "quest_exclude_buildings";
			public const string QuestContractExcludeBuildings = "quest_contract_exclude_buildings";

			public const string Tutorial1EndLevel = "tutorial1_end_level";

			public const string MAUI_CHALLENGE_TIME = "maui_challenge_time";
		}

		public bool IsEmpty
		{
			get
			{
				return this.context == null || this.context.Count <= 0;
			}
		}

		public object this[string name]
		{
			get
			{
				// Throws if the key is missing. Use TryGet for optional settings.
				return this.context[name];
			}
			set
			{
				this.context[name] = value;
			}
		}

#region TIME_SPEEDUP

		/// <summary>
		/// Время на которое дается 1 монет при мгновенном копировании.
		/// </summary>
		protected int TimeForCoin
		{
			get
			{
				return this.TryGet(Values.TimeForCoin, 2880);
			}
		}

		/// <summary>
		/// Коэффициент на который домножается цена ускорения.
		/// </summary>
		protected float TimePriceMult
		{
			get
			{
				return this.TryGet(Values.TimePriceMult, 1f);
			}
		}

		/// <summary>
		/// Минимальная цена ускорения.
		/// </summary>
		protected int MinTimeCoinsPrice
		{
			get
			{
				return this.TryGet(Values.MinTimeCoinsPrice, 2);
			}
		}

		/// <summary>
		/// Увеличивает цену доставки поставки в зависимости от количества построенных этажей
		/// это процент от цены доставки одного стандартного рецепта
		/// </summary>
		public float DeliveryFloorsCoeff
		{
			get
			{
				return this.TryGet(Values.DeliveryFloorsCoeff, 1f);
			}
		}

		/// <summary>
		/// Уменьшает цену доставки поставки в зависимости от количества построенных декораций
		/// это процент от цены доставки одного стандартного рецепта
		/// </summary>
		public float DeliveryDecorCoeff
		{
			get
			{
				return this.TryGet(Values.DeliveryDecorCoeff, 0.4f);
			}
		}

		/// <summary>
		/// Максимальная цена ускорения.
		/// </summary>
		protected int MaxTimeCoinsPrice
		{
			get
			{
				return this.TryGet(Values.MaxTimeCoinsPrice, 30);
			}
		}

#endregion //TIME_SPEEDUP

		/// <summary>
		/// Базовое время постройки в секундах
		/// </summary>
		public float BuildTime
		{
			get
			{
				// Read by string literal, which must stay in step with the key constants in
				// Values.
				return this.TryGet("floor_build_time", 300);
			}
		}

		/// <summary>
		/// Дополнительный коэффициент умножения времени постройки для жилых построек
		/// </summary>
		public float BuildTimeLivingMult
		{
			get
			{
				return this.TryGet("floor_bcoeff_living", 1f);
			}
		}

		/// <summary>
		/// Дополнительный коэффициент умножения времени постройки для бизнесов
		/// </summary>
		public float BuildTimeBusinessMult
		{
			get
			{
				return this.TryGet("floor_bcoeff_business", 4f);
			}
		}

		/// <summary>
		/// Дополнительный коэффициент умножения времени постройки для фабрик
		/// </summary>
		public float BuildTimeFactoryMult
		{
			get
			{
				return this.TryGet("floor_bcoeff_factories", 8f);
			}
		}

		/// <summary>
		/// Дополнительный коэффициент умножения времени постройки от уровня игрока
		/// </summary>
		public float BuildTimeLevelMult
		{
			get
			{
				return this.TryGet("floor_level_coeff", 1.5f);
			}
		}

		/// <summary>
		/// Коэффициент на который домножается цена ускорения постройки.
		/// </summary>
		public float BuildBoostPriceMult
		{
			get
			{
				return this.TryGet(Values.BuildBoostPriceMult, 1f);
			}
		}

		/// <summary>
		/// Коэффициент на который домножается начисление монет жильцам в зависимости от уровня здания.
		/// </summary>
		public float LivingMoneyLevelMult
		{
			get
			{
				return this.TryGet(Values.LivingMoneyLevelMult, 1f);
			}
		}

		/// <summary>
		/// Урок в монетах на 1 доллар
		/// </summary>
		[Obsolete]
		protected int CoinsRate
		{
			get
			{
				return this.TryGet(Values.CoinsRate, 5000);
			}
		}

		public int MaxExternContractsPerPlayer
		{
			get
			{
				return this.TryGet(Values.MaxExternContractsPerPlayer, 1);
			}
		}
		public int Tutorial1EndLevel
		{
			get
			{
				return this.TryGet(Values.Tutorial1EndLevel, 1);
			}
		}

		public bool ItemsDropOnlyByIntent
		{
			// Flags are stored as integers, and only 1 counts as true.
			get { return this.TryGet(Values.ItemsDropOnlyByIntent, 1) == 1; }
		}

		public bool QuestOneByOne
		{
			get { return this.TryGet(Values.QuestOneByOne, 1) == 1; }
		}

		public bool QuestMixByLevel
		{
			get { return this.TryGet(Values.QuestMixByLevel, 0) == 1; }
		}

		public bool QuestUseOldBuildings
		{
			get { return this.TryGet(Values.QuestUseOldBuildings, 0) == 1; }
		}

		public IList<int> QuestExcludeBuildings
		{
			get
			{
				object sourceValue;
				// A missing or null entry gives null, not an empty list.
				if(!this.context.TryGetValue(Values.QuestExcludeBuildings, out sourceValue) || sourceValue == null)
				{
					return null;
				}

				var value = ConvertToList<int>(sourceValue, int.TryParse);
				// The parsed list replaces the raw string, so later reads skip parsing.
				this.context[Values.QuestExcludeBuildings] = value;
				return value;
			}
		}


		public IList<int> QuestContractExcludeBuildings
		{
			get
			{
				object sourceValue;
				if(!this.context.TryGetValue(Values.QuestContractExcludeBuildings, out sourceValue) || sourceValue == null)
				{
					return null;
				}

				var value = ConvertToList<int>(sourceValue, int.TryParse);
				this.context[Values.QuestContractExcludeBuildings] = value;
				return value;
			}
		}

		/// <summary>
		/// Accepts an already-built list, a separator-joined string, or a single int. Any other
		/// type gives null.
		/// </summary>
		private static IList<T> ConvertToList<T>(object value, XmlFormat.TryConvert<string, T> tryConvert, char separator = ';')
		{
			if(value is IList<T>)
			{
				return (IList<T>)value;
			}

			if(value is string)
			{
				return XmlFormat.Split((string) value, separator, tryConvert);
			}

			if(value is int)
			{
				return new List<T>(1) {(T) (object) value};
			}

			return null;
		}

		/// <summary>
		/// Level 1 always has multiplier 1. Levels 2 and 3 read keys such as "bizcontr2xpmult". Any
		/// other level throws.
		/// </summary>
		public float GetContractXPMult(int level, bool forLaunch)
		{
			if(level == 1)
			{
				return 1;
			}
			else if(level < 2 || level > 3)
			{
				throw new ArgumentOutOfRangeException("level", "value = " + level);
			}
			return forLaunch ? this.TryGet(string.Format("bizcontr{0}activxpmult", level), 1f) : this.TryGet(string.Format("bizcontr{0}xpmult", level), 1f);
		}
		public float GetContractMoneyMult(int level, bool forLaunch)
		{
			if(level == 1)
			{
				return 1;
			}
			else if(level < 2 || level > 3)
			{
				throw new ArgumentOutOfRangeException("level", "value = " + level);
			}
			return forLaunch ?this.TryGet(string.Format("bizcontr{0}activmoneymult", level), 1f) : this.TryGet(string.Format("bizcontr{0}moneymult", level), 1f);
		}
		public float GetContractTimeMult(int level)
		{
			if(level == 1)
			{
				return 1;
			}
			else if(level < 2 || level > 3)
			{
				throw new ArgumentOutOfRangeException("level", "value = " + level);
			}
			return this.TryGet(string.Format("bizcontr{0}timemult", level), 1f);
		}






		public void Populate(IDictionary<string, object> dictionary)
		{
			// Merges into the existing settings. Existing keys are overwritten and keys not in the
			// dictionary stay.
			var target = Context;
			foreach(var pair in dictionary)
			{
				target[pair.Key] = pair.Value;
			}
		}

		public void Clear()
		{
			context.Clear();

			this.ClearCache();
		}

		public void ClearCache()
		{
		}

		/// <summary>
		/// Falls back to def when the key is missing or cannot be converted. A failed conversion is
		/// logged.
		/// </summary>
		public T TryGet<T>(string name, [Optional] T def)
		{
			object sourceValue;
			if(!context.TryGetValue(name, out sourceValue))
			{
				return def;
			}

			if(sourceValue is T)
			{
				return (T) sourceValue;
			}

			try
			{
				// Lets an int stored as 300 be read as a float, and a float as an int.
				return (T) Convert.ChangeType(sourceValue, typeof(T));
			}
			catch(Exception e)
			{
				Debug.LogException(e);
				return def;
			}
		}

		public IDictionary<string, object> Context
		{
			get
			{
				return context;
			}

			set
			{
				context = value ?? new Dictionary<string, object>(); ;
			}
		}

		public static int MaxPlayerLevel
		{
			get
			{
				int value = GameData.DynamicConfig.locks.levelCup;
				// A level cap of zero or below means no cap.
				return (value > 0) ? value : int.MaxValue;
			}
		}


		public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
		{
			return context.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Merges the other settings over this one rather than replacing it, and shares the value
		/// objects.
		/// </summary>
		public void Copy(GameSettingsEntity other)
		{
			if(other == null || other.context == null)
			{
				return;
			}
			var enumerator = other.context.GetEnumerator();
			while(enumerator.MoveNext())
			{
				var kv = enumerator.Current;
				context[kv.Key] = kv.Value;
			}
		}
	}
}

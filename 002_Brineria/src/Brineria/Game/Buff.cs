using System;
using System.Collections.Generic;
using BRARIMEX.Collections;

namespace Brineria.Game
{
	//
	//               BuffAffect
	//        /----- BuffID                BuffState
	// [Ongoing]         |- - - - - - - -> StartTime
	// [or one time       |        |- - - - - - - -> RewardTime
	//  or scalable]      |        |          |- - - - - - - -> EndTime
	//                    v        |          |               null means you can not Reward
	//        /<------ Start ---- /-+- (-) - -+- -(-)- - - - - - - - - -> BuffState.Calculate
	//       [+]         |        |          |                                  |
	//       [.]     Got Step       |          |                                  |
	//       [.]         v          |          |                                  |
	//        \--------> Do         |          |                                  |
	//                   ? -(-)- -(-+- (-) - - + (+)- -(+)- -(+)- -(+)- - - -(+)- -+- -(+)
	//                   |          |                          |                   |
	//                 End? -No-> Do Again                    /                    |
	//                 Yes                                  /                      |
	//                   v                                 /                       |
	//                 Work Done?                         /                        v
	//                Yes   No-+- - -(+)- -(+)- -(+)- -(+)- - - - - - - - -(+)- -(+)
	//                 |           |           |           |               |    |
	//           Use up Buff     /           /            /                |    |
	//              Yes         /           /____________/                 |    |
	//               v         /                                          v    v
	//               End      /                                          BuffState.Reward
	//                \______/
	//                     |
	//                     v
	//               BuffState.None
	public enum BuffAffect
	{
		/// <summary>
		/// None is 0, so an unset BuffAffect affects nothing. Values are implicit, from Craft 1 up
		/// to ExchangeStone 12, so insert new members only at the end.
		/// </summary>
		None,

		Craft,
		Crop,
		Tree,

		BuildingContract,

		TradingCanoe,
		VillageTrade,
		VisitTrade,

		WildLife,

		DailyChest,
		NightTime,
		MauiChallenge,

		ExchangeStone,
	}

	public enum BuffState
	{
		None,       // Means it's not exist in any Queue and not be loaded.
		Calculate,  // Show the buff in UICameraTimeDecor, yield this State until the Buff is invalid/destroyed/end
		Reward,     // Reward the buff
	}

	/// <summary>
	/// Values are implicit and run from None 0 to DropLuckyAmulet 39. Inserting a member anywhere
	/// but the end renumbers every member after it.
	/// </summary>
	public enum BuffType
	{
		/// <summary>
		/// None is 0, so an unset BuffType applies no buff.
		/// </summary>
		None,

		/// <summary>
		/// 双倍收获 -- 双倍收获 X% 概率将获得的所有收获量（不含经验获得，收获的内容包括田地、树木、手艺作坊、手艺道具加工作坊）翻倍
		/// </summary>
		DoubleHarvest,      // X% DoubleHarvest

		/// <summary>
		/// 出现率提高 -- 拉罗塔伊出现减少 X% 出现概率降低
		/// </summary>
		LalotaiFrequency,   // -X% NPC Lalotai

		/// <summary>
		/// 贸易点奖励收益提高 -- 村落贸易奖励收益提高 X%
		/// </summary>
		VillageTradeBonus,  // X% VillageTradeBonus

		/// <summary>
		/// 出现率提高 -- 野生怪物出现减少 X% 出现概率降低
		/// </summary>
		WildlifeFrequency,  // -X% NPC Wildlife

		/// <summary>
		/// 接单预热时间降低 -- 利用大岛报酬接取任务后，无需打工即可完成的任务打工用时降低 X%
		/// </summary>
		RushCooldown,       // -X% Challenge Cooldown

		/// <summary>
		/// 出航速度提高
		/// </summary>
		FasterCanoes,       // X% FasterCanoes 

		/// <summary>
		/// 小怪出翡翠概率 -- 击打野生动物出现良好品相产物的概率
		/// </summary>
		WildlifeJadeChance, // X% X-RNG 

		/// <summary>
		/// 延长夜间时间
		/// </summary>
		LongerNightTime,    // X% X-NightTime 

		/// <summary>
		/// 有几率双倍生产
		/// </summary>
		BonusCraftChance,   // X% X-RNG 

		/// <summary>
		/// 每日宝箱奖励增加
		/// </summary>
		BonusDailyChest,    // +X% RNG

		/// <summary>
		/// 小怪出黑曜石概率 -- 击打野生动物出现黑曜石（/胜利之石）概率
		/// </summary>
		WildlifeObsidianChance,

		/// <summary>
		/// 接单快速完成 -- 利用大岛报酬频繁度接取任务后，从开始打工起30分钟内不会进入冷却状态
		/// </summary>
		FasterMauiChallenge,

		/// <summary>
		/// 小怪出黑曜石概率-魔力交付时 -- 魔力交付后及接受帮助的人击打野生动物出现黑曜石（/胜利之石）概率
		/// </summary>
		WildifeObsidianChanceFriends,

		/// <summary>
		/// 树出现率提高 -- 同类型树木更加聚集出现
		/// </summary>
		DoubleTreeBonus,        // +X Tree

		/// <summary>
		/// 贸易点奖励提高 -- 贸易点奖励中的经验提高 X%
		/// </summary>
		VisitingTraderExperience,   // X% VisitTrader Exp

		/// <summary>
		/// 村落贸易奖励提高 -- 村落交易时奖励中的经验提高 X%
		/// </summary>
		VillageTradeExperience,     // X% VillageTrade Exp

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		TradingCanoeCoins,

		/// <summary>
		/// 贸易点奖励提高
		/// </summary>
		VisitingTradersRewards,

		/// <summary>
		/// 经验石 -- 野生动物出现经验石 X% 概率
		/// </summary>
		TimeStoneControl,

		/// <summary>
		/// Implicitly 20. InstaintFarm and InstaintTreeBlossom follow as 21 and 22.
		/// </summary>
		InstaintCraft,

		/// <summary>
		/// 瞬时种植
		/// </summary>
		InstaintFarm,

		/// <summary>
		/// 瞬间开花
		/// </summary>
		InstaintTreeBlossom,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromBraider,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromCraftsman,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromCarver,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromFishingSpot,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromJuiceHut,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromEarthOven,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromQuarry,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromPottery,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromJeweler,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromLagoonCanoe,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromPalms,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromBamboo,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromMango,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromGinger,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromLime,

		/// <summary>
		/// 获得更多的贝壳
		/// </summary>
		CoinsFromCoconut,

		/// <summary>
		/// 五色幸运符概率掉落
		/// </summary>
		DropLuckyAmulet,
	}

    // Move'n'Rotate Building
    [Flags]
    public enum BuidingModuleValue
    {
        /// <summary>
        /// Bits combine: Offset | Rotation is 3, and all three together are 7.
        /// </summary>
        None = 0,
        Offset = 1 << 0,
        Rotation = 1 << 1,
        Height = 1 << 2,
    }

    /// <summary>
    /// None is 0; the three operations take 1 to 3 in order.
    /// </summary>
    public enum BuildContractOperation
    {
        None,
        NoBaseConstruction,
        OpenBaseConstruction,
        Upgrade
    }

    /// <summary>
    /// Exist is 0, so an unset BuildingConditionType reads as Exist.
    /// </summary>
    public enum BuildingConditionType
    {
        Exist,
        Open,
    }

    /// <summary>
    /// Ground, Base and Floor have the same values (1 to 3) as in ConstructionElementType, so a
    /// cast between the two keeps those three. Roof 4 and Module 5 have no counterpart.
    /// </summary>
    public enum BuildingModuleType
    {
        None,
        Ground,
        Base,
        Floor,
        Roof,
        Module,
    }

    /// <summary>
    /// Stored in one byte; Default is 0.
    /// </summary>
    public enum BuildingSlotType : byte
    {
        Default,
        Intent,
        Optional,
        Required,
    }

    public enum BuildingType
    {
        None,
        System,
        Trash,
        /// <summary>
        /// Implicit numbering would also give 3 here; the explicit value pins it. TerritoryVeil and
        /// SpaceFiller follow as 4 and 5.
        /// </summary>
        PlayerSetBuilding = 3,
        TerritoryVeil,
        SpaceFiller,
    }
}

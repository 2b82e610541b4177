using System;

namespace Brineria.Game
{
	/// <summary>
	/// Values are implicit from OpenTerritory 0 to CompleteVisitPlayer 5, so add members only at
	/// the end.
	/// </summary>
	public enum CityAction
	{
		OpenTerritory,
		VisitIsland,
		CompleteVisitIsland,
		SwitchTime,
		VisitPlayer,
		CompleteVisitPlayer,
		OpenMap,
	}

	public enum CityConditionType
	{
		TerritoryOpen,
		CityOpen,
	}

    /// <summary>
    /// All (0x7) is People | Electricity | Ecology, 1 + 2 + 4. A new resource bit such as 1
    /// &lt;&lt; 3 must also be added to All.
    /// </summary>
    [Flags]
    public enum CityResourceType : byte
    {
        None = 0,
        /// <summary>
        /// 人口
        /// </summary>
        People = 1 << 0,
        /// <summary>
        /// 电量
        /// </summary>
        Electricity = 1 << 1,
        /// <summary>
        /// 生态值
        /// </summary>
        Ecology = 1 << 2,
        /// <summary>
        /// 全部
        /// </summary>
        All = 0x7,
    }

    /// <summary>
    /// Numbers are fixed: None 0, Money 1, Coins 2.
    /// </summary>
    public enum CurrencyType
    {
        None = 0,

        /// <summary>
        /// 金钱
        /// </summary>
        Money = 1,

        /// <summary>
        /// 椰币
        /// </summary>
        Coins = 2,
    }

    /// <summary>
    /// Values are implicit: Build 0 through BuildFactory 8, BuildByCategory 9 and BuildingsCount
    /// 10. Inserting in the middle renumbers what follows.
    /// </summary>
    public enum ConstractionAction
    {
        Build,

        Open,

        Upgrade,

        LaunchContract,

        CollectContractReward,

        LaunchTradeContract,

        CleanUp,

        CleanUpTree,

        BuildFactory,
/// <summary>
/// Construct a building of specific category
/// </summary>
        BuildByCategory,
        BuildingsCount,
    }

    public enum ContentQuestOrderPriority
    {
        High,
        Low
    }

    /// <summary>
    /// Numbers are fixed from 0 to 4, so a new type takes 5 or above.
    /// </summary>
    public enum ContractType
    {
        None = 0,

        /// <summary>
        /// 建造进度
        /// </summary>
        Build = 1,

        /// <summary>
        /// 收入
        /// </summary>
        Income = 2,

		/// <summary>
		/// 材料收入
		/// </summary>
		MaterialIncome = 3,

		/// <summary>
		/// 未知
		/// </summary>
		Unknow = 4,
    }

    /// <summary>
    /// Reject has no explicit value and follows Complete = 4, so it is 5.
    /// </summary>
    public enum ContractState
    {
        None = 0,

        /// <summary>
        /// 待激活
        /// </summary>
        Pending = 1,

        Working = 2,

        /// <summary>
        /// 就绪
        /// </summary>
        Ready = 3,

        /// <summary>
        /// 完成（收完奖励后）
        /// </summary>
        Complete = 4,

        /// <summary>
        /// 被拒绝
        /// </summary>
        Reject,
    }

    /// <summary>
    /// 角色动作
    /// </summary>
    public enum CreatureAction
    {
        /// <summary>
        /// No action: such creature events are not reported.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// 对话
        /// </summary>
        Talk = 0,
        /// <summary>
        /// 工作
        /// </summary>
        Work = 1,
        /// <summary>
        /// 收获熟练度
        /// </summary>
        CollectXP = 2,

        /// <summary>
        /// 角色升级
        /// </summary>
        ProfLevelUp = 3,

        Hunt = 4,
    }

    /// <summary>
    /// Right is implicitly 1.
    /// </summary>
    public enum DialogAlign
    {
        /// <summary>
        /// 左
        /// </summary>
        Left = 0,
        /// <summary>
        /// 右
        /// </summary>
        Right,
    }

    public enum DialogButtonType
    {
		/// <summary>
		/// 绿
		/// </summary>
		Green,

		/// <summary>
		/// 蓝
		/// </summary>
		Blue
    }

    public enum DiscountType
    {
        None,

        Coins,

        FactorySlots,

        LuckyAmulet,

        Free,
    }

    /// <summary>
    /// Composite values: AllState is 0x3, CurrentStateAndView and Default are 0x9 (0x1 | 0x8), and
    /// All is 0x13 (0x3 | 0x10).
    /// </summary>
    [Flags]
    public enum DecorFlags : byte
    {
        None = 0,
        InActiveState = 0x1,
        NotInActiveState = 0x2,
        AllState = InActiveState | NotInActiveState,

        CurrentView = 0x8,
        AllView = 0x10,

        CurrentStateAndView = InActiveState | CurrentView,
        All = AllState | AllView,

        Default = CurrentStateAndView,
    }

    /// <summary>
    /// DropFromDecor follows DropAfterJob = 1, so it is 2.
    /// </summary>
    public enum DropBehaviour
    {
        /// <summary>
        /// 将会直接掉落的灵感
        /// </summary>
        DropFromBuilding = 0,

        /// <summary>
        /// 有期限的灵感
        /// </summary>
        DropAfterJob = 1,

        DropFromDecor,
    }

    /// <summary>
    /// 掉方式.
    /// </summary>
    public enum DropEvent
    {
        /// <summary>
        /// 没有
        /// </summary>
        None,
        /// <summary>
        /// 创建
        /// </summary>
        Build,
        /// <summary>
        /// 收获
        /// </summary>
        Collect,
        /// <summary>
        /// 完成
        /// </summary>
        Finish,
        /// <summary>
        /// 升级
        /// </summary>
        Upgrade,
        /// <summary>
        /// Implicitly 5, after Upgrade 4.
        /// </summary>
        BlessFriend,
    }

    /// <summary>
    /// 掉落物品类型.
    /// </summary>
    public enum DropType : byte
    {
        /// <summary>
        /// 无
        /// </summary>
        None,
        /// <summary>
        /// 金钱
        /// </summary>
        Money,
        /// coin
        Coins,
        /// 经验点
        XP,
        /// <summary>
        /// 道具
        /// </summary>
        Item,
        // 替换成 Item Type，代表一系列 Resource
        Material,
    }

    public enum EventTriggerAction
    {
        Dialog,

        CutScene,
    }

    public struct ExtraDecorData
    {
        /// <summary>
        /// 装饰物 ID
        /// </summary>
        public int decorId;
        /// <summary>
        /// 状态
        /// </summary>
        public int state;   // Decor.State values
    }

    public enum GameEventReceiver
    {
        Unknown,
        QuestGiver,
        Construction,
        Decoration,
        Human,
        Environment,
    }

    [Flags]
    public enum GameHoverType : byte
    {
        None = 0x0,
        CreatureWorkClock = 0x1,    // 角色头上的休息时钟
        Miniatures = CreatureWorkClock,
    }

    /// <summary>
    /// 游戏存档优先级
    /// </summary>
    public enum GameSavePriority
    {
        None   = 0,
        /// <summary>
        /// 低等级
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 高等级，优先于普通等级保存
        /// </summary>
        High   = 2,
        /// <summary>
        /// 最高等级，最优先保存
        /// </summary>
        Critical = 3,
    }
}

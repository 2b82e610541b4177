/*
 * Models a game player as a reactive object that owns per-feature modules such as staff, quests,
 * inventory and chests, plus the scalar values id, XP, level, money and coins. Both constructors
 * build or restore the modules and then call Initialize. Initialize fills a missing player ID,
 * offline ID, starting balances and creation time, and binds the listed modules to this instance
 * through SetPlayer. Deposits and withdrawals are routed by entity: type 255 with IDs 1001, 1002
 * and 1003 maps to money, coins and XP, chest items go to the chest module, other items go to the
 * inventory, and staff transfers go to PlayerProf. Extension methods add property watchers and a
 * lazily created mock player, and PlayerABStats with its XML converter holds ABTestData records.
 */
namespace Brineria.Game
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;

  using BRARIMEX;
  using BRARIMEX.Reactive;
  using BRARIMEX.Serialization;
  using BRARIMEX.Collections;

  using Brineria.Game;
  using Brineria.Game.Analytics;
  using Brineria.Game.Actions;
  using Brineria.Game.Quests;

  using Brineria.MVCS;
  using Brineria.Xml;

  using UnityEngine;

  using MathUtils = BRARIMEX.BRARIMEXMath;

  /// <summary>
  /// Changes to ID, XP and level are announced through OnPropertyChanged with the name constants
  /// below, and ModifyMoney and ModifyCoins do the same for money and coins. The Money and Coins
  /// setters write their field without any notification.
  /// </summary>
  [Serializable]
  public class Player :
    ReactiveObject,
    IHaveID,
    IStatsNode,
    IHavePlayer
  {
    public const string
      PLAYER_MOCK = "PLAYER_MOCK";

    public static readonly string
      ID_PROPERTY = "ID",
      OFFLINE_ID_PROPERTY = "OfflineID",
      XP_PROPERTY = "XP",
      LEVEL_PROPERTY = "Level",
      MONEY_PROPERTY = "Money",
      COINS_PROPERTY = "Coins";

    #region DEFAULTS
    protected static GameSettingsEntity defaultGameSettings;
    /// <summary>
    /// Without an assigned override, every read falls back to GameData.Settings, so assigning null
    /// restores the global settings.
    /// </summary>
    public static GameSettingsEntity DefaultGameSettings
    {
      get { return defaultGameSettings ?? GameData.Settings; }
      set { defaultGameSettings = value; }
    }
    #endregion

    #region FACTORIES
    /// <summary>
    /// Runs the whole new-player constructor, which draws a fresh ID from PlayerUID, and then marks
    /// the primary tutorial complete.
    /// </summary>
    public static Player CreateMock()
    {
      var p = new Player();
      p.tutorial.SetTutorialComplete(PlayerTutorialID.Primary, true);
      return p;
    }
    #endregion

    #region EVENTS
    /// <summary>
    /// Two scopes on the Player type: one without a route for named events, and one under the
    /// game/player route for path-style events.
    /// </summary>
    private static readonly IEventScope events = EventScopeFactory.OfType(typeof(Player), null);
    private static readonly IEventScope rotues = EventScopeFactory.OfType(typeof(Player), "game/player");


    /// <summary>
    /// The explicit casts throw InvalidCastException if Require returns a template of a different
    /// generic type.
    /// </summary>
    public static readonly EventTemplate<Player>
      LEVEL_UP = (EventTemplate<Player>)rotues.Require("/level-up");

    public static readonly EventTemplate<Player, GameEntityCount>
      LEVEL_UP_COLLECT_ITEM = (EventTemplate<Player, GameEntityCount>)rotues.Require("/level-up/collect/item");

		public static readonly EventTemplate<Player>
		  POST_LEVEL_UP = (EventTemplate<Player>)events.Require("POST_LEVEL_UP");

    #endregion

    #region IDs
    public UID<int> ConstructionUID { get; private set; }
    public UID<int> GameContractUID { get; private set; }
    /// <summary>
    /// Shared by all players; Initialize draws the next value from it whenever a player's id is
    /// zero or below.
    /// </summary>
    public static readonly UID<int> PlayerUID = new UIDInt(1000) { MinValue = 1000 };
    /// <summary>
    /// With pretty, the length grows to leave room for a dash after every four characters. For
    /// example, size 16 becomes 16 + 4 - 1 = 19: four groups of four separated by three dashes. The
    /// buffer is borrowed from a pool, so the string must be built from it before the buffer is
    /// returned.
    /// </summary>
    public static string GenerateID(int size = 16, bool pretty = true) 
    {
      var b = DynamicArray<char>.Lazy.Get();
      
      if (pretty)
        size += size / 4 - 1;

      b.EnsureCapacity(size);
      GenerateID(b.array, size, pretty);

      var id = new string(b.array, 0, size);
      DynamicArray<char>.Lazy.Return(ref b);

      return id;
    }

    /// <summary>
    /// Fills the first size slots. j counts characters in the current group; when it reaches 4, a
    /// dash is written and j is reset to -1 so the loop increment brings it back to 0. Every other
    /// slot gets a code from Random.Next(97, 123). Here pretty defaults to false, unlike the
    /// string-returning overload.
    /// </summary>
    public static void GenerateID(char[] buffer, int size, bool pretty = false) {

      for (int i = 0, j = 0; i < size; ++i, ++j)
      {
        if (pretty && j >= 4) { buffer[i] = '-'; j = -1; }
        else buffer[i] = (char)MathUtils.Random.Next(97, 123);
      }
    }
    #endregion

    #region MODULES
    public readonly PlayerStats
      stats = new PlayerStats();

    /// <summary>
    /// Rebuilt by Initialize on every construction and not serialized.
    /// </summary>
    [NonSerialized]
    protected object[] components;


    /// <summary>
    /// Used as the key into country.Cities and not serialized; a new player keeps 0 until
    /// SetActiveCity is called.
    /// </summary>
    [NonSerialized]
    protected int activeCityID;
    protected PlayerStaff staff;

    protected PlayerQuestLog quests;
    protected Trades.PlayerTrades trades;
    protected PlayerProfile profile;
    protected PlayerIntroEntity intro;
    protected PlayerCommerce commerce;
    protected PlayerCommunity community;
    protected PlayerInventory inventory;

    protected PlayerChests chests;

    protected PlayerCollections collections;
    protected PlayerTraders traders;
    protected PlayerChallenges challenges;
    protected PlayerOffers offers;
    protected PlayerDiscounts discounts;
    protected PlayerABStats abStats;

    public readonly PlayerAchievementsLog achievements;
    public readonly PlayerVault vault;

    [NonSerialized]
    protected bool isMain;

    protected PlayerTutorial tutorial;
    protected GameSettingsEntity gameSettigs;
    public readonly PlayerMisc misc;

    public PlayerProfile Profile { get { return profile; } }
    public PlayerInventory Inventory { get { return inventory; } }
    public PlayerIntroEntity Intro { get { return intro; } }
    /// <summary>
    /// Looks up country.Cities with the stored ID on every read, so that ID must exist in the
    /// collection; the setter goes through SetActiveCity.
    /// </summary>
    public PlayerCity City
    {
      get { return this.country.Cities[activeCityID]; }
      set { this.SetActiveCity(value); }
    }
    public PlayerStaff Staff { get { return staff; } }
    public PlayerQuestLog Quests { get { return quests; } }
    public Trades.PlayerTrades Trades { get { return trades; } }
    public PlayerCommunity Community { get { return community; } }
    public PlayerCommerce Commerce { get { return commerce; } }
    public PlayerChests Chests { get { return chests; } }
    public PlayerCollections Collections { get { return collections; } }
    public PlayerTraders Traders { get { return traders; } }
    public PlayerChallenges Challenges { get { return challenges; } }
    public PlayerOffers Offers { get { return offers; } }
    public PlayerDiscounts Discounts { get { return discounts; } }
    public PlayerABStats ABStats { get { return abStats; } }
    public PlayerTutorial Tutorial { get { return tutorial; } }
    #endregion

    [SerializeField]
    protected int id, xp, money, coins, level;

    [NonSerialized]
    protected string offlineID;

    public int ID { get { return id; } }
    public string OfflineID { get { return offlineID; } set { offlineID = value; } }

    public long creationTime;
    public PlayerCountry country;

    public bool IsMain
    {
      get { return isMain; }
      set { isMain = value; }
    }

    public PlayerAge Age
    {
      get
      {
        // Profiles younger than the configured kidAge count as Kid; equal or older profiles count
        // as Adult.
        return this.Profile.Years < GameData.DynamicConfig.player.kidAge ? PlayerAge.Kid : PlayerAge.Adult;
      }
    }
    /// <summary>
    /// Falls back to DefaultGameSettings, which in turn falls back to GameData.Settings.
    /// </summary>
    public GameSettingsEntity GameSettigs
    {
      get { return gameSettigs ?? DefaultGameSettings; }
      set { gameSettigs = value; }
    }

    /// <summary>
    /// CTOR: New player
    /// </summary>
    public Player()
    {
      // Staff starts with two free workers, the same default the restoring constructor uses when
      // the save has no staff.
      var staff = new PlayerStaff(this);
      staff.InitializeFreeWorkers(2);

      this.country = new PlayerCountry(this);
      this.staff = staff;
      this.profile = new PlayerProfile(this);
      this.tutorial = new PlayerTutorial(this);
      this.commerce = new PlayerCommerce(this);
      this.community = new PlayerCommunity(this);
      this.quests = new PlayerQuestLog(this);
      this.achievements = new PlayerAchievementsLog(this);
      this.chests = new PlayerChests(this);
      this.trades = new Trades.PlayerTrades(this);
      this.inventory = new PlayerInventory(this);
      this.collections = new PlayerCollections(this);
      this.traders = new PlayerTraders(this);
      this.challenges = new PlayerChallenges(this);
      this.offers = new PlayerOffers(this);
      this.discounts = new PlayerDiscounts(this);
      this.intro = new PlayerIntroEntity();
      this.abStats = new PlayerABStats(this);
      this.vault = new PlayerVault(this);
      this.misc = new PlayerMisc();

      // Must run last, because it gathers the modules assigned above and binds them to this
      // player.
      this.Initialize();
    }

    /// <summary>
    /// CTOR: Restored player progress
    /// </summary>
    public Player(PlayerSave save)
    {
      // save.player is also dereferenced below to restore cities, so it must not be null either.
      if (save == null) throw new ArgumentNullException("save");

      var playerStaff = save.PlayerStaff;
      if (save.PlayerStaff == null)
      {
        playerStaff = new PlayerStaff(this);
        playerStaff.InitializeFreeWorkers(2);
      }

      this.staff = playerStaff;

      // country, commerce and community are always created fresh; the other modules come from the
      // save when present.
      this.country = new PlayerCountry(this);
      this.profile = save.profile ?? new PlayerProfile(this);
      this.tutorial = save.Tutorial ?? new PlayerTutorial(this);
      this.commerce = new PlayerCommerce(this);
      this.community = new PlayerCommunity(this);
      this.quests = save.Quests ?? new PlayerQuestLog(this);
      this.achievements = save.achievements ?? new PlayerAchievementsLog(this);
      this.chests = save.Chests ?? new PlayerChests(this);
      this.trades = save.Trades ?? new Trades.PlayerTrades(this);
      this.inventory = save.Inventory ?? new PlayerInventory(this);
      this.collections = save.Collections ?? new PlayerCollections(this);
      this.traders = save.Traders ?? new PlayerTraders(this);
      this.challenges = save.Challenges ?? new PlayerChallenges(this);
      this.offers = save.Offers ?? new PlayerOffers(this);
      this.discounts = save.Discounts ?? new PlayerDiscounts(this);
      this.abStats = save.ABStats ?? new PlayerABStats(this);
      this.vault = save.vault ?? new PlayerVault(this);
      this.misc = save.misc ?? new PlayerMisc();

      // Cities are registered before the active city is chosen, because SetActiveCity stores only
      // an ID that the City getter resolves through country.Cities.
      this.country.RegisterCities(save.player.country.Cities);
      this.SetActiveCity(save.player.City);

      intro = save.PlayerIntroEntity ?? new PlayerIntroEntity();

      this.Initialize();

    }

    Player IHavePlayer.Player
    {
      get { return this; }
    }
    private void Initialize()
    {
      // Only modules in this array are rebound by UpdateComponents; intro, abStats and misc are
      // not listed.
      components = new object[]
      {
        country, staff, profile, tutorial, commerce, community, quests,
        achievements, chests, trades, inventory, collections,
        traders, challenges, offers, vault, discounts
      };

      // Both counters restart at 0 on every construction.
      ConstructionUID = new UIDInt(0);
      GameContractUID = new UIDInt(0);

      // Runs before UpdateComponents, so modules are bound to a player whose id, offline ID and
      // starting balances are already set.
      this.UpdatePlayerID();

      this.UpdateComponents();
    }

    internal void SetPlayerID(int uniqueID)
    {
      // Property.Set reports whether the value changed, so assigning the same ID raises no
      // notification.
      if (Property.Set(ref this.id, uniqueID))
        OnPropertyChanged(ID_PROPERTY);
    }

    /// <summary>
    /// Fills only missing values, so repeated calls leave an initialized player as it is. When the
    /// offline ID is empty, a 19-character pretty ID is generated. If the dynamic config is loaded,
    /// money and coins are then overwritten with the configured start values, by direct field
    /// writes with no notification.
    /// </summary>
    internal void UpdatePlayerID()
    {
      var dynConfig = GameData.DynamicConfig;

      if (this.id <= 0)
      {
        SetPlayerID(PlayerUID.Next());
      }

      if (string.IsNullOrEmpty(this.offlineID))
      {
        offlineID = GenerateID();

        if (dynConfig != null)
        {
          var plrConfig = dynConfig.player;
          money = plrConfig.startMoney;
          coins = plrConfig.startCoins;
        }
      }

      // Only a zero or negative value is replaced, so a restored or copied time is kept.
      if (this.creationTime <= 0)
      {
        // The wall-clock creation time in Unix seconds.
        this.creationTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
      }
    }

    #region Methods
    public int Money { get { return this.money; } set { this.money = value; } }
    public int Coins { get { return this.coins; } set { this.coins = value; } }
    /// <summary>
    /// Entities of type 255 with ID 1001, 1002 or 1003 read money, coins and XP directly. Any other
    /// type-255 ID, like every other entity, is counted by the inventory.
    /// </summary>
    public int GetCount(GameEntity entity)
    {
      if (entity.type == 255)
      {
        switch (entity.ID)
        {
          case 1001: return this.Money;
          case 1002: return this.Coins;
          case 1003: return this.XP;
        }
      }

      return this.inventory.Count(entity);
    }
    /// <summary>
    /// Any currency other than Money and Coins reports 0.
    /// </summary>
    public int GetCurrency(CurrencyType currency)
    {
      switch (currency)
      {
        case CurrencyType.Money: return this.Money;
        case CurrencyType.Coins: return this.Coins;
      }

      return 0;
    }

    public bool CanWithdraw(int value, CurrencyType currency)
    {
      // Negative amounts are refused rather than treated as deposits.
      if (value < 0)
        return false;

      switch (currency)
      {
        case CurrencyType.Money: return this.Money >= value;
        case CurrencyType.Coins: return this.Coins >= value;
      }

      return false;
    }


    public bool Deposit(IList<GameEntityTransfer> list, GameTransferGenesis genesis)
    {
      return Deposit(list, genesis, false);
    }

    /// <summary>
    /// Stops at the first transfer whose Deposit result is negative and returns false; transfers
    /// before it stay deposited.
    /// </summary>
    public bool Deposit(IList<GameEntityTransfer> list, GameTransferGenesis genesis, bool allowOverflow)
    {
      foreach (var t in list)
      {
        if (Deposit(t, genesis, allowOverflow) < 0)
          return false;
      }
      return true;
    }
    /// <summary>
    /// Throws on a negative value. The GameEntityCount overload returns false for negatives first
    /// and so never reaches this throw. Neither currency has an upper limit here.
    /// </summary>
    public bool CanDeposit(int value, CurrencyType currency)
    {
      if (value < 0)
        throw new ArgumentOutOfRangeException("value", string.Format("Value must be >0 while Deposit!" ));

      switch (currency)
      {
        case CurrencyType.Money: return true;
        case CurrencyType.Coins: return true;
      }

      return false;
    }

    /// <summary>
    /// Applies the signed delta with no balance check; Withdraw runs CanWithdraw before calling it.
    /// It then notifies MONEY_PROPERTY, emits a GameTransferLink SUCCESS event carrying the delta
    /// and genesis, and records an analytics event. A zero delta skips all of these.
    /// </summary>
    public void ModifyMoney(int delta, GameTransferGenesis genesis)
    {
      if (delta == 0)
        return;

      money += delta;

      OnPropertyChanged(MONEY_PROPERTY);

      var link = GameTransferLink.Create(this, GameEntity.Money, delta, genesis);
      GameTransferLink.SUCCESS.Emit(link);

      Brineria.Analytics.AnalyticSystem.Event(GameAnalyticEvent.GAME_CURRENCY_MONEY_CHANGE, delta);
    }
    /// <summary>
    /// Same steps as ModifyMoney, applied to coins and COINS_PROPERTY.
    /// </summary>
    public void ModifyCoins(int delta, GameTransferGenesis genesis)
    {
      if (delta == 0)
        return;

      coins += delta;

      OnPropertyChanged(COINS_PROPERTY);

      var link = GameTransferLink.Create(this, GameEntity.Coins, delta, genesis);
      GameTransferLink.SUCCESS.Emit(link);

      Brineria.Analytics.AnalyticSystem.Event(GameAnalyticEvent.GAME_CURRENCY_COINS_CHANGE, delta);
    }

    #region Map{GameEntityCount}
    public bool CanWithdraw(GameEntityCount value)
    {
      if (value.count < 0)
        return false;

      // ID 1003 is absent from this switch, so XP can never be withdrawn.
      if (value.entity.type == 255)
      {
        switch (value.entity.ID)
        {
          case 1001: return Money >= value.count;
          case 1002: return Coins >= value.count;
        }

        return false;
      }

      return inventory.Count(value.entity) >= value.count;
    }

    /// <summary>
    /// Returns 0 when every entry passes; otherwise returns the bitwise complement of the first
    /// failing index. A failure at index 0 gives -1 and one at index 2 gives -3; ~result recovers
    /// the index.
    /// </summary>
    public int CanWithdraw(DynamicArray<GameEntityCount> values)
    {
      for (int i = 0, n = values.size; i < n; i++)
      {
        if (!CanWithdraw(values.array[i]))
          return ~i;
      }

      return 0;
    }
    public bool CanWithdraw(IEnumerable<GameEntityCount> values)
    {
      foreach (var value in values)
      {
        if (!CanWithdraw(value))
          return false;
      }

      return true;
    }

    /// <summary>
    /// Money and coins are withdrawn with genesis Game. Chest items go to the chest module, and
    /// non-chest items and all other types fall through to the inventory.
    /// </summary>
    public bool Withdraw(GameEntityCount value)
    {
      if (!CanWithdraw(value)) return false;

      switch (value.entity.type)
      {
        case 255:
          switch (value.entity.ID)
          {
            case 1001:
              ModifyMoney(-value.count, GameTransferGenesis.Game);
              return true;
            case 1002:
              ModifyCoins(-value.count, GameTransferGenesis.Game);
              return true;
          }
          return false;

        case 5:
          {
            var item = value.entity.AsItem();
            if (item.IsChest)
            {
              return this.Chests.WithdrawChest(value) >= 0;
            }
            break;
          }
      }

      return inventory.Withdraw(value) >= 0;
    }
    /// <summary>
    /// Every entry is checked before anything changes, so a failed check leaves all balances
    /// untouched. If a Withdraw fails in the second pass, entries before it remain withdrawn.
    /// Failures are reported as ~index.
    /// </summary>
    public int Withdraw(DynamicArray<GameEntityCount> values)
    {
      for (int i = 0, n = values.size; i < n; i++)
      {
        if (!CanWithdraw(values.array[i]))
          return ~i;
      }

      for (int i = 0, n = values.size; i < n; i++)
      {
        if( !Withdraw(values.array[i]) )
          return ~i;
      }

      return 0;
    }
    #endregion
    #region Map{GameEntityTransfer}
    /// <summary>
    /// A player-actor transfer becomes a Deposit of its item on this player. Otherwise the actor is
    /// resolved through staff: a PlayerProf receives the item without genesis or the overflow flag,
    /// and any other receiver is logged and yields -1.
    /// </summary>
    public int Deposit(GameEntityTransfer value, GameTransferGenesis genesis, bool allowOverflow = false)
    {
      if (value.IsPlayerActor)
        return Deposit(value.item, genesis, allowOverflow);

      var actor = value.actor;
      var creature = staff.GetPlayerCreature(actor);

      var prof = creature as PlayerProf;
      if (prof != null)
      {
        return prof.Deposit(value.item);
      }

      UnityEngine.Debug.LogError("unknown/unsupported receiver " + actor + " (resolved creature: " + creature + ")");
      return -1;
    }
    /// <summary>
    /// Mirrors Deposit, except that an unresolved receiver is logged and still reported as
    /// depositable.
    /// </summary>
    public bool CanDeposit(GameEntityTransfer value)
    {
      if (value.IsPlayerActor)
        return CanDeposit(value.item);

      var actor = value.actor;
      var creature = staff.GetPlayerCreature(actor);

      var prof = creature as PlayerProf;
      if (prof != null)
      {
        return prof.CanDeposit(value.item);
      }

      UnityEngine.Debug.LogError("unknown/unsupported receiver " + actor + " (resolved creature: " + creature + ")");
      return true;
    }
    #endregion
    #region Map{GameEntityCount}
    /// <summary>
    /// XP is always accepted, and unknown type-255 IDs are refused. Chests whose GameData entry is
    /// IsInstantly are accepted outright; other chests and all other items are checked by the
    /// inventory.
    /// </summary>
    public bool CanDeposit(GameEntityCount value)
    {
      if (value.count < 0)
        return false;

      switch (value.entity.type)
      {
        case 255:
          switch (value.entity.ID)
          {
            case 1001: return CanDeposit(value.count, CurrencyType.Money);
            case 1002: return CanDeposit(value.count, CurrencyType.Coins);
            case 1003: return true;
          }
          return false;

        case 5:
          var item = value.entity.AsItem();
          if (item.IsChest)
          {
            var chest = GameData.Chests.GetByKey2(item.ID);
            if (chest != null && chest.IsInstantly)
              return true;
          }
          break;
      }

      return inventory.CanDeposit(value.entity, value.count);
    }
    /// <summary>
    /// Returns 0 or the complement of the first failing index, with the same encoding as
    /// CanWithdraw.
    /// </summary>
    public int CanDeposit(DynamicArray<GameEntityCount> values)
    {
      for (int i = 0, n = values.size; i < n; i++)
      {
        if (!CanDeposit(values.array[i]))
          return ~i;
      }

      return 0;
    }
    /// <summary>
    /// Returns 0 on success and -1 when the check or the inventory rejects. It returns -2 for an
    /// unknown type-255 ID, GiveXP's 0 or 1 for XP, and DepositChest's result for chests.
    /// allowOverflow skips CanDeposit and passes TransferOptions.OVERFLOW to the inventory.
    /// </summary>
    public int Deposit(GameEntityCount value, GameTransferGenesis genesis, bool allowOverflow = false)
    {
      if (!allowOverflow && !CanDeposit(value))
        return -1;

      switch (value.entity.type)
      {
        case 255:
          switch (value.entity.ID)
          {
            case 1001:
              ModifyMoney(value.count, genesis);
              return 0;
            case 1002:
              ModifyCoins(value.count, genesis);
              return 0;
            case 1003:
              return GiveXP(value.count, genesis);
          }
          return -2;

        case 5:
          var item = value.entity.AsItem();
          if (item.IsChest)
          {
            return this.Chests.DepositChest(value);
          }
          break;
      }

      var options = allowOverflow ? TransferOptions.OVERFLOW : TransferOptions.DEFAULT;
      if (!inventory.Deposit(value.entity, value.count, options))
        return -1;

      return 0;
    }
    /// <summary>
    /// With allowOverflow the pre-check is skipped. A failing Deposit still stops the loop with
    /// ~index, and entries before it stay deposited.
    /// </summary>
    public int Deposit(DynamicArray<GameEntityCount> values, GameTransferGenesis genesis, bool allowOverflow = false)
    {
      if (!allowOverflow)
      {
        for (int i = 0, n = values.size; i < n; i++)
        {
          if (!CanDeposit(values.array[i]))
            return ~i;
        }
      }

      for (int i = 0, n = values.size; i < n; i++)
      {
        if (Deposit(values.array[i], genesis, allowOverflow) < 0)
          return ~i;
      }

      return 0;
    }
    #endregion
    #endregion

    #region PROPERTIES
    public int Level
    {
      get { return this.level; }
      set
      {
        // Values above MaxPlayerLevel are clamped to it; lower values, including negatives, pass
        // through unchanged.
        value = MathUtils.Min(GameSettingsEntity.MaxPlayerLevel, value);
        if (Property.Set(ref this.level, value)) OnPropertyChanged(LEVEL_PROPERTY);
      }
    }

    public int XP
    {
      get { return this.xp; }
      set { if (Property.Set(ref this.xp, value)) OnPropertyChanged(XP_PROPERTY); }
    }

		#endregion
		/// <summary>
		/// At max level the gain is discarded and 0 is returned. Otherwise XP is added and compared
		/// with the threshold for the current level, and at most one level is gained per call.
		/// Example: level 3, XP 80, threshold 100, gain 50 gives XP 130, so the level becomes 4, XP
		/// becomes 30 and the result is 1. Surplus above the next threshold waits for a later call.
		/// </summary>
		public int GiveXP(int value, GameTransferGenesis genesis)
		{
      if (this.Level >= GameSettingsEntity.MaxPlayerLevel) return 0;

      this.XP += value;

			int nextLevelXP = GetNextLevelXP();

			if (this.XP < nextLevelXP)
				return 0;

			this.Level++;
			this.XP -= nextLevelXP;

      return 1;
    }
    /// <summary>
    /// Asks the dynamic config for the XP delta needed to advance from the current level.
    /// </summary>
    public int GetNextLevelXP()
    {
      return GameData.DynamicConfig.player.GetNextLevelDeltaXP(this.Level);
    }

    /// <summary>
    /// Matches only subjects of type 7 whose ID equals this player's ID.
    /// </summary>
    public bool IsSubjectOf(GameTransferLink transferLink)
    {
      switch (transferLink.subject.type)
      {
        case 7:
          if (transferLink.subject.ID == this.ID)
            return true;
          break;
      }

      return false;
    }

    public bool HasSameID(Player other)
    {
      return other != null && ID == other.ID;
    }

    public bool HasSameID(int playerID)
    {
      return ID == playerID;
    }

    /// <summary>
    /// Copies the scalar fields directly, so no property-change notifications fire. It then uses
    /// PackUtils to copy other.stats.Persistent(false) into stats.Persistent(true).
    /// </summary>
    public void CopyValuesOf(Player other)
    {
      id = other.id;
      xp = other.xp;
      money = other.money;
      coins = other.coins;
      level = other.level;
      offlineID = other.OfflineID;

      PackUtils.CopyTo(
        other.stats.Persistent(false),
        stats.Persistent(true)
      );
    }

    /// <summary>
    /// Adds this player's stats first, then lets the inventory append its own.
    /// </summary>
    public void CollectStats(IList<IStats> buffer)
    {
      buffer.Add(this.stats);
      if (inventory != null) inventory.CollectStats(buffer);
    }

    protected void UpdateComponents()
    {
      if (components == null) return;

      for (int i = 0, n = components.Length; i < n; i++)
        UpdateComponent(components[i]);
    }

    protected void UpdateComponent(object component)
    {
      // Objects deriving from neither Component nor ReactiveComponent are skipped.
      if (component == null) return;

      if (component is Player.Component)
      {
        (component as Player.Component).SetPlayer(this);
      }
      else if (component is Player.ReactiveComponent)
      {
        (component as Player.ReactiveComponent).SetPlayer(this);
      }
    }


    /// <summary>
    /// Stores only the city's ID; the City getter resolves the instance again on every read.
    /// </summary>
    public void SetActiveCity(PlayerCity value)
    {
      SetActiveCityID(value.ID);
    }

    public void SetActiveCityID(int value)
    {
      this.activeCityID = value;
    }

    public bool OnDefaultCity()
    {
      // Compares the default city and the current City by reference.
      return (object)country.GetDefaultCity() == (object)City;
    }

    /// <summary>
    /// Base class for modules that keep their owning player. SetPlayer does nothing and returns
    /// false for the same player; otherwise it stores the new player and calls OnSwitchPlayer so
    /// subclasses can react.
    /// </summary>
    public class Component : IHavePlayer
    {
      protected Player player;
      public Component(Player player)
      {
        this.player = player;
      }

      public Player Player { get { return player; } }
      public bool SetPlayer(Player value)
      {
        if (player == value)
          return false;

        player = value;
        OnSwitchPlayer();
        return true;
      }

      protected virtual void OnSwitchPlayer() { }
    }

    /// <summary>
    /// Same contract as Component, but it also raises a Player property change before
    /// OnSwitchPlayer runs.
    /// </summary>
    public class ReactiveComponent : ReactiveObject, IHavePlayer
    {
      protected Player player;
      public ReactiveComponent(Player player)
      {
        this.player = player;
      }

      public static readonly string
        PlayerProperty = "Player";

      public Player Player { get { return player; } }
      public bool SetPlayer(Player value)
      {
        if (player == value)
          return false;

        player = value;
        OnPropertyChanged(PlayerProperty);
        OnSwitchPlayer();
        return true;
      }

      protected virtual void OnSwitchPlayer() { }
    }

  }

  public static class PlayerExtensions
  {
    /// <summary>
    /// Each helper watches one Player property by its name constant, passing the handler and flag
    /// through to WatchProperty.
    /// </summary>
    public static PropertyWatch XP(this Player o, PropertyChangedEventHandler h, bool a = false) { return o.WatchProperty(Player.XP_PROPERTY, h, a); }
    public static PropertyWatch Level(this Player o, PropertyChangedEventHandler h, bool a = false) { return o.WatchProperty(Player.LEVEL_PROPERTY, h, a); }
    public static PropertyWatch Money(this Player o, PropertyChangedEventHandler h, bool a = false) { return o.WatchProperty(Player.MONEY_PROPERTY, h, a); }
    public static PropertyWatch Coins(this Player o, PropertyChangedEventHandler h, bool a = false) { return o.WatchProperty(Player.COINS_PROPERTY, h, a); }

    /// <summary>
    /// Created on first need by GetPlayerOrMock and shared afterwards.
    /// </summary>
    private static Player _mockPlayer;
    public static Player MockPlayer
    {
      get { return _mockPlayer; }
    }

    public static Player GetPlayer(this IHavePlayer instance)
    {
      return (instance != null) ? instance.Player : null;
    }

    public static Player GetPlayer(this IHavePlayer instance, bool canUseMock)
    {
      // With canUseMock, a missing player is replaced by the shared mock; without it, null is
      // returned.
      return (canUseMock) ? instance.GetPlayerOrMock() : instance.GetPlayer();
    }

    public static Player GetPlayerUI(this IHavePlayer instance)
    {
      return instance.GetPlayer();
    }

    /// <summary>
    /// Returns the instance's player, or the shared mock when the instance or its player is null.
    /// </summary>
    public static Player GetPlayerOrMock(this IHavePlayer instance)
    {
      var player = instance != null ? instance.Player : null;
      if (player == null)
        player = _mockPlayer ?? (_mockPlayer = Player.CreateMock());

      return player;
    }

    public static bool IsMock(this IHavePlayer instance)
    {
      // True only after the mock exists and the instance resolves to that same object; a null
      // instance resolves to null and gives false.
      return _mockPlayer != null && (object)_mockPlayer == (object)instance.GetPlayer();
    }
  }

  public class PlayerABStats : Player.Component
  {
    public PlayerABStats(Player player)
      : base(player)
    {
      // Starts with an empty, non-null list, so GetActive can scan it right away.
      Active = new DynamicArray<Brineria.Game.Controllers.ABTestData>();
    }

    public DynamicArray<Brineria.Game.Controllers.ABTestData> Active { get; set; }

    public bool HasActive(string name)
    {
      return GetActive(name) != null;
    }

    /// <summary>
    /// Scans linearly and returns the first record whose name matches exactly, or null if none
    /// does.
    /// </summary>
    public Brineria.Game.Controllers.ABTestData GetActive(string name)
    {
      for (int i = 0; i < Active.size; i++)
      {
        var test = Active.array[i];

        if (test.name == name)
        {
          return test;
        }
      }
      return null;
    }
  }

  public class PlayerABStatsXml : XConverter<PlayerABStats>
  {
    public System.Xml.Linq.XName xID = "id";

    public PlayerABStatsXml()
      : this("ABStats") { }

    public PlayerABStatsXml(string name)
      : base(name) { }

    protected static PlayerABStatsXml defaultConverter;
    public static PlayerABStatsXml Default
    {
      get
      {
        // Creates the shared converter on first access.
        return defaultConverter ?? (defaultConverter = new PlayerABStatsXml());
      }
    }

    public override PlayerABStats ToObject(System.Xml.Linq.XElement xml)
    {
      // The restored object has no owning player until one is bound; a null array from the reader
      // is replaced by an empty one.
      return new PlayerABStats(null)
      {
        Active = ABTestDataXml.Default.ToDynamicArray(xml) ?? new DynamicArray<Brineria.Game.Controllers.ABTestData>()
      };
    }

    public override System.Xml.Linq.XElement ToXml(PlayerABStats value)
    {
      // Builds an element named by this converter and writes the active records into it.
      var xml = new System.Xml.Linq.XElement(XName);
      ABTestDataXml.Default.SerializeTo(xml, value.Active);
      return xml;
    }
  }
}

/*
 * Manages a player's chests: depositing chest items, timing their unlock with a commerce game
 * contract, and opening them. A chest whose config marks it instant opens on deposit and pays out
 * its reward at once. Any other chest goes into the player's inventory and the chests list. From
 * there LaunchChest starts an unlock timer, with one opening chest allowed at a time. Once that
 * timer is ready, OpenChest deletes it, drops the chest from the list and announces the reward
 * items. Each step emits its own chest event, and deposit and launch also emit an app-level
 * PlayerChestEvent.
 */
using Brineria.MVCS;

using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Extensions;
using BRARIMEX.Reactive;
using BRARIMEX.Serialization;

using UnityEngine;

namespace Brineria.Game
{
    public struct PlayerChestEvent
    {
        public PlayerChest chest;

        /// <summary>
        /// Event IDs that are passed as strings to Context.app.Emit together with a
        /// PlayerChestEvent.
        /// </summary>
        public static readonly EventID
            LAUNCHED = "player-chest-launched",
            DEPOSITED = "player-chest-deposited",
            READY_TO_OPEN = "player-chest-ready-to-open";
    }

    public class PlayerChest : IHavePlayer, ICommerceAgent
    {
        /// <summary>
        /// Bit position in state that holds the open flag that IsOpened reads and writes.
        /// </summary>
        public const int CHEST_IS_OPEN = 0;

        protected DynamicArray<GameEntityTransfer> reward;

        /// <summary>
        /// Cтиль представления
        /// </summary>
        /// 0bit - Is Chest Open?
        public Bit8 state;

        /// <summary>
        /// Ссылка на Chests.xml
        /// </summary>
        protected ChestEntity entity;

        public GameEntity itemEntity;

        public int playerLevel;

        public PlayerChest() { }

        private static readonly IEventScope routes = EventScopeFactory.OfType(typeof(PlayerChest), "game/player/chest");

        public static readonly EventTemplate<PlayerChest> 
            GIVEN = (EventTemplate<PlayerChest>)routes.Require("/given"),
            START = (EventTemplate<PlayerChest>)routes.Require("/start"),
            READY = (EventTemplate<PlayerChest>)routes.Require("/ready"),
            SPEEDUP = (EventTemplate<PlayerChest>)routes.Require("/speedup"),
            OPEN = (EventTemplate<PlayerChest>)routes.Require("/open"),
            OPEN_INSTANTLY = (EventTemplate<PlayerChest>)routes.Require("/open/instantly");

        public static readonly EventTemplate<PlayerChest, GameEntityCount>
            OPEN_INSTANTLY_REWARD_ITEM = (EventTemplate<PlayerChest, GameEntityCount>)routes.Require("/open/instantly/reward/item"),
            COLLECT_ITEM = (EventTemplate<PlayerChest, GameEntityCount>)routes.Require("/collect/item"),
            SPEEDUP_PRICE_ITEM = (EventTemplate<PlayerChest, GameEntityCount>)routes.Require("/speedup/price/item");

        public Player Player { get; set; }

        public bool IsOpened { get { return state[CHEST_IS_OPEN]; } set { state[CHEST_IS_OPEN] = value; } }

        public DynamicArray<GameEntityTransfer> Reward
        {
            get
            {
                // Worked out on first read from the chest config, the player level captured at
                // deposit and the player, then cached. Later level changes therefore do not alter
                // it.
                if (reward != null)
                    return reward;
                reward = new DynamicArray<GameEntityTransfer>();
                ChestTools.Mono.GetOutcome(this.ChestEntity, playerLevel, Player, reward);
                return reward;
            }
        }

        /// <summary>
        /// Returns the cached reward without computing it. It is null until Reward is read or
        /// SetRawReward is called.
        /// </summary>
        public DynamicArray<GameEntityTransfer> GetRawReward()
        {
            return reward;
        }

        public void SetRawReward(DynamicArray<GameEntityTransfer> buffer)
        {
            this.reward = buffer;
        }

        /// <summary>
        /// Ссылка на Chest.xml
        /// </summary>
        public ChestEntity ChestEntity
        {
            get
            {
                // Found by matching a config's itemId against this chest's item ID, then cached.
                // When nothing matches it stays null, and the search runs again on the next read.
                if (entity != null)
                    return entity;
                foreach (ChestEntity ce in GameData.Chests)
                {
                    if (ce.itemId == itemEntity.ID)
                    {
                        this.entity = ce;
                        break;
                    }
                }
                return entity;
            }
        }

        public int OpenTimerID { get; protected set; }

        public void SetOpenTimerID(int value) { OpenTimerID = value; }

        /// <summary>
        /// Kept as an ID like the other timers: 0 means no timer, and every read looks the contract
        /// up through the player's commerce.
        /// </summary>
        public PlayerGameContract OpenTimer { get { return OpenTimerID > 0 ? this.Player.Commerce.GetGameContractByID(OpenTimerID) : null; } set { OpenTimerID = value != null ? value.ID : 0; } }

        /// <summary>
        /// Without a timer a chest is neither opening nor ready. With one, it is opening until the
        /// contract's IsReadyView turns true, and ready to open after that.
        /// </summary>
        public bool IsOpening { get { return OpenTimer != null && !OpenTimer.IsReadyView; } }

        public bool IsReadyToOpen { get { return OpenTimer != null && OpenTimer.IsReadyView; } }

        public void GetPrice(DynamicArray<GameEntityCount> buffer)
        {
        }

        public void GetReward(DynamicArray<GameEntityTransfer> buffer)
        {
            // Appends to the buffer, so entries already in it remain.
            buffer.AddRange(Reward);
        }

        public static implicit operator GameEntity(PlayerChest entity)
        {
            // A null chest converts to the default GameEntity.
            return entity != null ? entity.itemEntity : default(GameEntity);
        }
    }

    public class PlayerChests : Player.Component
    {
        #region Fields

        public DynamicArray<PlayerChest> chests;

        #endregion

        #region Constructors and Destructors

        public PlayerChests(Player player)
            : base(player)
        {
            this.chests = new DynamicArray<PlayerChest>();
        }

        #endregion

        #region properties

        public static int GetMaxOpeningChestsCount()
        {
            // With a limit of 1, a second chest cannot start unlocking while another chest's timer
            // is still running.
            return 1;
        }

        public int OpeningChestsCount
        {
            get
            {
                int count = 0;
                for (int i = 0; i < chests.size; i++)
                {
                    PlayerChest chest = chests.array[i];
                    if (chest.IsOpening)
                        ++count;
                }
                return count;
            }
        }

        #endregion

        #region Methods

        public bool IsActiveChest(PlayerChest chest)
        {
            return chests.Contains(chest);
        }

        public int DepositChest(GameEntityCount value)
        {
            return this.DepositChest(value.entity, value.count);
        }

        /// <summary>
        /// Returns -1 for an item that is not a chest, and 0 for a count of 0 or less. Otherwise it
        /// returns the number of chests handled, or the inventory's negative code if that code
        /// stops the loop; chests handled before the stop stay deposited.
        /// </summary>
        public int DepositChest(GameEntity value, int count)
        {
            GameEntity item = value;
            ItemEntity entity = item.AsItem();
            if (entity == null || !entity.IsChest)
            {
                Debug.LogError("Can't deposit not chest entity as chest " + item);
                return -1;
            }

            int result = 0;
            for (int i = 0; i < count; i++)
            {
                PlayerChest chest = new PlayerChest();
                chest.itemEntity = item;
                // The level is captured now and used later, when the reward is first computed.
                chest.playerLevel = Player.Level;
                chest.Player = this.Player;
                // Instant chests are never added to the chests list. Their reward is deposited at
                // once through the active player service, then OPEN_INSTANTLY is emitted, then one
                // reward event per item.
                if (chest.ChestEntity.IsInstantly)
                {
                    var outcome = chest.Reward;
                    var playerService = GameService.ActivePlayerService;
                    for (int j = 0; j < outcome.size; j++)
                    {
                        playerService.Deposit(
                            outcome.array[j],
                            GameTransferGenesis.Chest,
                            true);
                    }
                    PlayerChest.OPEN_INSTANTLY.Emit(chest);
                    for (int j = 0; j < outcome.size; j++)
                    {
                        PlayerChest.OPEN_INSTANTLY_REWARD_ITEM.Emit(
                            chest, outcome.array[j].item);
                    }
                }
                else
                {
                    // A normal chest goes into the inventory as one item and into the chests list,
                    // where it waits to be launched.
                    int inventoryReturn = Player.Inventory.Deposit(item, 1);
                    if (inventoryReturn < 0)
                    {
                        Debug.LogError("Can't deposit chest. " + item);
                        return inventoryReturn;
                    }

                    chests.Add(chest);
                    Context.app.Emit(
                        new PlayerChestEvent { chest = chest },
                        (string)PlayerChestEvent.DEPOSITED);
                    PlayerChest.GIVEN.Emit(chest);
                }
                ++result;
            }
    
            return result;
        }

        public int WithdrawChest(GameEntityCount value)
        {
            // Always throws; withdrawing is not supported through this component.
            throw new System.MissingMethodException("Use Player.Chests.WithdrawChest()");
        }

        /// <summary>
        /// Можно ли открыть данный сундук в текущий момент (наличие в storage, пустые слоты)
        /// </summary>
        /// <param name="chest"></param>
        /// <returns>
        /// Success: 0
        /// Errors:
        /// -1 -- нет данного сундука в player.chests
        /// -2 -- слоты активных сундуков заполнены
        /// </returns>
        public int CanLaunchChest(PlayerChest chest)
        {
            if (!IsActiveChest(chest))
            {
                return -1;
            }
            // A chest that is already unlocking counts too, so launching that same chest again
            // also returns -2 under the limit of 1.
            if (OpeningChestsCount >= GetMaxOpeningChestsCount())
            {
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// Начать открытие сундука
        /// </summary>
        /// <param name="chest"></param>
        /// <returns>
        /// +: number
        /// -: errors
        /// </returns>
        public int LaunchChest(PlayerChest chest)
        {
            int eligible = CanLaunchChest(chest);
            if (eligible < 0)
            {
                return eligible;
            }

            // Unlock timer of the config's unlockTime seconds. It is validated and saved before it
            // is started and attached to the chest.
            var timer = player.Commerce.CreateGameContract(GameTime.FromSeconds(chest.ChestEntity.unlockTime));
            player.Commerce.ValidateContract(timer);
            player.Commerce.SaveContract(timer);

            timer.Start();

            chest.OpenTimer = timer;

            // The chest event is emitted before the app-level LAUNCHED event.
            PlayerChest.START.Emit(chest);

            Context.app.Emit(new PlayerChestEvent { chest = chest }, (string)PlayerChestEvent.LAUNCHED);
            
            return 0;
        }

        /// <summary>
        /// Можно ли открыть данный сундук в текущий момент (наличие в storage, пустые слоты)
        /// </summary>
        /// <param name="chest"></param>
        /// <returns>
        /// Success: 0
        /// Errors:
        /// -1 -- нет данного сундука в player.chests
        /// -2 -- сундук не готов (т.е. не истек)
        /// </returns>
        public int CanOpenChest(PlayerChest chest)
        {
            if (!IsActiveChest(chest))
            {
                return -1;
            }
            if (!chest.IsReadyToOpen)
            {
                return -2;
            }
            return 0;
        }

        /// <summary>
        /// Открыть сундук
        /// </summary>
        /// <param name="chest"></param>
        /// <returns>
        /// +: number
        /// -: errors
        /// </returns>
        public int OpenChest(PlayerChest chest)
        {
            var eligible = CanOpenChest(chest);
            if (eligible < 0)
            {
                return eligible;
            }

            // Deleting the contract and clearing the ID makes both IsOpening and IsReadyToOpen
            // false afterwards.
            if (chest.OpenTimer != null)
            {
                player.Commerce.DeleteContract(chest.OpenTimer);
                chest.OpenTimer = null;
            }

            // Removed before OPEN is emitted, so inside handlers IsActiveChest already returns
            // false for this chest.
            chests.Remove(chest);

            Brineria.Game.PlayerChest.OPEN.Emit(chest);

            // Temporary array from DynamicArray.Get, disposed when the block ends. Here the reward
            // items are only announced, with one COLLECT_ITEM event each, in reward order.
            using (var content = DynamicArray<GameEntityTransfer>.Get())
            {
                chest.GetReward(content);
                for (int i = 0; i < content.size; i++)
                {
                    Brineria.Game.PlayerChest.COLLECT_ITEM.Emit(chest, content.array[i].item);
                }
            }

            return 0;
        }

        #endregion

        #region overriden methods

        protected override void OnSwitchPlayer()
        {
            base.OnSwitchPlayer();

            // After the component's player changes, every held chest is pointed at the new player,
            // so its timer and reward lookups use that player.
            for (int i = 0; i < chests.size; i++)
            {
                PlayerChest chest = chests.array[i];
                chest.Player = this.Player;
            }
        }

        #endregion
    }
}

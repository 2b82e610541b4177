/*
 * Builds triggers driven by the player's inventory, money, coins, XP, session count and payment
 * history. GetRuntimeTrigger chooses a class by type. Each class records the player's ID when it
 * is created, ties handlers to game events, and uses UpdateTrigger to poll the active player.
 * Threshold triggers keep a canTrigger flag so they fire on crossing a bound rather than on every
 * update while the condition holds: the flag is armed while the condition is false and cleared
 * when the trigger fires. PlayerItemTriggerBase holds the event ties and the count lookup shared
 * by the item triggers.
 */
using System;
using Brineria.Game;
using Brineria.LiveValues;
using Brineria.MVCS;
using BRARIMEX;
using BRARIMEX.Reactive;

namespace Brineria.Game
{
    public sealed class PlayerInventoryTriggerEntity : GameTriggerEntity
    {
        // Data
        public PlayerInventoryTriggerType type = PlayerInventoryTriggerType.LowCapacity;
        /// <summary>
        /// A storage ID for the capacity and selling triggers; for the item triggers, the entity to
        /// count, with Money, Coins and XP read from the player rather than the inventory.
        /// </summary>
        public GameEntity entity;
        /// <summary>
        /// Threshold whose meaning depends on type: free slots, item bound, step size, selling
        /// count, sessions or payments.
        /// </summary>
        public int value = 0;

        protected override RuntimeTrigger GetRuntimeTrigger(GameService service)
        {
            switch(type)
            {
                case PlayerInventoryTriggerType.LowCapacity:
                    return new LowCapacityRuntimeTrigger(service, entity, value);
                case PlayerInventoryTriggerType.ItemMinBound:
                    return new PlayerItemMinBoundTrigger(service, entity, value);
                case PlayerInventoryTriggerType.ItemMaxBound:
                    return new PlayerItemMaxBoundTrigger(service, entity, value);
                case PlayerInventoryTriggerType.ItemAdvance:
                    return new PlayerItemAdvanceTrigger(service, entity, value);
                case PlayerInventoryTriggerType.HasSellingItem:
                    return new PlayerHasSellingTrigger(service, entity, value);
                case PlayerInventoryTriggerType.Session:
                    // The session and payment triggers take no entity.
                    return new PlayerSessionTrigger(service, value);
                case PlayerInventoryTriggerType.HasPayments:
                    return new PlayerHasPaymentsTrigger(service, value);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #region // Runtime triggers

        /// <summary>
        /// Fires when the number of payments in the player's vault history reaches the amount;
        /// checked after each successful payment and on polls.
        /// </summary>
        internal sealed class PlayerHasPaymentsTrigger : RuntimeTrigger
        {
            private readonly int _amount;
            private int playerId = 0;
            EventActionRef actionRef;

            public PlayerHasPaymentsTrigger(GameService service, int amount)
            {
                _amount = amount;
                playerId = service.Player.ID;
                actionRef = Context.Game.Tie(PaymentEvent.PAYMENT_SUCCESS, UpdateTrigger);
            }

            public override void Dispose()
            {
                actionRef.Dispose();
            }

            public override void UpdateTrigger()
            {
                var activePlayer = GameService.ActivePlayer;
                // There is no edge flag here, so each check while the count is at or above the
                // amount dispatches again.
                if(activePlayer != null && activePlayer.ID == playerId)
                    if(activePlayer.vault.history.payments.Count >= this._amount)
                        Dispatch();
            }
        }

        /// <summary>
        /// Fires once the player's session count reaches the given number; checked at each session
        /// start and on polls, and dispatches again on every check while the condition holds.
        /// </summary>
        internal sealed class PlayerSessionTrigger : RuntimeTrigger
        {
            private readonly int session;
            private int playerId = 0;
            EventActionRef actionRef;

            public PlayerSessionTrigger(GameService service, int session)
            {
                this.session = session;
                playerId = service.Player.ID;

                actionRef = Context.Game.Tie(SessionEvent.START, UpdateTrigger);
            }

            public override void Dispose()
            {
                actionRef.Dispose();
            }

            public override void UpdateTrigger()
            {
                var activePlayer = GameService.ActivePlayer;
                if(activePlayer != null && activePlayer.ID == playerId)
                    if (activePlayer.stats.Sessions >= this.session)
                        Dispatch();
            }
        }

        /// <summary>
        /// Fires when a storage's free slots drop to minCapacity or below.
        /// </summary>
        internal sealed class LowCapacityRuntimeTrigger : RuntimeTrigger
        {
            private int storageId = 0;
            private int minCapacity = 0;
            private int playerId = 0;
            private EventActionRef actionRef;
            protected bool canTrigger = false;

            public LowCapacityRuntimeTrigger(GameService service, GameEntity entity, int count)
            {
                playerId = service.Player.ID;
                storageId = entity.ID;
                minCapacity = count;

                // The flag starts disarmed if free slots are already at or under the bound, so a
                // trigger made while storage is nearly full waits until slots free up. Example
                // with minCapacity 2: 5 free slots arms it, an update at 2 free dispatches and
                // disarms, staying at 1 does nothing, and 3 free re-arms it.
                this.canTrigger = !this.CanTrigger();
                this.actionRef = Context.Game.Tie<PlayerStorage>(PlayerStorage.ITEMS_UPDATE_EVENT,
                        this.OnStorageUpdate);
            }

            /// <summary>
            /// Uses the storage's player, so updates for another player fail the ID check.
            /// </summary>
            void OnStorageUpdate(PlayerStorage storage) => Invalidate(storage.Player);

            bool CanTrigger(Player player = null)
            {
                // With no player given, the active player is checked.
                if(player == null)
                    player = GameService.ActivePlayer;

                if(player == null)
                    return false;

                if(player.ID != playerId)
                    return false;

                var storage = player.Inventory.GetStorage(storageId);
                // A storage the player doesn't have counts as not low.
                if(storage == null)
                    return false;

                return storage.FreeSlots <= minCapacity;
            }

            public override void Dispose()
            {
                this.actionRef.Dispose();
            }

            public override void UpdateTrigger() => Invalidate(GameService.ActivePlayer);

            void Invalidate(Player player)
            {
                if(CanTrigger(player))
                {
                    if(this.canTrigger)
                    {
                        this.canTrigger = false;
                        this.Dispatch();
                    }
                }
                else
                    this.canTrigger = true;
            }
        }

        /// <summary>
        /// Shared base for the bound, step and selling triggers. It ties inventory updates and, for
        /// Money, Coins or XP, also watches that player value, then routes every change to
        /// Invalidate.
        /// </summary>
        internal abstract class PlayerItemTriggerBase : RuntimeTrigger
        {
            protected EventActionRef actionRef;
            protected WatchCollection playerWatchCollection = null;
            protected int playerID = 0;
            protected GameEntity entity = null;

            protected abstract void Invalidate(Player player);

            protected PlayerItemTriggerBase(GameService gameService, GameEntity entity)
            {
                var player = gameService.PlayerService.Player;
                this.entity = entity;
                this.playerID = player.ID;
                this.actionRef = Context.Game.Tie<PlayerStorage>(PlayerStorage.ITEMS_UPDATE_EVENT, this.OnStorageUpdate);
                this.playerWatchCollection = new WatchCollection();

                // For Money, Coins or XP, a watch on the matching player value is added; other
                // entities rely on the storage update event alone.
                if(entity == GameEntity.Money)
                    this.playerWatchCollection.Add(PlayerExtensions.Money(player, OnMoneyChanged, false));

                if(entity == GameEntity.Coins)
                    this.playerWatchCollection.Add(PlayerExtensions.Coins(player, OnCoinsChanged, false));

                if (entity == GameEntity.XP)
                    this.playerWatchCollection.Add(PlayerExtensions.XP(player, OnXPChange, false));
            }

            void OnStorageUpdate(PlayerStorage storage) => Invalidate(storage.Player);

            /// <summary>
            /// The sender is cast to Player; a sender of another type becomes null, which every
            /// Invalidate here ignores.
            /// </summary>
            protected void OnXPChange(object sender, System.ComponentModel.PropertyChangedEventArgs e) => Invalidate(sender as Player);

            protected void OnCoinsChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => Invalidate(sender as Player);

            protected void OnMoneyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) => Invalidate(sender as Player);

            protected void OnAdvance(PlayerAdvanceEvent data)
            {
                if(data.data is InventoryAdvanceData)
                    Invalidate(data.player);
            }

            public override void Dispose()
            {
                this.actionRef.Dispose();
                // After the storage tie is released, each watch is released with TryDispose.
                if (this.playerWatchCollection != null)
                    for(int i = 0; i < playerWatchCollection.Count; i++)
                    {
                        var watch = playerWatchCollection[i];
                        watch.TryDispose();
                    }
            }

            protected virtual int GetCount(Player player)
            {
                // Money, Coins and XP come from player fields; any other entity is counted in the
                // inventory.
                if(this.entity == GameEntity.Money) return player.Money;
                if(this.entity == GameEntity.Coins) return player.Coins;
                if(this.entity == GameEntity.XP) return player.XP;

                return player.Inventory.Count(this.entity);
            }

            public override void UpdateTrigger() => Invalidate(GameService.ActivePlayer);
        }

        internal sealed class PlayerItemMinBoundTrigger : PlayerItemTriggerBase
        {
            protected readonly int count;
            protected bool canTrigger;

            public PlayerItemMinBoundTrigger(GameService service, GameEntity entity, int count) : base(service, entity)
            {
                this.count = count;
                // Armed only if the count starts above the bound. Example with count 10: a
                // starting value of 15 arms it, a drop to 10 dispatches and disarms, 8 does
                // nothing, and 12 re-arms.
                canTrigger = GetCount(service.Player) > count;
            }

            protected override void Invalidate(Player player)
            {
                if(player == null)
                    return;

                if(player.ID != playerID)
                    return;

                var got = GetCount(player);
                // The bound is inclusive, so reaching exactly count fires.
                if(got <= count)
                {
                    if(canTrigger)
                    {
                        canTrigger = false;
                        Dispatch();
                    }
                }
                else
                    canTrigger = true;
            }
        }

        internal sealed class PlayerItemMaxBoundTrigger : PlayerItemTriggerBase
        {
            protected readonly int count;
            protected bool canTrigger;

            public PlayerItemMaxBoundTrigger(GameService service, GameEntity entity, int count) : base(service, entity)
            {
                this.count = count;
                // Armed only while the value is below the bound; reaching or passing count fires
                // once, then not again until the value drops below it.
                this.canTrigger = GetCount(service.Player) < count;
            }

            protected override void Invalidate(Player player)
            {
                if(player == null)
                    return;

                if(player.ID != playerID)
                    return;

                var got = GetCount(player);
                if(got >= count)
                {
                    if(canTrigger)
                    {
                        canTrigger = false;
                        Dispatch();
                    }
                }
                else
                    canTrigger = true;
            }
        }

        internal sealed class PlayerItemAdvanceTrigger : PlayerItemTriggerBase
        {
            protected readonly int count;
            /// <summary>
            /// Index of the last multiple of count reached; it only ever increases.
            /// </summary>
            protected int lastStep;

            public PlayerItemAdvanceTrigger(GameService service, GameEntity entity, int count) : base(service, entity)
            {
                this.count = count;
                // The starting step is taken at creation, so progress already made does not fire.
                lastStep = GetStep(service.Player);
            }

            protected override void Invalidate(Player player)
            {
                if(player == null)
                    return;

                if(player.ID != playerID)
                    return;

                var step = GetStep(player);
                // Several steps gained at once fire one dispatch, and losing value doesn't lower
                // lastStep, so regaining it doesn't fire again. Example with count 100: 250 gives
                // step 2, reaching 300 fires at step 3, and a jump to 520 fires once at step 5.
                if(step > lastStep)
                {
                    this.lastStep = step;
                    this.Dispatch();
                }
            }

            /// <summary>
            /// Integer division, so count must be non-zero.
            /// </summary>
            protected int GetStep(Player player) => GetCount(player) / count;
        }

        internal sealed class PlayerHasSellingTrigger : PlayerItemTriggerBase
        {
            protected readonly int count;
            protected bool canTrigger;

            public PlayerHasSellingTrigger(GameService service, GameEntity entity, int count) : base(service, entity)
            {
                this.count = count;
                // Armed while fewer than count sellable items are held.
                this.canTrigger = GetCount(service.Player) < count;
            }

            protected override void Invalidate(Player player)
            {
                if(player == null)
                    return;

                if(player.ID != playerID)
                    return;

                var got = GetCount(player);
                if(got >= count)
                {
                    if(canTrigger)
                    {
                        canTrigger = false;
                        Dispatch();
                    }
                }
                else
                    canTrigger = true;
            }

            /// <summary>
            /// Counts sellable items in the storage named by entity's ID instead of using the base
            /// count; a missing storage counts as zero.
            /// </summary>
            protected override int GetCount(Player player)
            {
                var storage = player.Inventory.GetStorage(this.entity.ID);
                if(storage == null)
                    return 0;

                var count = 0;
                ItemEntity item;
                var enumerator = storage.GetEnumerator();
                while(enumerator.MoveNext())
                    if(enumerator.entity.AsItem(out item) && item.CanSell)
                        count++;

                return count;
            }
        }

        #endregion

        // Enums

        #region // PlayerInventoryTriggerType

        public enum PlayerInventoryTriggerType
        {
            /// <summary>
            /// Explicit values starting at 1; their order differs from the order of the switch
            /// cases.
            /// </summary>
            LowCapacity = 1,
            ItemMinBound = 2,
            ItemAdvance = 3,
            ItemMaxBound = 4,
            HasSellingItem = 5,
            Session = 6,
            HasPayments = 7
        }

        #endregion
    }
}

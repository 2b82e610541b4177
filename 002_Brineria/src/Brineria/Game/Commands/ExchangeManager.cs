/*
 * Runs a price/reward transaction through player checks before it is applied. An Exchange is built
 * fluently with a deal, a context and callbacks, records the player's coins when it is
 * constructed, and is pushed onto the shared ExchangeManager stack by ResolveNew. Resolve checks
 * the top exchange for chests that can't be deposited, storage overflow and missing resources;
 * most failures open a window whose confirm calls Resolve again and whose cancel calls Fail. When
 * every check passes, Success pops the exchange, records the coin delta, emits success events and
 * callbacks, and resolves the next entry.
 */
using System;

using Brineria.Game.Actions;
using Brineria.Game.Trades;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Collections;

namespace Brineria.Game.Commands
{
    /// <summary>
    /// Type-erased exchange state kept on the manager's stack; success and cancel start as no-op
    /// delegates, so they can be invoked even if never set.
    /// </summary>
    public abstract class ExchangeBase : IDisposable
    {
        public ICommerceAgent deal;
        public object context;
        public bool allowOverflow;
        /// <summary>
        /// Coins gained or lost since the snapshot, written by UpdateState; it stays 0 while no
        /// player is active.
        /// </summary>
        public int DeltaHC { get; protected set; }
        public System.Action<object> success = a => { };
        public System.Action<object> cancel = a => { };
        public abstract void UpdateState();

        public void Dispose()
        {
            success = null;
            cancel = null;
            // Deals of other types are only dereferenced, not disposed.
            if (deal is GameStockTransfer)
            {
                (deal as IDisposable).Dispose();
            }
            deal = null;
        }
    }

    public class Exchange<TContext> : ExchangeBase
    {
        /// <summary>
        /// Coin count captured by RememberState; 0 when no player was active at that moment.
        /// </summary>
        protected int hc;

        /// <summary>
        /// The snapshot is taken here, so an exchange should be created just before the operation
        /// whose coin change it measures.
        /// </summary>
        public Exchange()
        {
            RememberState();
        }

        public Exchange<TContext> Success(System.Action<TContext> callback)
        {
            // The stored object context is cast back to TContext when the callback runs.
            this.success = item => callback((TContext)item);
            return this;
        }

        public Exchange<TContext> Cancel(System.Action<TContext> callback)
        {
            this.cancel = item => callback((TContext)item);
            return this;
        }
        
        public Exchange<TContext> Context(TContext context)
        {
            this.context = context;
            return this;
        }

        public Exchange<TContext> Deal(ICommerceAgent deal)
        {
            this.deal = deal;
            return this;
        }

        /// <summary>
        /// The context must implement ICommerceAgent; otherwise deal is null and Resolve cannot
        /// read its reward.
        /// </summary>
        public Exchange<TContext> ContextAsDeal(TContext context)
        {
            deal = context as ICommerceAgent;
            this.context = context;
            return this;
        }

        public Exchange<TContext> AllowOverflow(bool allowOverflow = true)
        {
            this.allowOverflow = allowOverflow;
            return this;
        }

        /// <summary>
        /// Resolution runs synchronously, so Success and Cancel must be set before this call; the
        /// success callback can fire before it returns.
        /// </summary>
        public Exchange<TContext> ResolveNew()
        {
            ExchangeManager.Mono.ResolveNew(this);
            return this;
        }

        public void ResetState()
        {
            hc = 0;
        }

        public void RememberState()
        {
            ResetState();

            Player player = GameService.ActivePlayer;
            if (player == null)
            {
                return;
            }
            hc = player.Coins;
        }

        /// <summary>
        /// Example: 1000 coins at construction and 1200 after a bank purchase give DeltaHC 200.
        /// </summary>
        public override void UpdateState()
        {
            Player player = GameService.ActivePlayer;
            if (player == null)
            {
                return;
            }
            DeltaHC = player.Coins - hc;
        }
    }

    /// <summary>
    /// Owns the stack of pending exchanges and the windows that let the player fix a failed check
    /// and retry.
    /// </summary>
    public class ExchangeManager
    {
        /// <summary>
        /// Contexts of successful exchanges are emitted here; the constructor ties
        /// BuyResourcesAction contexts to OnBuyResourcesSuccess.
        /// </summary>
        public readonly IEventDispatcher successEvents = new EventDispatcher();

        /// <summary>
        /// The last entry is the one being resolved; sub-exchanges sit above the exchange that
        /// started them.
        /// </summary>
        private DynamicArray<ExchangeBase> stack = new BRARIMEX.Collections.DynamicArray<ExchangeBase>();

        public ExchangeManager()
        {
            successEvents.Tie<BuyResourcesAction>(this.OnBuyResourcesSuccess);
        }

        /// <summary>
        /// Single shared instance used by Exchange.ResolveNew.
        /// </summary>
        public static readonly ExchangeManager Mono = new ExchangeManager();

        /// <summary>
        /// Keeps the current stack, so once the sub-exchange succeeds, Resolve continues with the
        /// exchange beneath it.
        /// </summary>
        public void AddSubResolve(ExchangeBase exchange)
        {
            stack.Add(exchange);
            Resolve();
        }

        public void ResolveNew(ExchangeBase exchange)
        {
            stack.Clear();
            stack.Add(exchange);
            Resolve();
        }

        /// <summary>
        /// Does nothing on an empty stack. Checks run in order (chests, storage, resources); the
        /// first failure either pops the exchange through Fail or leaves it on the stack for a
        /// window callback to retry.
        /// </summary>
        protected void Resolve()
        {
            if (stack.size == 0)
            {
                return;
            }
            ExchangeBase args = stack[stack.size - 1];

            // check chest rewards - if a chest can't be deposited then stop operation
            var rewards = DynamicArray<GameEntityTransfer>.Lazy.Get();
            args.deal.GetReward(rewards);
            foreach (var item in rewards)
            {
                var entity = item.item.entity;
                ItemEntity itemEntity;
                // Rewards that are not items are skipped.
                if (!entity.AsItem(out itemEntity)) continue;
                if (itemEntity != null && itemEntity.IsChest)
                {
                    // One chest that can't be deposited cancels the whole exchange, even if the
                    // other rewards would fit.
                    if (!Player.CanDeposit(item))
                    {
                        CantDepositChest();
                        return;
                    }
                }
            }


            if (!args.allowOverflow)
            {
                GameEntityTransfer transfer;
                // A negative result means a reward doesn't fit; transfer is then used to find the
                // storage it belongs to.
                int c = args.deal.CanDeposit(Player, out transfer, true);
                if (c < 0)
                {
                    PlayerStorage storage = GameService.ActivePlayer.Inventory.RequireStorage(transfer.item.entity);
                    bool hasNextStorageLevel = GameService.ActivePlayerService.HasNextStorageLevel(storage.type);
                    // An upgradable storage offers the expand window, which retries on success;
                    // otherwise the storage widget is shown and the exchange fails.
                    if (hasNextStorageLevel)
                    {
                        ExpandStorage(args, transfer);
                    }
                    else
                    {
                        WindowService.PlayerPropertiesHUD.ShowStorageWidget(storage.type);
                        Fail();
                    }
                    return;
                }
            }

            var res = DynamicArray<GameEntityCount>.Lazy.Get();
            bool hasRes = args.deal.CanWithdraw(Player, res) >= 0;
            if (!hasRes)
            {
                // Only res[0] picks the route: coins first sends the player to the bank, anything
                // else opens the missing-resources window for all of res.
                bool inCoin = res[0].entity == GameEntity.Coins;
                if (inCoin)
                {
                    GoToBank();
                }
                else
                {
                    NotEnoughtResources(res, true);
                }
            }
            // The buffer is returned before Success, which can re-enter Resolve.
            DynamicArray<GameEntityCount>.Lazy.Return(res);
            if (hasRes)
            {
                Success();
            }
        }

        private void Success()
        {
            // Read before popping: for a sub-exchange this is the outermost exchange's context,
            // used for the TransferEvent and the trade check, while callbacks get the popped
            // exchange's own context.
            var keptContext = stack.array[0].context;

            ExchangeBase args = stack.Pop();
            // Coins are measured before any handler runs, so callbacks can read DeltaHC.
            args.UpdateState();

            successEvents.EmitObject(args.context);
            var resolverEvent = new TransferEvent(args.deal, keptContext);
            TransferEvent.SUCCESS.Emit(resolverEvent);
            args.success(args.context);

            if (keptContext is PlayerTrade)
            {
                OnPlayerTradeSuccess(keptContext as PlayerTrade, args.deal);
            }
            
            // Dispose clears the deal and callbacks, so the trade check has to run before it.
            args.Dispose();

            Resolve();
        }

        /// <summary>
        /// Pops and cancels only the top exchange; entries below stay on the stack and are not
        /// re-resolved. An empty stack is ignored.
        /// </summary>
        private void Fail()
        {
            if (stack.Count == 0)
            {
                return;
            }
            ExchangeBase args = stack.Pop();
            args.UpdateState();

            args.cancel(args.context);
            args.Dispose();
        }

        /// <summary>
        /// Emits an overflow event for the storage; cancel fails the exchange, while success
        /// re-runs Resolve, which checks capacity again.
        /// </summary>
        private void ExpandStorage(ExchangeBase exchange, GameEntityTransfer resource)
        {
            PlayerStorage storage = Player.Inventory.RequireStorage(resource.item.entity);
            StorageEvent.OVERFLOW.Emit(storage);

            uGUIExpandStorageWindow window = WindowService.ExpandStorageWindow;
            window.model.Initialize(storage.type);
            window.onCancel = Fail;
            window.onSuccess = Resolve;

            window.Open().ToFront();
        }

        /// <summary>
        /// Lists the shortfall in the window, with Resolve as the retry action and Fail as cancel;
        /// Resolve always passes true for allowOverflow.
        /// </summary>
        private void NotEnoughtResources(DynamicArray<GameEntityCount> requiredResources, bool allowOverflow)
        {
            using (var missedResources = DynamicArray<GameEntityCount>.Get())
            {
                GameService.ActivePlayerService.GetMissedResources(requiredResources, missedResources);
                uGUINotEnoughResourcesWindow window = WindowService.NotEnoughResourcesWindow;
                window.model.Initialize(missedResources, Resolve, allowOverflow);
                window.onCancel = Fail;
                window.Open(true).ToFront();
                window.UpdateViews();
            }
        }

        /// <summary>
        /// Callbacks are replaced on every call; a bank window that is already open is only
        /// refreshed, not reopened.
        /// </summary>
        private void GoToBank()
        {
            var popupView = WindowService.BankWindow;
            popupView.TabToSelect = UI.uGUI.Windows.BankWindow.BankTabId.Coins;
            popupView.onCancel = Fail;
            popupView.onConfirm = Resolve;

            if (popupView.IsActive)
            {
                popupView.UpdateView();
            }
            else
            {
                popupView.Open(true).ToFront();
            }
        }

        /// <summary>
        /// Fail runs right after the dialog opens, so the exchange is cancelled without waiting for
        /// OK.
        /// </summary>
        private void CantDepositChest()
        {
            var header = Lang.GetText("CHESTS_UI_CANT_COLLECT_HEADER");
            var text = Lang.GetText("CHESTS_UI_CANT_COLLECT_TEXT");
            WindowService.InfoDialogWindow.SetTexts(header, text);
            WindowService.InfoDialogWindow.SetButton(
                    UI.uGUI.Windows.ButtonType.Blue,
                    Lang.GetText("BUTTON_OK"),
                    () => WindowService.InfoDialogWindow.Close()
                )
                .Open(true)
                .ToFront();
            Fail();
        }

        /// <summary>
        /// Emits a coin price event only for a single coins price; prices with more than one entry
        /// are ignored.
        /// </summary>
        private void OnPlayerTradeSuccess(PlayerTrade trade, ICommerceAgent deal)
        {
            using (var price = DynamicArray<GameEntityCount>.Get())
            {
                deal.GetPrice(price);
                if (price.size > 1)
                {
                    return;
                }
                var entityCount = price.array[0];
                if (entityCount.entity.type == GameEntity.GENERIC && entityCount.entity.ID == GameEntity.COINS_ID)
                {
                    PlayerTrade.BUY_PRICE_ITEM.Emit(trade, entityCount);
                }
            }
        }

        /// <summary>
        /// Converts each reward item to its coin value through GameBalance and emits one coin price
        /// event per item.
        /// </summary>
        private void OnBuyEachItemOfPlayerTradeByCoins(PlayerTrade trade, ICommerceAgent deal)
        {
            using (var reward = DynamicArray<GameEntityTransfer>.Get())
            {
                deal.GetReward(reward);
                for (int i = 0; i < reward.size; i++)
                {
                    GameEntityCount item = reward.array[i].item;
                    int price = GameBalance.Mono.ExchangeResourceToCoins(item);
                    PlayerTrade.BUY_PRICE_ITEM.Emit(trade, new GameEntityCount(GameEntity.Coins, price));
                }
            }
        }
        
        /// <summary>
        /// Read on each access and may be null when no player is active.
        /// </summary>
        protected Player Player
        {
            get { return GameService.ActivePlayer; }
        }

        /// <summary>
        /// Positive counts are collected items and negative counts are payments, emitted as
        /// positive; zero is skipped. E.g. +5 emits a collect of 5, and -100 coins emits a price of
        /// 100.
        /// </summary>
        private void OnBuyResourcesSuccess(BuyResourcesAction action)
        {
            using (var stream = action.transfer.GetStream<GameEntityCount>())
            {
                GameEntityCount res;
                while (stream.Next(out res))
                {
                    if (res.count > 0)
                    {
                        PlayerInventory.BUY_COLLECT_ITEM.Emit(action.inventory, res);
                    }
                    else if (res.count < 0)
                    {
                        PlayerInventory.BUY_PRICE_ITEM.Emit(action.inventory, res.Positive());
                    }
                }
            }
        }

        /// <summary>
        /// Calls Fail until the stack is empty, so every pending exchange gets its cancel callback,
        /// starting from the top.
        /// </summary>
        public void ClearAll()
        {
            while (stack.Count != 0)
            {
                Fail();
            }
        }
    }
}

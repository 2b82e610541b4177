/*
 * Controller for the trading window that loads boats with inventory items for sale. Each slot view
 * registered through RegisterSlot gets its own PlayerSaleEntry. StartSetupSlot makes one of these
 * the current unit, and the count getters and setters act on it while the item grid subtracts what
 * the entries hold. Repaint shows the sell button with total reward and time only when some entry
 * has a count, and rebuilds slot states from the building's contract queue. ConfirmSell turns the
 * non-empty entries into a PlayerSale contract and launches it, while a tutorial path points a
 * shared finger from a chosen item to the first slot.
 */
using Brineria.Automation;
using Brineria.Game.Commands;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.Symbols;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.uGUI.Windows.Trading.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;
using System.Collections;

namespace Brineria.Game.UI.uGUI.Windows.Trading
{
    public class TradingBoatsUI : uGUIWindow
    {
        /// <summary>
        /// Last initialized instance, set in OnInitialize.
        /// </summary>
        public static TradingBoatsUI mono;

        /// <summary>
        /// Tutorial finger shared by all instances. It is fetched from the registry when not yet
        /// set, and only the instance stored as its owner closes it.
        /// </summary>
        protected static uGUITutorialFinger finger;

        public readonly Linker _ = new Linker();
        /// <summary>
        /// One sale entry per slot view, added by RegisterSlot. OnDisable clears the entries'
        /// contents but keeps their keys.
        /// </summary>
        public readonly Dictionary<SlotItemView, PlayerSaleEntry> saleEntries = new Dictionary<SlotItemView, PlayerSaleEntry>();

        /// <summary>
        /// Sale entry of the slot being set up, or null. The count getters return 0 while it is
        /// null.
        /// </summary>
        protected PlayerSaleEntry unit;
        private SlotItemView _currentSlot;
        protected bool unlocked;
        /// <summary>
        /// Item the tutorial points to, set by ChooseItem. Void turns the tutorial off.
        /// </summary>
        private GameEntity _assistentItem = GameEntity.Void;

        public ConstructionContextData Data { get { return GetLazyViewDataAs<ConstructionContextData>(); } }

        void SelectItem(GameEntity item)
        {
            unit.SetItem(item);
            unit.UseMinValues();
        }

        public void ChooseItem(GameEntity item)
        {
            _assistentItem = item;
        }

        protected override void OnClickOut(uGUIEventListener source)
        {
            // Only a full click counts; other events reaching the click-out receiver are ignored.
            if (source.EventType != UnityEngine.EventSystems.EventTriggerType.PointerClick)
                return;

            // With a slot in setup, a click outside only returns that slot to its ready state.
            // Otherwise focus is dropped and the receiver is turned off.
            if (_currentSlot != null)
            {
                _currentSlot.SetReadyState();
            }
            else
            {
                FocusService.Mono.UI.Blur(false);
                SetActiveClickOutReceiver(false);
            }
        }

        /// <summary>
        /// Returns null for a slot that was never registered.
        /// </summary>
        public PlayerSaleEntry GetBarterForSlot(SlotItemView slot)
        {
            PlayerSaleEntry sale;
            saleEntries.TryGetValue(slot, out sale);
            return sale;
        }

        protected override void OnInitialize()
        {
            mono = this;
            windowType = WindowType.Context;

            base.OnInitialize();

            UILinks.InitLinks(_, gameObject);

            _.Window.main = this;
            _.Slots.controller = this;

            // The sell command is only allowed while some entry has a count above zero.
            _.SellButton.SubscribeClick(Command.Create(ConfirmSell, () => HasAnyBarters));

            Events.AddEvent(EVENT_CLOSE, CloseHandler);
        }

        private void CloseHandler(uGUIObject obj)
        {
            // Closing the window advances the quest step for opening the trade canoe window in the
            // active player's city.
            QuestService.Advance(UIAdvanceData.OpenTradeCanoeWindow(GameService.Active.Player.City));
        }

        public override void AnimateVisibility(bool setVisible)
        {
            base.AnimateVisibility(setVisible);
        }

        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();
        }

        public void RegisterSlot(SlotItemView slotView)
        {
            // Registering the same slot twice keeps its first entry.
            if (!saleEntries.ContainsKey(slotView))
                saleEntries.Add(slotView, new PlayerSaleEntry());
        }

        protected override void OnRepaint()
        {
            // unlocked is reset from the chosen item on every repaint, because OnTutorialRepaint
            // sets it false when no quest matches.
            unlocked = !_assistentItem.IsVoid;

            base.OnRepaint();

            bool hasBarters = HasAnyBarters;
            // The sell button and its reward and time texts show only while something is queued
            // for sale.
            _.SellButton.GameObject.SetActive(hasBarters);

            if (hasBarters)
            {
                _.SellButton.Label.SetText(TextService.TradeUI.SellLabel);
                _.SellButton.SellForLabel.SetText(TextService.TradeUI.SellForLabel);
                _.SellButton.SellForValue.SetText(TextService.Formatters.Numeric(TotalMoneyReward));
                _.SellButton.TimeLabel.SetText(TextService.TradeUI.TimeLabel);
                _.SellButton.TimeValue.SetText(GetTimeLeft());
            }

            // _.Slots is a Unity object, so this check also skips a missing or destroyed slots
            // component.
            if (_.Slots && Data.Construction != null)
                UpdateSlots();

            TutorialRepaint();
        }

        private void UpdateSlots()
        {
            var building = Data.Construction;

            int activeBoatsCount = building.contractQueue.Capacity;
            int maxBoatsCount = building.JobQueueMaxSize;

            // One extra slot beyond the active ones is offered for buying, but never past the
            // maximum. With 2 active and a maximum of 4 there are 3 slots: Active, Active, AddNew.
            // With 4 of 4 there are 4 Active slots and no AddNew.
            int count = Math.Min(activeBoatsCount + 1, maxBoatsCount);

            // The states array is borrowed from a pool and returned to it right after SetData.
            var itemsData = DynamicArray<SlotItemView.States>.Lazy.Get();

            for (int i = 0; i < count; i++)
            {
                // Only the slot right after the active ones is marked AddNew, and it stands for
                // the slot that can be bought.
                bool needActivateSlot = i == activeBoatsCount;
                itemsData.Add(needActivateSlot ? SlotItemView.States.AddNew : SlotItemView.States.Active);
            }

            _.Slots.SetData(itemsData);
            DynamicArray<SlotItemView.States>.Lazy.Return(itemsData);
        }

        public void TutorialRepaint()
        {
            // With no item chosen, or no quest found for it on the last check, both the finger and
            // the button blink are released.
            if (!unlocked)
            {
                ReleaseAllTutorialStaff();
                return;
            }

            OnTutorialRepaint();
        }

        private void OnTutorialRepaint()
        {
            // The tutorial runs only while the context window has a quest for the chosen item.
            // Otherwise it stays off until the next repaint recomputes unlocked.
            var hasQuestForEntity = ContextWindow.Mono.HasQuestForEntity(_assistentItem);
            unlocked = hasQuestForEntity;
            if (!hasQuestForEntity)
            {
                ReleaseAllTutorialStaff();
                return;
            }

            // Once a slot holds the chosen item, the finger is released and the sell button's
            // color motion continues.
            var hasSlotWithResource = _.Slots.HasSlotWithResource(_assistentItem);
            if (hasSlotWithResource)
            {
                ReleaseTutorialFinger();
                _.SellButton.ColorMotion.Continue();
                return;
            }

            // Until then the button does not blink, and the finger shows where to drag.
            ReleaseTutorialBlink();

            //// initialize finger
            if (!finger)
                finger = uGUIRegistry.Get<uGUITutorialFinger>();

            if (!finger)
                return;

            // The finger moves live from the item's icon to the first slot's view. If the item has
            // no view in the current grid, for example because it is on the other tab, all
            // tutorial hints are released.
            var itemView = _.Window.GetItem(_assistentItem);
            if (itemView != null)
            {
                finger.SetRotation(0);
                LiveValue.UseLive(finger.moveMotion.from, itemView.iconPositionRef);
                LiveValue.UseLive(finger.moveMotion.to, _.Slots.itemViews[0].viewPositionRef);

                finger.owner = this;
                finger.Open();
            }
            else
            {
                ReleaseAllTutorialStaff();
            }
        }

        private void ReleaseAllTutorialStaff()
        {
            ReleaseTutorialFinger();
            ReleaseTutorialBlink();
        }

        private void ReleaseTutorialBlink()
        {
            _.SellButton.ColorMotion.Stop();
            // Besides stopping the color motion, this sets its progress back to 0.
            _.SellButton.ColorMotion.AdvanceTo(0f);
        }

        private void ReleaseTutorialFinger()
        {
            // Only the owner closes the shared finger, so one window does not close a finger
            // opened by another.
            if (finger == null || finger.owner as UnityEngine.Object != this)
                return;

            finger.Close();
        }

        /// <summary>
        /// True when at least one entry has a positive count; an empty dictionary gives false.
        /// </summary>
        bool HasAnyBarters
        {
            get
            {
                foreach (var entry in saleEntries)
                {
                    var sale = entry.Value;
                    if (sale.count > 0)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Sum of MoneyTotal over every entry, empty ones included.
        /// </summary>
        int TotalMoneyReward
        {
            get
            {
                int sum = 0;
                foreach (var entry in saleEntries)
                    sum += entry.Value.MoneyTotal;

                return sum;
            }
        }

        int TotalCount
        {
            get
            {
                int sum = 0;
                foreach (var entry in saleEntries)
                    sum += entry.Value.count;

                return sum;
            }
        }

        /// <summary>
        /// Time is 100 per unit across all entries, so 3 units pass 300 to the formatter.
        /// </summary>
        string GetTimeLeft()
        {
            return TextService.Formatters.GetTimeLeft(TotalCount * 100, true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            // Brings back the HUD elements hidden in OnGotFocus.
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);

            // Entries are emptied but stay keyed by their slots, and the setup state and tutorial
            // item are reset.
            foreach (var entry in saleEntries)
                entry.Value.Clear();

            _.Window.SetDirty();
            _.Slots.Clenup();
            _currentSlot = null;
            unit = null;
            _assistentItem = GameEntity.Void;

            ReleaseTutorialFinger();
        }

        public void StartSetupSlot(GameEntity itemData, SlotItemView slot)
        {
            // Switching slots first returns the previous one to its ready state.
            if (_currentSlot)
                _currentSlot.SetReadyState();

            _currentSlot = slot;
            // Throws KeyNotFoundException if the slot was not registered through RegisterSlot.
            unit = saleEntries[_currentSlot];

            // Only an empty slot takes the item with a starting count of 1. An occupied slot keeps
            // its entry and just gets the item set up and redrawn.
            if (_currentSlot.IsEmpty)
            {
                SelectItem(itemData);
                SetSellCount(1);
            }

            slot.SetupItem(itemData);
            slot.UpdateView();
        }

        public int GetCount(GameEntity item)
        {
            int rval = 0;
            // Total of one item across all slots, which the grid rows subtract from the stock they
            // show.
            foreach (var entry in saleEntries)
                if (entry.Value.item == item)
                    rval += entry.Value.count;

            return rval;
        }

        public void ConfirmBuySlot()
        {
            // Pays the unlock cost through an Exchange. On success the next capacity is unlocked
            // and the slots are rebuilt. A negative result from UnlockNext is only logged.
            IList<GameEntityCount> cost = Data.Construction.contractQueue.GetUnlockCost();
            var deal = Deal.PriceOnly(cost);

            new Exchange<Deal>()
            .Deal(deal)
            .Context(deal)
            .Success(context =>
                     {
                         int n = Data.Construction.contractQueue.UnlockNext();
                         if (n < 0)
                             Debug.LogError("Can't unlock next boat capacity: error code: " + n);

                         UpdateSlots();
                     })
            .ResolveNew();
        }

        public GameEntity GetSellEntity()
        {
            if (unit == null)
                return GameEntity.Void;

            return unit.item;
        }

        public int GetSellMinCount()
        {
            if (unit == null)
                return 0;

            var saleInfo = unit.GetSaleInfo(true);
            return saleInfo.saleCount.min;
        }

        public int GetSellMaxCount()
        {
            if (unit == null)
                return 0;

            var saleInfo = unit.GetSaleInfo(true);
            var player = Data.GetPlayerOrMock();

            var inventory = player.Inventory;
            // The upper limit is the smaller of the sale range maximum and the inventory count.
            // For example, a maximum of 10 with 4 in stock gives 4.
            return BRARIMEXMath.Min(saleInfo.saleCount.max, inventory.Count(unit.item));
        }

        /// <summary>
        /// Uses the current unit's bounds; with no unit both bounds are 0, so only 0 passes.
        /// </summary>
        public bool CanSetSellCount(int value)
        {
            int minCount = GetSellMinCount();
            int maxCount = GetSellMaxCount();
            return value >= minCount && value <= maxCount;
        }

        /// <summary>
        /// Needs a current unit. It refreshes the item's grid row so its free count changes, then
        /// marks the window for repaint.
        /// </summary>
        public void SetSellCount(int value)
        {
            unit.SetCount(value);
            _.Window.UpdateItem(unit.item);

            SetDirty();
        }

        public int GetSellCount()
        {
            return unit != null ? unit.count : 0;
        }

        public int GetFullSellCount()
        {
            // Sums all slots holding the current unit's item, not just the current slot.
            return unit != null ? GetCount(unit.item) : 0;
        }

        public void CancelSell()
        {
            // Needs a current unit. The item is saved before Clear so its grid row can still be
            // refreshed afterwards.
            GameEntity previousData = unit.item;
            unit.Clear();

            _.Window.UpdateItem(previousData);
            SetDirty();

            _currentSlot = null;
        }

        public void ConfirmSell()
        {
            // Each entry is first limited, then skipped if it has a Void or undefined item or a
            // zero count. The rest are cloned into the contract.
            var sales = new DynamicArray<PlayerSaleEntry>();
            foreach (var sale in saleEntries.Values)
            {
                sale.LimitValues();

                var nonApplicableItem = (sale.item.IsVoid || sale.item.IsUndefined || sale.count == 0);
                if (nonApplicableItem)
                    continue;

                sales.Add(sale.Clone());
            }

            sales.TrimExcess();

            var contextWindow = ContextWindow.Mono;

            var contract = new PlayerSale { entries = sales };
            // The contract is created for this window's building and launched, then the window
            // closes.
            var next = contextWindow.CreateContract(Data.Construction, contract);
            contextWindow.LaunchContract(Data.Construction, next);

            this.Close(true);
        }

        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            // Automation looks for the active player's intent task whose objective is to sell an
            // entity. It puts that entity in the first slot with the task's MaxSteps as the count,
            // then sells. Without such a task it returns null.
            var taskData = GameService.ActivePlayer.Quests.FindIntentTaskData(data =>
                                                                          {
                                                                              var inventoryObjective = data.TaskEntity.Objective as InventoryObjective;
                                                                              return inventoryObjective != null && inventoryObjective.Action == InventoryAction.SaleEntity;
                                                                          }, false);

            if (taskData == null)
                return null;

            var objective = taskData.TaskEntity.Objective as InventoryObjective;
            if (objective != null)
            {
                var item = objective.Entity;
                StartSetupSlot(item, _.Slots.itemViews[0]);
                SetSellCount(taskData.MaxSteps);

                ConfirmSell();
            }

            return objective != null ? UnitAction.Success : null;
        }

        protected override void OnGotFocus(FocusScope scope)
        {
            // HUD elements are hidden while this window has focus and restored in OnDisable.
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.None);

            base.OnGotFocus(scope);

            this.Open(true);
        }

        protected override void OnLostFocus(FocusScope scope)
        {
            base.OnLostFocus(scope);
            this.Close(true);
        }

        public class Linker : ElementLinker
        {
            public TradingBoatsWindow Window { get { return RequireComponentByObject<TradingBoatsWindow>("WINDOW"); } }
            public TradingBoatsSlots Slots { get { return RequireComponentByObject<TradingBoatsSlots>("SLOTS"); } }
            public SellButton SellButton { get { return RequireLinks<SellButton>("SELL-BUTTON"); } }

            public override void Initialize()
            {
                base.Initialize();

                // Turns on color burn and blink for the sell button, whose ColorMotion the
                // tutorial continues and stops.
                SellButton.RequireColorBurn = true;
                SellButton.RequireColorBlink = true;
            }
        }
    }
}

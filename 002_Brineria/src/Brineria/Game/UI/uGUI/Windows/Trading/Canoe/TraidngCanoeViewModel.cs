/*
 * Holds the state of the canoe trading window: the slot list built from the building's contract
 * queue, the item being placed and the slot being edited. UI handlers call its methods to place,
 * select, adjust or clear slot sales, to buy a slot, or to depart. Each change invokes
 * onUpdateSlot, onUpdateAllSlots or onUpdateItem so the mediator can refresh the views. building
 * must be set before Reinit or BuyNewSlot, since both read its contract queue. Departure gathers
 * every Edit or Filled slot into one sale and hands it to ContextWindow.
 */
using System;
using System.Collections.Generic;
using Brineria.Game.Commands;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe
{
    public class TraidngCanoeViewModel
    {
        private Player _player;

        /// <summary>
        /// Fetched from GameService on first access and cached after that.
        /// </summary>
        public Player Player => _player ?? (_player = GameService.ActivePlayer);

        public PlayerBuilding building;
        /// <summary>
        /// Set by item selection. AssignItemToSlot needs it and logs an error when it is null.
        /// </summary>
        public GameEntity? draggedItem;

        public readonly DynamicArray<SlotModel> slots = new DynamicArray<SlotModel>();

        /// <summary>
        /// AssignItemToSlot and Select set CurrentSlot and first return the previous one to Filled.
        /// CancelEditing, ApplyEditing, Reject and Reinit clear it.
        /// </summary>
        public bool IsEditMode => CurrentSlot != null;

        public SlotModel CurrentSlot { get; private set; }

        public bool IsNewItem { get; private set; }

        public bool HasItemsToTrade {
            get {
                foreach (var slot in slots) {
                    if (slot.IsShippable) {
                        return true;
                    }
                }

                return false;
            }
        }

        public Action<SlotModel> onUpdateSlot;
        public Action onUpdateAllSlots;
        public Action<GameEntity> onUpdateItem;

        public TraidngCanoeViewModel()
        {
        }

        /// <summary>
        /// Sums the sale time of every Edit or Filled slot, so times of 30 and 45 give 75. Empty
        /// and AddNew slots add nothing.
        /// </summary>
        public float GetDepartTime()
        {
            float departTime = 0f;
            foreach (var slot in slots) {
                if (slot.IsShippable) {
                    departTime += slot.sale.GetTime();
                }
            }

            return departTime;
        }

        /// <summary>
        /// Sums MoneyTotal over the same shippable slots as GetDepartTime.
        /// </summary>
        public int GetDepartPrice()
        {
            int departPrice = 0;
            foreach (var slot in slots) {
                if (slot.IsShippable) {
                    departPrice += slot.sale.MoneyTotal;
                }
            }

            return departPrice;
        }

        public void Reinit()
        {
            IsNewItem = false;
            CurrentSlot = null;
            slots.Clear();

            UpdateSlots();
        }

        /// <summary>
        /// Grows the list to the queue capacity with Empty slots and turns any AddNew slot within
        /// that capacity into Empty. It then appends one AddNew slot while the list is shorter than
        /// JobQueueMaxSize. For capacity 3 and max 5 on an empty list, this gives three Empty slots
        /// and an AddNew at index 3. If capacity then becomes 4, index 3 turns Empty and a new
        /// AddNew goes to index 4.
        /// </summary>
        private void UpdateSlots()
        {
            var capacity = building.contractQueue.Capacity;
            for (var i = 0; i < capacity; ++i) {
                if (slots.Count <= i) {
                    slots.Add(new SlotModel(SlotState.Empty));
                }

                if (slots[i].state == SlotState.AddNew) {
                    slots[i].state = SlotState.Empty;
                }
            }

            if (slots.Count < building.JobQueueMaxSize) {
                // Only the count of the first unlock cost is shown as the slot price.
                var costs = building.contractQueue.GetUnlockCost();
                var unlockCost = new SlotModel(SlotState.AddNew) {
                    addNewPrice = costs[0].count,
                };

                slots.Add(unlockCost);
            }
        }

        /// <summary>
        /// Appends to the caller's buffer without clearing it.
        /// </summary>
        public void GetAvailableItems(int selectedStorage, DynamicArray<GameEntity> buffer)
        {
            PlayerStorage storage = Player.Inventory.GetStorage(selectedStorage);
            buffer.AddRange(storage.AsArray());
        }

        /// <summary>
        /// Subtracts what every slot already holds of this item from the storage count. 10 in
        /// storage with 4 placed in a slot leaves 6.
        /// </summary>
        public int GetAvailableCount(GameEntity data)
        {
            PlayerStorage storage = Player.Inventory.GetStorage(data);
            var itemsCount = storage.Count(data);

            int selectedCount = 0;
            foreach (var selectedItems in slots) {
                PlayerSaleEntry saleEntry = selectedItems.sale;
                if (saleEntry.item == data) {
                    selectedCount += saleEntry.count;
                }
            }

            return itemsCount - selectedCount;
        }

        public void AssignItemToSlot(SlotModel data)
        {
            if (draggedItem == null)
            {
                Debug.LogError("Can't assign item to slot: dragged item is empty.");
                return;
            }
            
            // The slot edited before becomes Filled, so it stays shippable.
            if (CurrentSlot != null) {
                CurrentSlot.state = SlotState.Filled;
            }

            CurrentSlot = data;
            IsNewItem = true;

            GameEntity item = draggedItem.Value;
            data.sale.item = item;
            data.state = SlotState.Edit;

            var saleInfo = data.sale.GetSaleInfo(true);
            // Starts at half of what is still available, at least 1, and then clamps to the sale's
            // allowed range. 9 available gives 4 and 0 available gives 1, both before the clamp.
            data.sale.count = Math.Max(GetAvailableCount(item) / 2, 1);
            data.sale.count = BRARIMEXMath.Clamp(data.sale.count, saleInfo.saleCount.min, saleInfo.saleCount.max);
            // The price starts halfway through the allowed range, so min 10 and max 30 give 20.
            data.sale.price = (saleInfo.MaxPrice - saleInfo.MinPrice) / 2 + saleInfo.MinPrice;

            onUpdateAllSlots();
            // The item event follows so the item list can show the reduced available count.
            onUpdateItem(item);
        }

        public void BuyNewSlot()
        {
            IList<GameEntityCount> costs = building.contractQueue.GetUnlockCost();
            Deal data = Deal.PriceOnly(costs);
            var exch = new Exchange<Deal>();
            // The slot is unlocked only when the exchange for the unlock cost succeeds. The slot
            // list is rebuilt and refreshed even when UnlockNext returns a negative code.
            exch.Deal(data).Context(data).Success(context => {
                var error = building.contractQueue.UnlockNext();
                if (error < 0) {
                    Debug.LogError($"Can't unlock next boat capacity: error code: {error}");
                }

                UpdateSlots();
                onUpdateAllSlots();

            }).ResolveNew();
        }

        public void Select(SlotModel data)
        {
            if (CurrentSlot != null) {
                CurrentSlot.state = SlotState.Filled;
            }

            IsNewItem = false;
            CurrentSlot = data;

            data.state = SlotState.Edit;

            onUpdateAllSlots();
        }

        public void CancelEditing()
        {
            if (CurrentSlot != null) {
                CurrentSlot.state = SlotState.Filled;
            }

            CurrentSlot = null;
            onUpdateAllSlots();
        }

        public void ApplyEditing()
        {
            if (CurrentSlot != null) {
                CurrentSlot.state = SlotState.Filled;
            }

            CurrentSlot = null;
            onUpdateAllSlots();
        }

        public void Reject(SlotModel data)
        {
            // The current slot is cleared whichever slot is rejected.
            CurrentSlot = null;
            data.state = SlotState.Empty;

            // The item is read before Clear so that its list entry can still be refreshed
            // afterwards.
            GameEntity sellItem = data.sale.item;
            data.sale.Clear();
            
            onUpdateItem(sellItem);
            onUpdateSlot(data);
        }

        public void AddCount(SlotModel slotModel, int diff)
        {
            var newValue = slotModel.sale.count + diff;
            // A count the sale does not accept is logged and ignored, and no event is sent.
            if (!slotModel.sale.CanUseCount(newValue)) {
                Debug.LogError("can't add count to trading canoe sale");
                return;
            }

            slotModel.sale.SetCount(newValue);
            onUpdateSlot(slotModel);
            // Changing the count changes the item's available count, so the item is refreshed too.
            // AddPrice refreshes only the slot.
            onUpdateItem(slotModel.sale.item);
        }

        public void AddPrice(SlotModel slotModel, int diff)
        {
            var newValue = slotModel.sale.price + diff;
            if (!slotModel.sale.CanUsePrice(newValue)) {
                Debug.LogError("can't add price to trading canoe sale");
                return;
            }

            slotModel.sale.SetPrice(newValue);
            onUpdateSlot(slotModel);
        }

        public bool CanApplyCount(SlotModel slotModel, int diff)
        {
            var newValue = slotModel.sale.count + diff;
            var availableCount = GetAvailableCount(slotModel.sale.item);
            // Checks that enough items remain for the extra amount: with 6 available, a diff of 2
            // passes and a diff of 7 fails.
            var enoughItem = availableCount - diff >= 0;

            return slotModel.sale.CanUseCount(newValue) && enoughItem;
        }

        public PlayerSale GetResultPlayerSale()
        {
            var saleEntries = new DynamicArray<PlayerSaleEntry>();
            foreach (var slotModel in slots) {
                // Only Edit and Filled slots are shipped, so a slot still in Edit departs with its
                // current values.
                if (!slotModel.IsShippable) {
                    continue;
                }

                PlayerSaleEntry entry = slotModel.sale;
                saleEntries.Add(entry);
            }

            return new PlayerSale {entries = saleEntries};
        }

        public int DepartSales()
        {
            PlayerSale sale = GetResultPlayerSale();
            ContextWindow contextWindow = ContextWindow.Mono;

            // Returns the code from LaunchContract. TradingCanoeUI treats a negative value as
            // failure.
            PlayerContract order = contextWindow.CreateContract(building, sale);
            return contextWindow.LaunchContract(building, order);
        }
    }
}

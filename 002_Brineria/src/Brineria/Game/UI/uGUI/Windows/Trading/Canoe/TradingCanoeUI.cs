/*
 * Mediates the canoe trading window. It listens to events on the view's dispatcher (close, tab
 * picked, item picked, depart) and turns them into calls on the shared view model. It also routes
 * the model's change callbacks back to the view's refresh methods. Init must set the building
 * before the window opens, because OnOpened rebuilds the slots from that building's contract
 * queue.
 */
using System;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using BRARIMEX.Collections;
using BRARIMEX.ServiceLocation;
using BRARIMEX.ServiceLocation.Syntax;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe
{
    public class TradingCanoeUI : UIMediator<TradingCanoeView>, IHaveZoneUI
    {
        protected TraidngCanoeViewModel model;

        public TradingCanoeUI() : base()
        {
        }

        static TradingCanoeUI() {
          // Runs once for the type and binds the view model as a singleton. The views and slot
          // widgets later fetch it from the locator.
          Services.Locator.Bind<TraidngCanoeViewModel>().To<TraidngCanoeViewModel>().AsSingleton();
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            model = Services.Locator.Get<TraidngCanoeViewModel>();

            view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
            view.Dispatcher.Tie<TabSelectedEvent>(TabSelectedHandler);
            view.Dispatcher.Tie<ItemSelected>(ItemSelectedHandler);

            // Both slot callbacks refresh the slot row, the configurator and the depart totals,
            // since a change to any slot can change what is shippable.
            model.onUpdateAllSlots += () => view.UpdateSlots();
            model.onUpdateItem += view.UpdateItem;
            model.onUpdateSlot += _ => view.UpdateSlots();
            model.onUpdateSlot += _ => view.UpdateDepartWidget();
            model.onUpdateAllSlots += () => view.UpdateDepartWidget();

            view.Dispatcher.Tie(TradingCanoeView.DEPART, DepartClickHandler);
        }

        private void ItemSelectedHandler(ItemSelected evt) {
          // A picked item goes into the first Empty slot. If no slot is Empty, nothing is
          // assigned, but draggedItem still holds the item.
          model.draggedItem = evt.item;
          foreach (SlotModel slot in model.slots) {
            if (slot.state == SlotState.Empty) {
              model.AssignItemToSlot(slot);
              break;
            }
          }
        }

        private void DepartClickHandler()
        {
            int code = model.DepartSales();
            if (code < 0)
            {
                Debug.LogError("Can't start depart canoe trade.");
            }

            // The window closes whether or not the departure code was negative.
            CloseHandler();
        }

        private void TabSelectedHandler(TabSelectedEvent evt)
        {
            // The pooled array is returned right after SetWindowData.
            var items = DynamicArray<GameEntity>.Lazy.Get();
            model.GetAvailableItems(evt.selectedStorage, items);
            view.SetWindowData(items);
            DynamicArray<GameEntity>.Lazy.Return(items);
        }

        protected void CloseHandler()
        {
            FocusService.Mono.UI.Blur();
            QuestService.Advance(UIAdvanceData.OpenTradeCanoeWindow(GameService.Active.Player.City));
        }

        protected override void OnClickOut(uGUIEventListener source)
        {
            base.OnClickOut(source);
            CloseHandler();
        }

        protected override void OnOpened()
        {
            base.OnOpened();

            // Reinit clears and rebuilds the slots, so each opening starts with no slot in Edit.
            model.Reinit();
            // In TradingCanoeView.SelectTab, the value 1 picks the resources tab.
            view.SelectTab(1);
            view.UpdateSlots();
            view.UpdateDepartWidget();
        }

        public void Init(PlayerBuilding building)
        {
            model.building = building;
        }

        public void ChooseItem(GameEntity entity)
        {
        }

        public IRectZone ZoneUI => view._.ZoneUI;
    }
}

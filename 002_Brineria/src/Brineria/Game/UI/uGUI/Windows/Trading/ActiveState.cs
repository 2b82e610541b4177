/*
 * "Active" state of a trading slot. It shows the slot's item icon and barter count, plus an edit
 * panel with cancel, add and remove buttons. Clicking a filled slot, or dropping a dragged item on
 * an empty one, asks the shared controller to start slot setup. The buttons change the
 * controller's sell count and then refresh the owning slot. UpdateState applies the Ready or Edit
 * mode and the counter.
 */
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Trading.Elements;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Trading
{
    public class ActiveState : State<SlotItemView>
    {
        /// <summary>
        /// Ready hides the edit panel and Edit shows it.
        /// </summary>
        public enum ActiveSlotState
        {
            Ready, 
            Edit
        }

        /// <summary>
        /// Set by the owning slot before it calls UpdateState.
        /// </summary>
        public ActiveSlotState state;

        public readonly Links _ = new Links();

        public class Links : UILinksStore
        {
            public AnimatedButton CancelButton { get { return RequireLinks<AnimatedButton>("cancel-button", null); } }
            public ImageQuick Icon { get { return GetComponentByObject<ImageQuick>("icon"); } }
            public AnimatedButton AddButton { get { return RequireLinks<AnimatedButton>("add-button", null); } }
            public AnimatedButton RemoveButton { get { return RequireLinks<AnimatedButton>("remove-button", null); } }
            public IUIText CountText { get { return RequireCacheByObject<IUIText>("count-text", UIFactory.GetTextFunc); } }
            public View EditModeState { get { return RequireView<View>("edit-mode", null); } }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Here base initialization runs before the links are bound.
            UILinks.InitLinks(_, gameObject);

            uGUIEventListener.Get(gameObject).TrySubscribe(EventTriggerType.Drop, OnDrop);
            uGUIEventListener.Get(gameObject).TrySubscribe(EventTriggerType.PointerClick, OnClick);

            // Cancel tells the controller to cancel the sale, then clears the slot back to a void
            // item in Ready mode.
            _.CancelButton.SubscribeClick(Command.Create((x) => {
                Data.Controller.CancelSell();
                Data.Clenup();
            }));

            // The action writes GetSellCount() + 1, while the enable check tests
            // GetFullSellCount() + 1 with CanSetSellCount.
            _.AddButton.SubscribeClick(Command.Create((x) =>
            {
                Data.Controller.SetSellCount(Data.Controller.GetSellCount() + 1);
                Data.UpdateView();
            }, x => Data.Controller.CanSetSellCount(Data.Controller.GetFullSellCount() + 1)
                ));
            
            // Same shape as add, using minus one for both the action and the check.
            _.RemoveButton.SubscribeClick(Command.Create((x) =>
            {
                Data.Controller.SetSellCount(Data.Controller.GetSellCount() - 1);
                Data.UpdateView();
            }, x => Data.Controller.CanSetSellCount(Data.Controller.GetFullSellCount() - 1)
                ));
        }

        private void OnClick(uGUIEventListener source)
        {
            // Clicking an empty slot does nothing.
            if (!Data.itemEntity.IsVoid)
            {
                Data.Controller.StartSetupSlot(Data.itemEntity, Data);
            }
        }

        private void OnDrop(uGUIEventListener source)
        {
            // A drop is accepted only on an empty slot while an item is being dragged, that is,
            // while TradingItemView.touch is set.
            if (!Data.itemEntity.IsVoid || TradingItemView.touch == null)
            {
                return;
            }

            GameEntity itemSource = TradingItemView.touch.ItemData;
            Data.Controller.StartSetupSlot(itemSource, Data);
        }

        public override void UpdateState()
        {
            _.EditModeState.SetVisible(state == ActiveSlotState.Edit);
            
            // Passes null for the icon when the item doesn't implement IHaveIcon.
            GameResources.NextOverrideSprite(_.Icon, Data.itemEntity.AsObject() as IHaveIcon);

            UpdateCount();
        }

        private void UpdateCount()
        {
            var counter = Data.Controller.GetBarterForSlot(Data);
            var count = counter.count;
            // Only positive counts are shown, for example 3 through xNumber. Zero or less clears
            // the text.
            if (count > 0)
            {
                _.CountText.SetText(TextService.Formatters.xNumber(count));
            }
            else
            {
                _.CountText.SetText(string.Empty);
            }
        }
    }
}

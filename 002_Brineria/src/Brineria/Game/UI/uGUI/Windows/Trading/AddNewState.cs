/*
 * "Add new" state of a trading slot, with two buttons that replace each other. The first click
 * shows the confirm button with the slot unlock price, confirming asks the controller to buy the
 * slot, and UpdateState goes back to the default button.
 */
using Brineria.Game.UI.Symbols;
using Brineria.ResourceSystem;
using Brineria.UI;
using UnityEngine;

namespace Brineria.Game.UI.uGUI.Windows.Trading
{
    using BRARIMEX.Utility;

    public class AddNewState : State<SlotItemView>
    {
        public readonly Links _ = new Links();

        public class Links : UILinksStore
        {
            public AnimatedButton Default { get { return RequireLinks<AnimatedButton>("default", null); } }

            public AnimatedButton Confirm { get { return RequireLinks<AnimatedButton>("confirm", null); } }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(_, gameObject);

            _.Default.SubscribeClick(AddNewClickHandler);
            _.Confirm.SubscribeClick(ConfirmClickHandler);
        }

        private void AddNewClickHandler()
        {
            // The price is written before the confirm button is revealed.
            UpdatePrice();
            SetState(false);
        }

        private void UpdatePrice()
        {
            // Only the first entry of the unlock cost list is shown. An empty list throws at index
            // 0.
            GameEntityCount price = Data.Controller.Data.Construction.contractQueue.GetUnlockCost()[0];

            GameResources.NextOverrideSprite(_.Confirm.Icon, price.entity.AsObject() as IHaveIcon);
            _.Confirm.Value.SetText(TextService.Formatters.Numeric(price.count));
        }
        
        private void SetState(bool isDefault)
        {
            // Exactly one of the two buttons is active.
            UnityTools.Activate(_.Default.GameObject, isDefault);
            UnityTools.Activate(_.Confirm.GameObject, !isDefault);
        }

        private void ConfirmClickHandler()
        {
            Data.Controller.ConfirmBuySlot();
        }

        public override void UpdateState()
        {
            SetState(true);
        }
    }
}

/*
 * Item renderer for one trading slot. It shows either the Active or the AddNew child state
 * according to its data, and holds the item entity assigned to the slot. On initialize it
 * registers both states, builds a live screen position of the active icon and registers itself
 * with the shared trading controller. The child states read the controller and item through this
 * object.
 */
using System;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.UI;
using BRARIMEX;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI.Windows.Trading
{
    public class SlotItemView : ItemRenderer<SlotItemView.States>
    {
        public enum States
        {
            Active,
            AddNew
        }

        /// <summary>
        /// Reads the active icon's rect position every time it is evaluated, not once.
        /// </summary>
        public ILiveValue<UnityEngine.Vector2> viewPositionRef;

        public readonly Links _ = new Links();

        public class Links : UILinksStore
        {
            public ActiveState Active { get { return RequireView<ActiveState>("active", null); } }
            public AddNewState AddNew { get { return RequireView<AddNewState>("add-new", null); } }
        }

        protected DataViewCollection<SlotItemView> states = new DataViewCollection<SlotItemView>();
        /// <summary>
        /// Always the shared static controller instance, not a per-slot reference.
        /// </summary>
        public TradingBoatsUI Controller { get { return TradingBoatsUI.mono; } }
        public GameEntity itemEntity = GameEntity.Void;

        public bool IsEmpty
        {
            // A slot counts as empty only in the Active state with a void item; an AddNew slot is
            // never empty.
            get { return Data == States.Active && itemEntity.IsVoid; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            UILinks.InitLinks(_, gameObject);

            states.SubmitViewState(States.Active, _.Active);
            states.SubmitViewState(States.AddNew, _.AddNew);

            viewPositionRef = new FunctionValue<UnityEngine.Vector2>(
                    () => UnityTools.TryRectTransform(_.Active._.Icon).position
                );
            
            // Registration comes last, after the states and the position reference exist.
            Controller.RegisterSlot(this);

        }

        public override void SetData(States data)
        {
            base.SetData(data);

            states.ActivateState(data, this);
        }

        /// <summary>
        /// Reapplies the current state, which reactivates the matching child view.
        /// </summary>
        public void UpdateView()
        {
            SetData(Data);
        }

        public void SetupItem(GameEntity item)
        {
            itemEntity = item;
            // Enters edit mode and refreshes only the active child, not the whole slot.
            _.Active.state = ActiveState.ActiveSlotState.Edit;
            _.Active.UpdateState();
        }

        public void Clenup()
        {
            // Clears the item and returns to Ready, then refreshes the whole slot.
            itemEntity = GameEntity.Void;
            _.Active.state = ActiveState.ActiveSlotState.Ready;
            UpdateView();
        }

        public void SetReadyState()
        {
            _.Active.state = ActiveState.ActiveSlotState.Ready;
            _.Active.UpdateState();
        }
    }
}

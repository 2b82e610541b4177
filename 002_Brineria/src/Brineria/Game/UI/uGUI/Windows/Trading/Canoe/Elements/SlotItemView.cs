/*
 * Renders one canoe slot by routing its SlotState to a child state view. AddNew goes to a two-step
 * purchase widget. Empty, Filled and Edit all go to ActiveState, which shows either an empty drop
 * target or the filled item card. User actions on these children call the shared canoe view model
 * directly: buying a slot, dropping or selecting an item, or cancelling a slot. The model's change
 * events then lead the window to push fresh SlotModel data back through SetData.
 */
using DG.Tweening;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.ServiceLocation;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.Game.UI.uGUI.Windows.Trading.Canoe.Elements
{
    public class SlotItemView : ItemRenderer<SlotModel>
    {
        public class Links : UILinksStore
        {
            public ActiveState Active => RequireView<ActiveState>("active");

            public AddNewSlotWidget AddNew => RequireView<AddNewSlotWidget>("add-new");
        }
        
        public readonly Links _ = new Links();

        /// <summary>
        /// Maps each SlotState to the child view shown for it. The mappings are made in
        /// OnInitialize, after the links are resolved.
        /// </summary>
        protected DataViewCollection<SlotModel> states = new DataViewCollection<SlotModel>();

        public SlotItemView()
        {
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            _.InitLinks(gameObject);
            
            states.MapState(SlotState.AddNew, _.AddNew);
            
            states.MapState(SlotState.Filled, _.Active);
            states.MapState(SlotState.Edit, _.Active);
            states.MapState(SlotState.Empty, _.Active);
        }

        public override void SetData(SlotModel data)
        {
            base.SetData(data);
            // The slot data is passed along with its state, so the chosen child view renders this
            // slot.
            states.ActivateState(data.state, data);
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();
            // Clears the icon that ActiveState.UpdateState sets for Filled and Edit slots.
            _.Active._.Filled._.Icon.NextOverrideSprite(null);
        }

        public class AddNewSlotWidget : State<SlotModel>
        {
            public class WidgetLinks : UILinksStore
            {
                public AnimatedButton Default => RequireLinks<AnimatedButton>("default");
                
                public AnimatedButton Confirm => RequireLinks<AnimatedButton>("confirm");
            }
            
            public readonly WidgetLinks _ = new WidgetLinks();

            /// <summary>
            /// Resolved on first use and cached after that.
            /// </summary>
            protected TraidngCanoeViewModel Model => _model ?? (_model = Services.Locator.Get<TraidngCanoeViewModel>());
            private TraidngCanoeViewModel _model;

            protected override void OnInitialize()
            {
                base.OnInitialize();
                _.InitLinks(gameObject);

                // Confirm is the second step. After UpdateState it becomes visible only once
                // Default has been clicked, and clicking it starts the slot purchase.
                _.Confirm.SubscribeClick(() => {
                    Model.BuyNewSlot();
                });
                
                _.Default.SubscribeClick(() => {
                    SwapStateHandler();
                });
            }

            /// <summary>
            /// With the default false, as in the Default click, Default hides and Confirm shows.
            /// Passing true brings back the first step.
            /// </summary>
            private void SwapStateHandler(bool isDefault = false)
            {
                _.Default.SetVisible(isDefault);
                _.Confirm.SetVisible(!isDefault);
            }

            public override void UpdateState()
            {
                SwapStateHandler(true);
                // Shows the unlock price that the view model took from the first unlock cost.
                _.Confirm.Value.SetText(TextService.Formatters.Numeric(Data.addNewPrice));
            }
        }
        
        public class ActiveState : State<SlotModel>
        {
            public class ActiveStateLinks : UILinksStore
            {
                public View Empty => RequireView<View>("empty");

                public FilledState Filled => RequireView<FilledState>("filled");
            }

            public class FilledState : View
            {
                public class FiiledStateLinks : ButtonLinks
                {
                    public AnimatedButton CancelButton => RequireLinks<AnimatedButton>("cancel-button");
                }
                
                public readonly FiiledStateLinks _ = new FiiledStateLinks();

                protected override void OnInitialize()
                {
                    base.OnInitialize();
                    _.InitLinks(gameObject);
                }
            }
            
            public readonly ActiveStateLinks _ = new ActiveStateLinks();

            protected TraidngCanoeViewModel model;
            protected ViewCollection states = new ViewCollection();

            protected override void OnInitialize()
            {
                base.OnInitialize();

                model = Services.Locator.Get<TraidngCanoeViewModel>();
                _.InitLinks(gameObject);
                
                // Edit reuses the filled card. UpdateState tells the two apart by showing the
                // cancel button only in Edit.
                states.MapState(SlotState.Empty, _.Empty);
                states.MapState(SlotState.Filled, _.Filled);
                states.MapState(SlotState.Edit, _.Filled);

                _.Filled._.CancelButton.SubscribeClick( () => {
                    // Reject turns this slot back to Empty, clears its sale and refreshes both the
                    // item and the slot.
                    model.Reject(Data);
                });

                _.Filled.EventListener.AddEvent(EventTriggerType.PointerClick, FilledClickHandler);
                _.Empty.EventListener.AddEvent(EventTriggerType.Drop, DropTriggerHandler);
            }

            private void DropTriggerHandler(uGUIEventListener source)
            {
                // A drop only lands on an Empty slot while the model holds a dragged item. A drop
                // in any other case does nothing.
                if (model.draggedItem != null && Data.state == SlotState.Empty) {
                    model.AssignItemToSlot(Data);
                }
            }

            private void FilledClickHandler(uGUIEventListener obj)
            {
                // Select puts this slot in Edit and returns the slot edited before it to Filled.
                model.Select(Data);
            }

            public override void UpdateState()
            {
                states.ActivateState(data.state);

                // Empty slots show only the drop target, so the icon, the count and the cancel
                // button are set only for Filled and Edit.
                if (data.state != SlotState.Empty) {
                    _.Filled._.Icon.NextOverrideSprite(Data.sale.item.AsObject() as IHaveIcon);
                    _.Filled._.Value.SetText(TextService.Formatters.xNumber(Data.sale.count));
                    _.Filled._.CancelButton.SetVisible(Data.state == SlotState.Edit);
                }
            }
        }
    }
}

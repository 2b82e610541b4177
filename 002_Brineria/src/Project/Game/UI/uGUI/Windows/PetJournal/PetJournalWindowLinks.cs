/*
 * Link stores for parts of the pet journal view. Tab buttons report clicks as ON_SELECTED tab
 * events and change their look only when SELECTED or UNSELECTED comes back on their dispatcher.
 * The food widget has its hint turned off. A generic scroll wrapper exposes its data group and
 * scroll position, and on release it empties the items and moves the scroll back to its start.
 */
using System;
using BRARIMEX.Utility;
using Brineria.MVCS;
using Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements;

namespace Project.Game.UI.uGUI.Windows.PetJournal
{
    public class TabLinks : Brineria.UI.UILinksStore
    {
        public class TabButton : Brineria.Game.UI.Symbols.AnimatedButton
        {
            /// <summary>
            /// Set by the view through SetTab when the button is registered; mediator and view
            /// match buttons by this value.
            /// </summary>
            public PetJournalTabs tab;

            public UnityEngine.GameObject Enabled { get { return this["enabled"]; } }
            public UnityEngine.GameObject Disabled { get { return this["disabled"]; } }
            public UnityEngine.GameObject CountWidget { get { return this["count-widget"]; } }

            public TabButton SetTab(PetJournalTabs relatedTab)
            {
                tab = relatedTab;
                return this;
            }

            public override void Initialize()
            {
                base.Initialize();
                // A click does not change the button's look by itself. It only emits ON_SELECTED
                // carrying this button, and the look changes when SELECTED or UNSELECTED arrives.
                Events.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, ItemClickHandler);
                Dispatcher.Subscribe(Brineria.Game.UI.uGUI.UIComponents.TabEvent.SELECTED).ToAction(Select);
                Dispatcher.Subscribe(Brineria.Game.UI.uGUI.UIComponents.TabEvent.UNSELECTED).ToAction(Deselect);
                // The count widget starts hidden.
                CountWidget.Activate(false);
            }

            void ItemClickHandler(Brineria.UI.uGUI.uGUIEventListener listener)
            {
                Dispatcher.Emit<Brineria.Game.UI.uGUI.UIComponents.TabEvent>(new Brineria.Game.UI.uGUI.UIComponents.TabEvent()
                {
                    tab = this
                }, Brineria.Game.UI.uGUI.UIComponents.TabEvent.ON_SELECTED);
            }

            public void Deselect()
            {
                SetSelection(false);
            }

            public void Select()
            {
                SetSelection(true);
            }

            /// <summary>
            /// Keeps exactly one of the enabled and disabled objects active.
            /// </summary>
            void SetSelection(bool isSelected)
            {
                Enabled.Activate(isSelected);
                Disabled.Activate(!isSelected);
            }
        }

        /// <summary>
        /// Each property resolves its child link by name on every access.
        /// </summary>
        public TabButton PetCards { get { return RequireLinks<TabButton>("pet-cards"); } }
        public TabButton Buffs { get { return RequireLinks<TabButton>("buffs"); } }
        public TabButton Offers { get { return RequireLinks<TabButton>("offers"); } }
    }

    public class FoodWidgetLinks : Brineria.Game.UI.uGUI.Elements.GameEntityCountItemView
    {
        public Brineria.Game.UI.Symbols.ButtonLinks PlusButton
        {
            get { return @_.RequireLinks<Brineria.Game.UI.Symbols.ButtonLinks>("plus-button"); }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            HintEnabled = false;
        }
    }

    public class ItemsScroll<T> : Brineria.UI.UILinksStore, Brineria.Game.UI.IReleaseResource where T : Brineria.Game.UI.View
    {
        public T Items
        {
            get { return RequireView<T>("data-group"); }
        }

        public Project.Game.UI.uGUI.Elements.ScrollRectPos ScrollPos
        {
            get { return RequireComponentByObject<Project.Game.UI.uGUI.Elements.ScrollRectPos>("scroll-pos"); }
        }

        /// <summary>
        /// In the usual ScrollRect sense, horizontal 0 is the left edge and vertical 1 is the top,
        /// so a reopened list starts at its beginning.
        /// </summary>
        public void ReleaseResources()
        {
            Items.ReleaseResources();
            ScrollPos.HorizontalNormalizedPosition = 0;
            ScrollPos.VerticalNormalizedPosition = 1;
        }
    }
}

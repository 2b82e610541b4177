/*
 * Renders one tab button with its icon and an active or inactive background. A click only emits
 * TabEvent.ON_SELECTED carrying this tab. The background changes only when the dispatcher delivers
 * TabEvent.SELECTED or UNSELECTED, which call Select or Deselect.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using UnityEngine.EventSystems;
using Brineria.ResourceSystem;
using Brineria.UI;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Windows.Bazaar.Elements
{
    public class TabItem : ItemRenderer<TabData>
    {
        public Links _ = new Links();

        public class Links : UILinksStore
        {
            public View Back
            {
                get { return RequireView<View>("BACK"); }
            }
            public View BackActive
            {
                get { return RequireView<View>("BACK-ACTIVE"); }
            }
            public ImageQuick Icon
            {
                get { return GetComponentByObject<ImageQuick>("VALUE-ICON"); }
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);

            EventListener.AddEvent(EventTriggerType.PointerClick, ItemClickHandler);

            // The highlight follows these events rather than the click itself, so a tab clicked
            // but never sent SELECTED keeps its inactive look.
            Dispatcher.Subscribe(TabEvent.SELECTED).ToAction(Select);
            Dispatcher.Subscribe(TabEvent.UNSELECTED).ToAction(Deselect);
        }

        public override void SetData(TabData data)
        {
            base.SetData(data);
            // The sprite comes from the tab's icon uri, for example icons/communityFale/tab_3 for
            // tab 3.
            GameResources.NextOverrideSprite(_.Icon, data.icon);
        }

        void ItemClickHandler(uGUIEventListener listener)
        {
            Dispatcher.Emit<TabEvent>(new TabEvent() { tab = this }, TabEvent.ON_SELECTED);
        }

        public void Select()
        {
            SetSelection(true);
        }

        public void Deselect()
        {
            SetSelection(false);
        }

        void SetSelection(bool isSelected)
        {
            // Back and BackActive are always set opposite, so exactly one background shows.
            _.Back.SetVisible(!isSelected);
            _.BackActive.SetVisible(isSelected);
        }
    } 
}

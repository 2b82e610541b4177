/*
 * Renders one category tab of the store window. SetData shows the category icon and a badge with
 * the category's count of new entries, and UpdateCounter later recomputes that badge from the same
 * Data. A click emits TabEvent.ON_SELECTED on this item's dispatcher. The item changes its
 * background only when TabEvent.SELECTED or TabEvent.UNSELECTED comes back on that dispatcher, so
 * the click alone does not change the look.
 */
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.MVCS;

namespace Brineria.Game.UI.uGUI.Windows.Store
{
    public class StoreCategoriesItemView : ItemRenderer<ConstructionsWindowTools.Category>
    {
        public readonly Links _ = new Links();

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);
            UICreationTools.SetupButtonWithColorBurn(gameObject, true);

            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, ItemClickHandler);

            Dispatcher.Subscribe(TabEvent.SELECTED).ToAction(Select);
            Dispatcher.Subscribe(TabEvent.UNSELECTED).ToAction(Deselect);

            // Every item starts with the unselected background until a SELECTED event reaches it.
            SetSelection(false);
        }

		public override void SetData(ConstructionsWindowTools.Category category)
		{
			base.SetData(category);
			_.Icon.NextOverrideSprite(category.Icon());
            UpdateNewCount(category.NewCount());
		}

		void UpdateNewCount(int newCount)
		{
			// A count of zero or below hides the badge. The text is only rewritten while the badge
			// is shown, so a hidden badge keeps its last number until it is shown again.
			var hasNewCount = newCount > 0;
			BRARIMEX.Utility.UnityTools.Activate(_.NewCount.GameObject, hasNewCount);
			if (hasNewCount)
			{
				_.NewCount.Value.SetText(newCount.ToString());
			}
		}

		void ItemClickHandler(uGUIEventListener listener)
        {
            // While the primary tutorial runs, clicks emit nothing, so the player cannot switch
            // category tabs.
            if (!GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
                Dispatcher.Emit(new TabEvent() { tab = this }, TabEvent.ON_SELECTED);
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
        /// The two backgrounds are always set opposite to each other, so exactly one of them is
        /// active.
        /// </summary>
        void SetSelection(bool isSelected)
        {
            BRARIMEX.Utility.UnityTools.Activate(_.Back, !isSelected);
            BRARIMEX.Utility.UnityTools.Activate(_.BackActive, isSelected);
        }

		public void UpdateCounter()
		{
            // This uses the category last passed to SetData. It is meant for refreshing the badge
            // after new counts change, without reloading the icon.
            UpdateNewCount(Data.NewCount());
        }

        public class Links : UILinksStore
        {
            public UnityEngine.GameObject Back { get { return this["back"]; } }
            public UnityEngine.GameObject BackActive { get { return this["back-active"]; } }
            public UnityEngine.UI.ImageQuick Icon { get { return GetComponentByObject<UnityEngine.UI.ImageQuick>("icon"); } }
            public Brineria.Game.UI.Symbols.ButtonLinks NewCount { get { return RequireLinks<Brineria.Game.UI.Symbols.ButtonLinks>("new-count"); } }
        }
    }
}

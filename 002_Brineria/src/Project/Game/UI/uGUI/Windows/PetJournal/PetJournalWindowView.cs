/*
 * View for the pet journal. It registers the three tab buttons with its tab group and starts on
 * Pets, and it turns button clicks into journal events on its own dispatcher. Events from the pet
 * scroll, and from each item view in the offers and buffs scrolls, are forwarded to that
 * dispatcher, which is where the mediator's ties listen. It also switches which scroll is visible,
 * scrolls to a given pet, and takes or gives up the shared tutorial finger.
 */
using Brineria;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using System;
using System.Linq;
using Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements;
using Brineria.Game.UI.uGUI;
using UnityEngine;
using Brineria.MVCS;
using Brineria.UI;
using BRARIMEX.Utility;
using BRARIMEX;
using Brineria.Game;
using Brineria.Game.UI;
using UnityEngine.EventSystems;

namespace Project.Game.UI.uGUI.Windows.PetJournal
{
    public class PetJournalWindowView : View<PetJournalWindowView.Links>, IStaticRenderer
    {
        public class Links : UILinksStore
        {
            public IUIText TitleText
            {
                get { return RequireCacheByObject<IUIText>("title-text", UIFactory.GetTextFunc); }
            }

            public Brineria.Game.UI.Symbols.AnimatedButton CloseButton
            {
                get { return RequireLinks<AnimatedButton>("close-button"); }
            }

            public Brineria.Game.UI.Symbols.AnimatedButton FAQButton
            {
                get { return RequireLinks<AnimatedButton>("faq-button"); }
            }

            public FoodWidgetLinks FoodWidget
            {
                get { return RequireView<FoodWidgetLinks>("food-widget"); }
            }

            /// <summary>
            /// Uses the same "food-widget" link as FoodWidget, read as a button so the whole widget
            /// is clickable.
            /// </summary>
            public AnimatedButton FoodWidgetButton
            {
                get { return RequireLinks<AnimatedButton>("food-widget"); }
            }

            public TabLinks Tabs
            {
                get
                {
                    return RequireLinks<TabLinks>("tabs");
                }
            }

            public ItemsScroll<PetCardsDataGroup> PetsScroll
            {
                get
                {
                    return RequireLinks<ItemsScroll<PetCardsDataGroup>>("pets-scroll");
                }
            }

            public ItemsScroll<PetBuffsDataGroup> BuffsScroll
            {
                get
                {
                    return RequireLinks<ItemsScroll<PetBuffsDataGroup>>("buffs-scroll");
                }
            }

            public ItemsScroll<BankWindowOffersDataGroup> OffersScroll
            {
                get
                {
                    return RequireLinks<ItemsScroll<BankWindowOffersDataGroup>>("offers-scroll");
                }
            }
        }

        /// <summary>
        /// Finger from the shared registry. The view keeps the last one it fetched and releases it
        /// only while it is the owner.
        /// </summary>
        protected uGUITutorialFinger finger;

        public readonly TabGroup<TabLinks.TabButton> tabGroup = new TabGroup<TabLinks.TabButton>();

        protected override void OnInitialize()
        {
            base.OnInitialize();

            tabGroup.RegisterTab(@_.Tabs.PetCards.SetTab(PetJournalTabs.Pets));
            tabGroup.RegisterTab(@_.Tabs.Buffs.SetTab(PetJournalTabs.Buffs));
            tabGroup.RegisterTab(@_.Tabs.Offers.SetTab(PetJournalTabs.Offers));
            // Pets is selected at initialization, before the mediator picks the tab for an open.
            tabGroup.SelectTab(@_.Tabs.PetCards, true);

            @_.FoodWidget.valueFormat = ValueFormat.CrossNumber;
            @_.FoodWidgetButton.SubscribeClick(() => PetJournalViewEvents.ADD_PET_FEEDING.Emit(Dispatcher));
            @_.CloseButton.SubscribeClick(NotifyClose);
            @_.FAQButton.SubscribeClick(() => PetJournalViewEvents.OPEN_FAQ.Emit(Dispatcher));

            // The pets scroll forwards its group dispatcher once. Offers and buffs forward each
            // item view's dispatcher as that view is registered.
            @_.PetsScroll.Items.Dispatcher.Subscribe().To(Dispatcher);
            @_.OffersScroll.Items.RegisterItemViewHandler += item =>
            {
                item.Dispatcher.Subscribe().To(Dispatcher);
            };
            @_.BuffsScroll.Items.RegisterItemViewHandler += item =>
            {
                item.Dispatcher.Subscribe().To(Dispatcher);
            };
        }

        public void RenderStatic()
        {
            @_.Tabs.PetCards.Value.SetText(GameLang.PET_WALL_PETS_TAB);
            @_.Tabs.Buffs.Value.SetText(GameLang.PET_WALL_BUFFS_TAB);
            @_.Tabs.Offers.Value.SetText(GameLang.PET_WALL_OFFERS_TAB);
            @_.TitleText.SetText(GameLang.PET_WALL_TITLE);
        }

        public void UpdatePetFeeding(GameEntityCount entityCount)
        {
            @_.FoodWidget.SetData(entityCount);
        }

        /// <summary>
        /// Exactly one scroll is visible for a real tab; None hides all three.
        /// </summary>
        public void SelectScroller(PetJournalTabs tab)
        {
            @_.PetsScroll.SetVisible(tab == PetJournalTabs.Pets);
            @_.BuffsScroll.SetVisible(tab == PetJournalTabs.Buffs);
            @_.OffersScroll.SetVisible(tab == PetJournalTabs.Offers);
        }

        /// <summary>
        /// Resets all three scrolls and gives up the finger if this view holds it.
        /// </summary>
        public override void ReleaseResources()
        {
            base.ReleaseResources();
            @_.PetsScroll.ReleaseResources();
            @_.BuffsScroll.ReleaseResources();
            @_.OffersScroll.ReleaseResources();
            CloseAssistTab();
        }

        /// <summary>
        /// The position is the card index divided by the item count, moved one slot further in the
        /// second half. Example: with 10 items, index 3 gives 3/10 = 0.3, and index 7 gives 8/10 =
        /// 0.8. If no item view holds the pet, the scroll stays put.
        /// </summary>
        public void ScrollToPet(PetEntity selectedPet)
        {
            var totalCount = @_.PetsScroll.Items.items.Count;
            for(int i = 0;i < @_.PetsScroll.Items.itemViews.Count; i++)
            {
                var itemView = @_.PetsScroll.Items.itemViews[i];
                if(itemView.Data.pet == selectedPet)
                {
                    var currentIndex = Mathf.Max(i < totalCount / 2 ? i : i + 1, 0);
                    var scrollPosAmount = currentIndex / (float)totalCount;
                    @_.PetsScroll.ScrollPos.HorizontalNormalizedPosition = scrollPosAmount;
                    break;
                }
            }
        }

        /// <summary>
        /// Does nothing if there is no finger or if it already has any owner. Otherwise it claims
        /// the finger and points it at the button whose tab matches.
        /// </summary>
        public void AssistOpenTab(PetJournalTabs assistedTab)
        {
            finger = uGUIRegistry.Get<uGUITutorialFinger>();
            if(finger == null)
                return;

            if(finger.owner != null)
                return;

            TabLinks.TabButton tabView = null;
            foreach(var tab in tabGroup.tabs)
            {
                tabView = tab as TabLinks.TabButton;
                if(tabView != null && tabView.tab == assistedTab)
                    break;
            }

            if(tabView == null)
                return;

            finger.owner = this;
            // The position is passed as a function of the button's current screen rect centre, not
            // as a fixed point.
            var pos = new FunctionValue<Vector2>(()=> tabView.GameObject.RectTransform().GetScreenRect(true).center);
            finger.SetFinger(FingerType.Pulse);
            finger.SetPosition(pos);
            finger.Open();
        }

        /// <summary>
        /// Only the owner may close the finger, so a finger held by another owner is left open.
        /// </summary>
        public void CloseAssistTab()
        {
            if(finger != null && this.Equals(finger.owner))
            {
                finger.owner = null;
                finger.Close();
            }
        }
    }
}

/*
 * Builds the context HUD view: it initializes the child views and registers the event widgets with
 * the event list, configuring the offer and discount widgets as they are registered. Links finds
 * each child by its object name. CollectionWidget is a shortcut to the collections widget, which
 * ContextWidgetHUD uses to show a collection and its fly-in destination.
 */
using Brineria.Game;
using Brineria.Game.UI.uGUI.Windows;
using Brineria.Game.UI.uGUI.Windows.Collections;
using Brineria.Game.UI.uGUI.Windows.HUD;
using Brineria.UI;
using Project.Game.UI.uGUI.Windows.HUD.CharWidgets;
using Project.Game.UI.uGUI.Windows.HUD.Events;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.OceanFest;
using CollectionReadyEventWidget = Project.Game.UI.uGUI.Windows.HUD.Events.CollectionReadyEventWidget;
using AchievementsNotifier = Brineria.Game.UI.uGUI.Windows.Collections.AchievementsNotifier;

namespace Project.Game.UI.uGUI.Windows.HUD
{
    public class ContextWidgetHUDView : Brineria.Game.UI.View<ContextWidgetHUDView.Links>
    {
        public HUDCollectionWidget CollectionWidget
        {
            get { return links.CollectionsWidget; }
        }
        
        protected override void OnInitialize()
        {
            base.OnInitialize();

            // The event widget list and the other child views are initialized before any widget is
            // registered with the list.
            links.AchievementsNotifier.Initialize();
            links.CharWidgetController.Initialize();
            links.CollectionsWidget.Initialize();
            links.EventWidgetsList.Initialize();

            // What Init returns is what gets registered. The two offer widgets differ only by
            // their bool argument and the three discount widgets by their DiscountType; the other
            // widgets are registered as they are.
            links.EventWidgetsList.RegisterWidget(links.OfferEventWidget.Init(false));
            links.EventWidgetsList.RegisterWidget(links.BankOfferEventWidget.Init(true));
            links.EventWidgetsList.RegisterWidget(links.OceanFestEventWidget);
            links.EventWidgetsList.RegisterWidget(links.CollectionReadyEventWidget);
            links.EventWidgetsList.RegisterWidget(links.KakamoraEventWidget);
            links.EventWidgetsList.RegisterWidget(links.Discount.Init(DiscountType.Coins));
            links.EventWidgetsList.RegisterWidget(links.SlotDiscount.Init(DiscountType.FactorySlots));
            links.EventWidgetsList.RegisterWidget(links.LuckyAmuletDiscount.Init(DiscountType.LuckyAmulet));
        }

        /// <summary>
        /// The views use RequireView, the buttons use RequireLinks, and the event list uses
        /// RequireComponentByObject. ContextWidgetHUD reaches CharLevelup and CharOrder through the
        /// "char-widgets" controller.
        /// </summary>
        public class Links : UILinksStore
        {
            public CollectionReadyEventWidget CollectionReadyEventWidget => RequireView<CollectionReadyEventWidget>("collection-button");
            public OceanFestEventWidget OceanFestEventWidget => RequireView<OceanFestEventWidget>("ocean-fest-button");
            public KakamoraEventWidget KakamoraEventWidget => RequireView<KakamoraEventWidget>("kakamora-event-widget");
            public OfferButtonEventWidget OfferEventWidget => RequireView<OfferButtonEventWidget>("offer-button");
            public OfferButtonEventWidget BankOfferEventWidget => RequireView<OfferButtonEventWidget>("bank-offer-button");
            public DiscountEventWidget Discount => RequireView<DiscountEventWidget>("coins-discount");
            public DiscountEventWidget SlotDiscount => RequireView<DiscountEventWidget>("slots-discount");
            public DiscountEventWidget LuckyAmuletDiscount => RequireView<DiscountEventWidget>("locky-amulet-discount");

            public AnimatedButton SettingsButton => RequireLinks<AnimatedButton>("settings-button");
            public AnimatedButton NewsHubButton => RequireLinks<AnimatedButton>("news-hub-button");
            public AnimatedButton SkipTutorualButton => RequireLinks<AnimatedButton>("skip-tutorual-button");
            public HUDAchievementsWidget AchievementsButton => RequireLinks<HUDAchievementsWidget>("achievements-button");

            public HUDCollectionWidget CollectionsWidget => RequireView<HUDCollectionWidget>("collections-widget");
            public CharWidgetController CharWidgetController => RequireView<CharWidgetController>("char-widgets");
            public AchievementsNotifier AchievementsNotifier => RequireView<AchievementsNotifier>("achievements-widget");
            public EventWidgetsList EventWidgetsList => RequireComponentByObject<EventWidgetsList>("events-list");
        }
    }
}

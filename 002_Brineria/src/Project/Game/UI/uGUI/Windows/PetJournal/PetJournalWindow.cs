/*
 * Mediator for the pet journal window: it turns view events into calls on other windows, purchase
 * events or camera moves, and fills the view's three scrolls with pet and offer data. Opening
 * hides the HUD through a ticket, ties game events for live refreshes, settles which tab to start
 * on and selects its button in the view. SelectTab is the single place where a tab's list is
 * rebuilt. Tab clicks, completed purchases, removed pets and a finished offer fetch all lead back
 * to it, and it ends by updating the tutorial finger. Closing clears the fetch callback, the HUD
 * ticket and the requested pet and tab, so the next open starts from defaults.
 */
using Brineria;
using Brineria.Game;
using Brineria.Game.Controllers;
using Brineria.Game.UI;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI;
using Project.Game.UI.uGUI.Windows.InfoBanner;
using Project.Game.UI.uGUI.Windows.PetInfo;
using System;
using Assets.Project.Game.UI.uGUI.Windows.BankWindow.Elements;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.ResourceSystem;
using Brineria.Game.UI.uGUI.Windows.BankWindow;
using Brineria.Game.UI.uGUI.Windows.Store;
using Project.Game.UI.uGUI.Windows.BankWindow;
using Brineria.Game.UI.Symbols;
using Brineria.UI;
using UnityEngine;
using Brineria.MVCS;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using Brineria.Game.UI.uGUI.Elements;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine.EventSystems;
using Project.Game.UI.uGUI.Elements;
using Brineria.Game.Commands;
using Project.Game.Commands;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;

namespace Project.Game.UI.uGUI.Windows.PetJournal
{
    public class PetJournalWindow : UIMediator<PetJournalWindowView>, IBackTouchReceiver
    {
        /// <summary>
        /// Held active only while the window is open: set in OnOpened and cleared in OnClosed.
        /// </summary>
        protected Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleAllHUDs.GetLazy();

        /// <summary>
        /// Tab the tutorial finger should point at. CheckAsssit clears it once the player lands on
        /// that tab, and OnClosed resets it.
        /// </summary>
        public PetJournalTabs assistedTab;
        /// <summary>
        /// Tab requested for the next open; None lets ResolveTabState fall back to Pets.
        /// </summary>
        protected PetJournalTabs initialTab;
        /// <summary>
        /// Pet to scroll to on the Pets tab; SelectTab consumes it once and ResolveTabState forces
        /// the Pets tab while it is set.
        /// </summary>
        protected PetEntity initialPet;

        protected bool isFetched;
        /// <summary>
        /// Bank data shared with the offers tab: it supplies GetProduct for each offer payment and
        /// the fetchComplete callback used to refresh once offers arrive.
        /// </summary>
        public BankWindowData Data
        {
            get { return GetLazyViewDataAs<BankWindowData>(); }
        }

        public PetJournalWindow()
        {

        }

        /// <summary>
        /// Stores the pet through Chain and returns this window, so it can be followed by SetTab or
        /// Open.
        /// </summary>
        public PetJournalWindow SelectPet(PetEntity pet)
        {
            return this.Chain(() => initialPet = pet);
        }

        /// <summary>
        /// When the window is already open, it reruns the whole OnOpened sequence so the new tab is
        /// resolved and selected straight away.
        /// </summary>
        public PetJournalWindow SetTab(PetJournalTabs tab)
        {
            initialTab = tab;
            if(IsActive)
                OnOpened();
            return this;
        }

        /// <summary>
        /// View-level ties are made here at initialization, while game-level ties are made on every
        /// open in RegisterRuntimeEvents.
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            view.tabGroup.onTabSelected += TabSelectedHandler;
            view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
            view.Dispatcher.Tie(PetJournalViewEvents.ADD_PET_FEEDING, AddPetFeedingHandler);
            view.Dispatcher.Tie(PetJournalViewEvents.OPEN_FAQ, OpenFaqHandler);
            // Exchange acts on the pet's whole collection rather than on the single pet.
            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_EXCHANGE, (pet) =>
            {
                CollectionEvents.EXCHANGE.Emit(pet.collection);
            });
            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_INFO, ShowPetInfoHandler);
            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.CHALLENGE, ShowChallengeHandler);
            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_PLACE, PetPlaceHandler);
            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_FIND, PetFindHandler);
            view.Dispatcher.Tie(PetCardsEvents.PET_GET_CARVINGS, GetMoreCarvings);

            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_SHOW_OFFER, ShowOfferHandler);
            // Both purchase paths, from a pet card here and from a bank item below, end in
            // PurchiseOfferHandler with a payment entity.
            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_BUY_OFFER, (evt) =>
            {
                PurchiseOfferHandler(evt.offer.Entity.OfferPayment);
            });

            // Catches bank item selections that offer item views forward into the window
            // dispatcher, which the view sets up per item.
            view.Dispatcher.Tie<BankItemSelectedEvent>((evt) =>
            {
                PurchiseOfferHandler(evt.item);
            });
        }

        /// <summary>
        /// A card without an offer is looked up again through PetsService, with only the last flag
        /// set. If there is still no offer, nothing happens.
        /// </summary>
        void ShowOfferHandler(AvailablePet petData)
        {
            if(petData.offer == null)
            {
                petData = PetsService.Mono.GetAvailablePetData(petData.pet, false, false, true);
            }

            if(petData == null || petData.offer == null)
            {
                return;
            }

            OfferEvent.SHOW_INVOKE.Emit(petData.offer);
        }

        /// <summary>
        /// Only Kakamora and OceanFest challenges map to a window. For any other type the journal
        /// simply stays open; otherwise the target window gets focus and the journal closes.
        /// </summary>
        void ShowChallengeHandler(AvailablePet petData)
        {
            if(petData.challange == null)
            {
                petData = PetsService.Mono.GetAvailablePetData(petData.pet, false, true);
            }

            if(petData == null || petData.challange == null)
            {
                return;
            }

            IUIElement window = null;
            switch(petData.challange.Type)
            {
                case ChallengeType.Kakamora:
                    window = WindowService.KakamoraEventWindow;
                    break;
                case ChallengeType.OceanFest:
                    window = WindowService.OceanFestWindow;
                    break;
            }

            if (window != null)
            {
                window.Focus();
                CloseHandler();
            }
        }

        /// <summary>
        /// Opens the info banner with a fixed banner asset and localized title and description,
        /// then brings it to the front.
        /// </summary>
        void OpenFaqHandler()
        {
            WindowService.InfoBannerWindow.SetData(new InfoBannerData()
            {
                banner = AssetUri.Parse("banners/mil_banner_where_to_get_pet_carvings"),
                title = TextService.GetText(GameLang.PET_FAQ_TITLE),
                promoLabel = TextService.GetText(GameLang.PET_FAQ_DESCRIPTION),
                buttonLabel = GameLang.BUTTON_OK
            }).Open().ToFront();
        }

        /// <summary>
        /// Opens pet info in Multiple mode, in front of the journal, which stays open.
        /// </summary>
        void ShowPetInfoHandler(AvailablePet pet)
        {
            WindowService.PetInfoWindow.SetPet(pet).SetMode(PetInfoMode.Multiple).ToFront().Open();
        }

        void AddPetFeedingHandler()
        {
            WindowService.BuyPetFoodWindow.Open().ToFront();
        }

        /// <summary>
        /// Carvings come from offers, so this only switches to the Offers tab.
        /// </summary>
        void GetMoreCarvings()
        {
            view.tabGroup.SelectTab(view.@_.Tabs.Offers);
        }

        /// <summary>
        /// Each Tie result goes to the disposer. A completed purchase or a removed pet rebuilds the
        /// current tab; an updated pet refreshes only its card; a storage change refreshes the food
        /// count.
        /// </summary>
        void RegisterRuntimeEvents()
        {
            disposer.Add(Context.Game.Tie<AvailablePet>(AvailablePet.PET_UPDATED, PetReadyHandler));
            disposer.Add(Context.Game.Tie(PaymentEvents.OFFER_PURCHASE_COMPLETE, () =>
            {
                SelectTab(view.tabGroup.SelectedTab.tab);
            }));
            disposer.Add(Context.Game.Tie(PlayerStorage.ITEMS_UPDATE_EVENT, UpdatePetFoodWidget));
            disposer.Add(Context.Game.Tie<AvailablePet>(AvailablePet.PET_REMOVED, (pet) =>
            {
                SelectTab(view.tabGroup.SelectedTab.tab);
            }));

            // Added on every open; OffersFetchedHandler and OnClosed clear the whole delegate by
            // setting it to null.
            Data.fetchComplete += OffersFetchedHandler;
        }

        /// <summary>
        /// Every purchase from this window is tagged with the Offers bank tab before DO_PURCHASE is
        /// emitted.
        /// </summary>
        void PurchiseOfferHandler(PaymentBountyEntity item)
        {
            PaymentEvents paymentEvt = new PaymentEvents()
            {
                payment = item,
                paymentType = BankTabId.Offers
            };

            PaymentEvents.DO_PURCHASE.Emit(paymentEvt);
        }

        /// <summary>
        /// Closes first so the camera move is not covered by the journal, then pans to the building
        /// that holds the player's copy of this pet.
        /// </summary>
        void PetFindHandler(AvailablePet petData)
        {
            CloseHandler();
            var pet = petData.GetPlayerPet();
            var building = pet.GetBuilding(GameService.ActivePlayer);
            CameraService.MoveToConstruction(building);
        }

        /// <summary>
        /// Emits a selection of the pet's building, as if picked for placement, with isDraggedOut
        /// false and blockReturn true.
        /// </summary>
        void PetPlaceHandler(AvailablePet petData)
        {
            var building = GameData.Buildings.GetByID(petData.pet.buildingID);
            Context.Game.Emit(new ConstructionSelectedEvent()
            {
                item = building,
                isDraggedOut = false,
                blockReturn = true
            });
        }

        /// <summary>
        /// ResolveTabState must run before UpdateInitialTab, because it decides which button
        /// UpdateInitialTab selects.
        /// </summary>
        protected override void OnOpened()
        {
            base.OnOpened();
            notVisibleHud.IsActive = true;
            RegisterRuntimeEvents();
            ResolveTabState();
            UpdateInitialTab();
            UpdatePetFoodWidget();
        }

        /// <summary>
        /// Clearing the delegate makes this run at most once per fetch registration. The list is
        /// rebuilt only if Offers is still the selected tab, so a late fetch leaves other tabs
        /// alone.
        /// </summary>
        void OffersFetchedHandler()
        {
            Data.fetchComplete = null;

            if(view.tabGroup.SelectedTab.tab == PetJournalTabs.Offers)
            {
                SelectTab(PetJournalTabs.Offers);
            }
        }

        void PetReadyHandler(AvailablePet pet)
        {
            view.@_.PetsScroll.Items.UpdatePet(pet);
        }

        /// <summary>
        /// Example: SelectPet(p) with SetTab(Offers) still opens on Pets, because a pending pet
        /// wins over any requested tab.
        /// </summary>
        void ResolveTabState()
        {
            if(initialPet != null || initialTab == PetJournalTabs.None)
            {
                initialTab = PetJournalTabs.Pets;
            }
        }
       
        /// <summary>
        /// Wraps the current count of pet food owned into a GameEntityCount for the widget.
        /// </summary>
        void UpdatePetFoodWidget()
        {
            var type = GameConstants.PET_FOOD;
            var foodData = new GameEntityCount(GameConstants.PET_FOOD, type.HaveCount());
            view.UpdatePetFeeding(foodData);
        }

        /// <summary>
        /// Selects the first button whose tab equals initialTab; if none matches, the view's
        /// current selection is kept.
        /// </summary>
        void UpdateInitialTab()
        {
            foreach(var tab in view.tabGroup.tabs)
            {
                var _tabButton = (TabLinks.TabButton)tab;
                if(_tabButton.tab != initialTab)
                    continue;

                view.tabGroup.SelectTab(_tabButton, true);
                break;
            }
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            Data.fetchComplete = null;
            notVisibleHud.IsActive = false;
            initialTab = PetJournalTabs.None;
            assistedTab = PetJournalTabs.None;
            initialPet = null;
        }

        void TabSelectedHandler(TabLinks.TabButton tabButton)
        {
            SelectTab(tabButton.tab);
        }

        /// <summary>
        /// Shows only the scroller for this tab, then starts from all available pets whose resolved
        /// state is not None.
        /// </summary>
        void SelectTab(PetJournalTabs tab)
        {
            view.SelectScroller(tab);

            var petsData = PetsService.Mono.AvailablePets;
            var filteredList = DynamicArray<AvailablePet>.Lazy.Get();
            petsData.Filter(filteredList, pet => pet.ResolveState() != PetJournalStates.None);

            switch(tab)
            {
                // Pets are sorted for cards, and a pending initialPet is scrolled to once and then
                // cleared, so later rebuilds keep the user's position.
                case PetJournalTabs.Pets:
                    {
                        filteredList.Sort(PetCardsSorter.Mono);
                        view.@_.PetsScroll.Items.SetData(filteredList);
                        if(initialPet != null)
                        {
                            view.ScrollToPet(initialPet);
                            initialPet = null;
                        }
                    }
                    break;
                case PetJournalTabs.Buffs:
                    {
                        using(var sortedList = DynamicArray<AvailablePet>.Lazy.Get())
                        {
                            // Narrows the list further with FilterChallenges, so pets in Offer or
                            // Challenge state get no buff entry.
                            filteredList.Filter(sortedList, FilterChallenges);
                            sortedList.Sort(PetBuffsSorter.Mono);
                            view.@_.BuffsScroll.Items.SetData(sortedList);
                        }
                    }
                    break;
                case PetJournalTabs.Offers:
                    {
                        // Initialize runs before the mapping, since each entry asks Data for the
                        // product matching its payment.
                        Data.Initialize();
                        var activeOffers = GameService.ActivePlayer.Offers.ActiveOffers;
                        var bankData = DynamicArray<PlayerOffer>.Lazy.Get();
                        var localPlayerBankData = DynamicArray<BankWindowElementData>.Lazy.Get();
                        // Only active player offers tagged for the pet journal are listed. Each
                        // one becomes bank element data from its payment and product, and the
                        // pooled arrays are returned afterwards.
                        activeOffers.Filter(bankData, (item) => item.Entity.HasTag(GameTags.PET_JOURNAL_OFFER));
                        bankData.Map(localPlayerBankData, playerOffer =>
                        {
                            var offerPayment = playerOffer.Entity.OfferPayment;
                            return new BankWindowElementData(offerPayment, Data.GetProduct(offerPayment));
                        });
                        view.@_.OffersScroll.Items.SetData(localPlayerBankData);
                        DynamicArray<PlayerOffer>.Lazy.Return(ref bankData);
                        DynamicArray<BankWindowElementData>.Lazy.Return(ref localPlayerBankData);
                    }
                    break;
            }
            // Runs after every rebuild so the finger reacts to the tab now shown.
            CheckAsssit(tab);
        }

        /// <summary>
        /// Keeps a pet only when its state is neither Offer, Challenge nor None.
        /// </summary>
        bool FilterChallenges(AvailablePet pet)
        {
            var state = pet.ResolveState();
            switch(state)
            {
                case PetJournalStates.Offer:
                case PetJournalStates.Challenge:
                case PetJournalStates.None:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// With no assisted tab, any finger is closed. Reaching the assisted tab closes it and
        /// clears the goal. On any other tab the finger is pointed at the assisted tab.
        /// </summary>
        void CheckAsssit(PetJournalTabs tab)
        {
            if(assistedTab == PetJournalTabs.None)
            {
                view.CloseAssistTab();
            }
            else if(assistedTab == tab)
            {
                view.CloseAssistTab();
                assistedTab = PetJournalTabs.None;
            }
            else
            {
                view.AssistOpenTab(assistedTab);
            }
        }

        /// <summary>
        /// Removes UI focus before closing, so no element stays focused after the window is gone.
        /// </summary>
        void CloseHandler()
        {
            FocusService.Mono.UI.Blur();
            this.Close();
        }

        /// <summary>
        /// The back gesture follows the same path as the close button.
        /// </summary>
        public void OnBackTouched()
        {
            CloseHandler();
        }
    }
}

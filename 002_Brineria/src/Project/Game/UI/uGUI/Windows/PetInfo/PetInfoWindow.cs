/*
 * Drives the pet info window. It shows one pet, lets the player page through the available pet
 * list, and routes feeding, rushing, placing, exchanging, offer and challenge buttons to game
 * events or other windows. SetPet, SetMode and Levelup configure the window before or while it is
 * open. OnOpened takes a slot in the window queue, hides the HUDs, subscribes to game events and
 * emits SHOW_PET. OnClosed releases that slot and resets every field to its default. Most handlers
 * finish through CloseHandler, and UpdateData refreshes the view whenever pet, storage or contract
 * state changes.
 */
using System.Collections.Generic;
using Brineria;
using Brineria.Collections;
using Brineria.Game;
using Brineria.Game.Commands;
using Brineria.Game.Controllers;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.Levelup;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.Game.UI.uGUI.Windows.Store;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.UI.uGUI.Windows.PetJournal;
using BRARIMEX;
using BRARIMEX.Collections;
using BRARIMEX.Utility;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.PetInfo
{
    public class PetInfoWindow : UIMediator<PetInfoWindowView>, IBackTouchReceiver
    {
        protected AvailablePet petData;
        private PlayerPet playerPet;

        protected PlayerPet PlayerPet
        {
            // Falls back to the player pet derived from petData when no explicit pet was supplied
            // through SetPet or Levelup.
            get { return playerPet ?? petData.GetPlayerPet(); }
            set { playerPet = value; }
        }

        protected bool isLevelup = false;
        protected GameQueueObject queueObject;
        protected PetInfoMode viewMode = PetInfoMode.Multiple;
        /// <summary>
        /// Position of petData in PetsService.Mono.AvailablePets. It is set in OnOpened and by
        /// SetPetByIndex, and only matters in Multiple mode.
        /// </summary>
        protected int index;

        // Hide all huds.
        public Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleAllHUDs.GetLazy();

        #region Overrides

        protected override void OnInitialize()
        {
            base.OnInitialize();
            view.Dispatcher.Tie(UIEvents.CLOSE, CloseHandler);
            // The paging arrows pass index plus or minus one, and SetPetByIndex wraps the result
            // into range.
            view.Dispatcher.Tie(PetInfoEvents.SHOW_NEXT_PET, () => { SetPetByIndex(index + 1); });
            view.Dispatcher.Tie(PetInfoEvents.SHOW_PREV_PET, () => { SetPetByIndex(index - 1); });

            view.Dispatcher.Tie(PetInfoEvents.FEED_PET_BY_PET_SNACK, FeedPetHandler);
            view.Dispatcher.Tie(PetInfoEvents.RUSH_PET_FEEDING, RushPetFeadingHandler);
            view.Dispatcher.Tie(PetInfoEvents.GET_CARVINGS, GoToGetCarvingsHandler);

            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_EXCHANGE, (pet) =>
            {
		        Project.Game.Commands.CollectionEvents.EXCHANGE.Emit<ItemCollectionEntity>(pet.collection);
            });
            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_PLACE, PlaceButtonHandler);
            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_BUY_OFFER, ShowOfferHandler);
            view.Dispatcher.Tie<AvailablePet>(PetCardsEvents.PET_CHALLENGE, GoToChallengeHandler);
            view.Dispatcher.Tie(PetJournalViewEvents.ADD_PET_FEEDING, AddPetFeedingHandler);

            view.onLevelupAnimationComplete.AddListener(LevelupAnimationComplete);
        }

        private void GoToChallengeHandler(AvailablePet obj)
        {
            var availablePetData = PetsService.Mono.GetAvailablePetData(obj.pet, false, true);
            // Without challenge data there is nothing to open, so the window stays open.
            if (availablePetData == null || availablePetData.challange == null)
            {
                return;
            }

            IUIElement window = null;
            // Only Kakamora and OceanFest map to a window. Any other type leaves window null, and
            // nothing happens.
            switch (availablePetData.challange.Type)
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
                // Clears the current UI focus before focusing the challenge window, then closes
                // this one.
                FocusService.Mono.UI.Blur();
                window.Focus();
                CloseHandler();
            }
        }

        private void ShowOfferHandler(AvailablePet pet)
        {
            // Looks up the offer for the pet currently shown in the window, not for the event
            // argument. With no data the window stays open.
            var petData = PetsService.Mono.GetAvailablePetData(this.petData.pet, false, false, true);
            if (petData == null)
            {
                return;
            }
            OfferEvent.SHOW_INVOKE.Emit(petData.offer);
            CloseHandler();
        }

        private void PlaceButtonHandler(AvailablePet pet)
        {
            var entity = GameData.Buildings.GetByID(pet.pet.buildingID);

            var e = new ConstructionSelectedEvent
            {
                item = entity,
                isDraggedOut = false,
                blockReturn = true
            };
            // Starts placing the pet's building without dragging, then closes so placement can
            // continue in the world.
            Context.Game.Emit(e);
            CloseHandler();
        }

        private void SetPetByIndex(int newIndex)
        {
            var pets = PetsService.Mono.AvailablePets;
            // Wraps both ends of the list. With 5 pets, 4 + 1 gives 5, which is at least Count and
            // becomes 0. 0 - 1 gives -1, which becomes Count - 1 = 4.
            if (newIndex >= pets.Count) {
                newIndex = 0;
            }
            if (newIndex < 0) {
                newIndex = pets.Count - 1;
            }
            SetPet(pets[newIndex]);
            index = newIndex;
            UpdateData();
        }

        /// <summary>
        /// Stores the pet to show and an optional explicit player pet. When pet is null, the
        /// PlayerPet property derives it from availablePet.
        /// </summary>
        public PetInfoWindow SetPet(AvailablePet availablePet, PlayerPet pet = null)
        {
            return this.Chain(() =>
            {
                petData = availablePet;
                playerPet = pet;
            });
        }

        public PetInfoWindow SetMode(PetInfoMode mode)
        {
            return this.Chain(() => viewMode = mode);
        }

        /// <summary>
        /// Marks a level-up and wraps the pet's entity in a new AvailablePet. If the window is
        /// already active, the animation starts and the pet levels up at once; otherwise OnOpened
        /// does both.
        /// </summary>
        public PetInfoWindow Levelup(PlayerPet pet)
        {
            isLevelup = true;
            PlayerPet = pet;
            petData = new AvailablePet{pet = pet.PetEntity};
            if (IsActive)
            {
                view.StartLevelupAnimation();
                LevelupPet();
            }
            return this;
        }

        protected override void OnOpened()
        {
            base.OnOpened();
            LockGameQueue();
            // Keeps all HUDs hidden while the window is open; OnClosed sets this back to false.
            notVisibleHud.IsActive = true;
            // These subscriptions are registered with disposer so they are tied to this opening of
            // the window.
            disposer.Add(Context.Game.Tie(PlayerStorage.ITEMS_UPDATE_EVENT, () => UpdatePetFoodWidget()));
            disposer.Add(Context.Game.Tie<PlayerPet, DynamicArray<GameEntityTransfer>>(PetInfoEvents.PET_FEEDED_BY_SNACK, PetFeededBySnackHandler));
            disposer.Add(Context.Game.Tie<AvailablePet>(AvailablePet.PET_UPDATED, PetReadyHandler));
            PetInfoEvents.SHOW_PET.Emit(petData);
            
            UpdateData();
            if (isLevelup)
            {
                LevelupPet();
                view.StartLevelupAnimation();
            }

            // A pet missing from the available list (IndexOf returns -1) switches to Single mode,
            // which hides the paging arrows on later UpdateData calls.
            if (viewMode == PetInfoMode.Multiple) {
                index = PetsService.Mono.AvailablePets.IndexOf(petData);
                if (index == -1) {
                    viewMode = PetInfoMode.Single;
                }
            }

            // A player level-up or an opening level-up window closes this window.
            disposer.Add(Context.Game.Tie<Player>(Player.LEVEL_UP, delegate (Player player)
            {
                CloseHandler();
            }));
            disposer.Add(Context.Game.Tie(LevelUpUIEvents.OPENED, () => CloseHandler()));
        }

        private void LockGameQueue()
        {
            // Guard that keeps at most one queue placeholder per opening.
            if (queueObject != null) {
                return;
            }
            // Placeholder with priority -1 and a no-op Func. It holds the window queue until
            // OnClosed completes it.
            queueObject = new GameQueueObject
            {
                Priority = -1,
                Context = WindowService.PetInfoWindow,
                Func = ((GameQueueObject x) => { })
            };
            WindowSystem.Mono.Queue.Enqueue(queueObject);
        }

        private void PetReadyHandler(AvailablePet pet)
        {
            // Reference equality refreshes only for the exact pet instance being shown.
            if(!object.ReferenceEquals(pet, petData))
                return;
            UpdateData();
        }
        
        private void PetFeededBySnackHandler(PlayerPet pet, DynamicArray<GameEntityTransfer> rewards)
        {
            var flyService = WindowService.FlyResources;
            // Flies each non-XP reward from the centre of the pet icon to its HUD destination; XP
            // rewards are skipped.
            foreach (var reward in rewards) {
                var item = reward.item;
                if (item.entity == GameEntity.XP) {
                    continue;
                }
                var destenation = WindowService.PlayerPropertiesHUD.GetDestenationPoint(item.entity);
                flyService.Burst(item, view._.Icon.rectTransform.CenterPoint(), destenation);
            }
            // Rewards fly for any fed pet, but the view refreshes only when the event's pet is the
            // one shown.
            if (!object.ReferenceEquals(PlayerPet, pet)) {
                return;
            }
            UpdateData();
        }

        private void LevelupAnimationComplete()
        {
            // Clearing the flag after the animation lets UpdateData show the post-level-up state.
            isLevelup = false;
            UpdateData();
        }

        private void LevelupPet()
        {
            GameService.ActivePlayerService.LevelupPet(PlayerPet);
        }

        private void AddPetFeedingHandler()
        {
            WindowService.BuyPetFoodWindow.Open().ToFront();
        }

        private void GoToGetCarvingsHandler()
        {
            CloseHandler();
            WindowService.PetJournalWindow.SetTab(PetJournalTabs.Offers).Open().ToFront();
        }

        private void RushPetFeadingHandler()
        {
            // Without a building nothing happens. Otherwise the coin price to force the building's
            // contract is charged through an Exchange, and on success the contract is boosted and
            // the view refreshed.
            var building = PlayerPet.GetBuilding(GameService.ActivePlayer);
            if (building != null) {
                
                var coinsCount = building.Contract.GetCoinsPriceToForce();
                var costs = new GameEntityCount(GameEntity.Coins, coinsCount);
                var deal = Deal.PriceOnly(costs);
                new Exchange<PlayerContract>().Context(building.Contract).
                Deal(deal).Success(contract => {
                    ContractService.BoostContract(contract);
                    UpdateData();
                }).ResolveNew();
            }
        }

        public void FeedPetHandler()
        {
            // Re-emits the command with the current PlayerPet for listeners to handle.
            PetInfoEvents.FEED_PET_BY_PET_SNACK.Emit(PlayerPet);
        }

        private void CloseHandler()
        {
            // FINISH_PET_SHOW is emitted before Close, so listeners run while the window is still
            // open.
            PetInfoEvents.FINISH_PET_SHOW.Emit(); 
            this.Close();
        }

        protected override void OnClosed()
        {
            base.OnClosed();
            notVisibleHud.IsActive = false;
            // Resets state so the next opening starts with no pet, no level-up and Multiple mode.
            isLevelup = false;
            petData = null;
            playerPet = null;
            // Completing the placeholder frees the window queue that LockGameQueue locked.
            queueObject.TryComplete();
            queueObject = null;
            viewMode = PetInfoMode.Multiple;
        }
        #endregion

        #region Others

        private void UpdateData()
        {
            // With no pet to show, the window closes.
            if (petData == null)
            {
                CloseHandler();
            }
            UpdatePetFoodWidget();
            // Passes the raw playerPet field rather than the derived property, so the view may get
            // null here.
            view.SetPet(petData, playerPet);
            view._.RightArrow.SetVisible(viewMode == PetInfoMode.Multiple);
            view._.LeftArrow.SetVisible(viewMode == PetInfoMode.Multiple);
        }

        private void UpdatePetFoodWidget()
        {
            var item = GameConstants.PET_FOOD;
            // Pairs the pet food entity with the amount currently held, for the feeding widget.
            var petFoodCount = new GameEntityCount(GameConstants.PET_FOOD, item.HaveCount());
            view.UpdatePetFeeding(petFoodCount);
        }

        public void OnBackTouched()
        {
            CloseHandler();
        }
        #endregion

        #region Automation

        protected override Brineria.Automation.IUnitAction ResolveAutomationBody(Brineria.Automation.IAutomationActor actor)
        {
            // Automation drives this window by clicking its close button.
            return new Brineria.Game.Automation.ConcreteButtonClick().UseButton(view._.CloseButton.GameObject);
        }

        #endregion
    }
}

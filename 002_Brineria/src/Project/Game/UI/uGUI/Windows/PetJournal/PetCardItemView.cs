/*
 * Renders one pet card in the pet journal and turns each user action into a PetCardsEvents event
 * carrying the card's AvailablePet. SetData resolves the journal state and fills the name, icon
 * and rarity backs. UpdateData then chooses the single active button for that state, and
 * UpdateActiveWidgets shows that button plus the widgets the state needs. The state and
 * activeButton fields carry the result between these steps and into the click handler. LateUpdate
 * rewrites the offer and challenge countdown text every frame, and ReleaseResources clears sprites
 * and resets the state.
 */
using System;
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using UIComponents = Brineria.Game.UI.uGUI.UIComponents;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Elements;
using BRARIMEX;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.UI;

namespace Project.Game.UI.uGUI.Windows.PetJournal
{
    using Controllers = Brineria.Game.UI.uGUI.Controllers;
    using Elements = Brineria.Game.UI.uGUI.Elements;
    using Symbols = Brineria.Game.UI.Symbols;

    public class PetCardItemView : UIComponents.ItemRenderer<AvailablePet,PetCardItemView.Links>, IStaticRenderer
    {
        /// <summary>
        /// Only the Offer, Find, Available and NeedToPlace branches of UpdateData assign this. In
        /// the Challenge state it keeps its earlier value.
        /// </summary>
        protected Symbols.AnimatedButton activeButton;
        protected PetJournalStates state;
        protected Elements.StringHintData hintData;
        
        /// <summary>
        /// SetData fills both flags, and only UpdateSeekState reads them, in the Find state.
        /// </summary>
        protected bool hasOffer;
        protected bool hasChallenge;
        
        /// <summary>
        /// Sets captions that do not depend on the pet; per-pet text is set in SetData.
        /// </summary>
        public void RenderStatic()
        {
            //Label Buttons
            @_.BuyButton.CoinPrice.Label.SetText(GameLang.PET_JOURNAL_BUY_BUTTON);
            @_.ExchangeButton.Label.SetText(GameLang.PET_JOURNAL_EXCHANGE_BUTTON);
            @_.PlaceButton.Label.SetText(GameLang.PET_JOURNAL_PLACE_BUTTON);
            @_.FindPetButton.Label.SetText(GameLang.PET_JOURNAL_FIND_BUTTON);
            @_.GetCarvingsButton.Label.SetText(GameLang.PET_JOURNAL_GET_CARVINGS_BUTTON);
            @_.OfferStateLinks.OfferLabel.SetText(GameLang.PET_JOURNAL_LIMITED_TIME_OFFER);
            @_.KakamoraState.OfferLabel.SetText(GameLang.KAKAMORA_GACHA_NAME_01);
            @_.OceanFestState.OfferLabel.SetText(GameLang.OCEANFEST);
            
            @_.GoToOfferButton.Label.SetText(GameLang.ACHIEVEMENTS_UI_WIDGET_CLAIM_BUTTON);
            @_.GoToChallengeButton.Label.SetText(GameLang.PET_INFO_FIND_CHALLENGE);
        }


        protected override void OnInitialize()
        {
            base.OnInitialize();
            //Subscribe Actions
            @_.ExchangeButton.SubscribeClick(() => PetCardsEvents.PET_EXCHANGE.Emit(Data, Dispatcher));
            @_.FindPetButton.SubscribeClick(() => PetCardsEvents.PET_FIND.Emit(Data, Dispatcher));
            @_.BuyButton.SubscribeClick(() => PetCardsEvents.PET_BUY_OFFER.Emit(Data, Dispatcher));
            @_.GetCarvingsButton.SubscribeClick(() => PetCardsEvents.PET_GET_CARVINGS.Emit(Data, Dispatcher));
            @_.PlaceButton.SubscribeClick(() => PetCardsEvents.PET_PLACE.Emit(Data, Dispatcher));
            @_.InfoButton.SubscribeClick(() => PetCardsEvents.PET_INFO.Emit(Data, Dispatcher));
            @_.GoToOfferButton.SubscribeClick(() => PetCardsEvents.PET_SHOW_OFFER.Emit(Data, Dispatcher));
            @_.GoToChallengeButton.SubscribeClick(() => PetCardsEvents.CHALLENGE.Emit(Data, Dispatcher));

            EventListener.EventRoute = EventRouting.Bubble;
            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick,
                                   source => CardClickedHandler());
            // Hover shows and hides the hint by emitting string-named dispatcher events targeted
            // at this view.
            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerEnter,
                                   source => Dispatcher.Emit(new HintEvent {target = this}, "ShowHint"));
            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerExit,
                                   source => Dispatcher.Emit(new HintEvent {target = this}, "HideHint"));

            @_.Animator.TryInitialize();
            
            var hintable = Controllers.HintManager.Mono;
            // The hint is registered once, with a live value that reads hintData when displayed,
            // so SetData only has to replace that field.
            hintable.RegisterHint(this, Controllers.HintManager.StringHint, BRARIMEX.LiveValue.Create(() => hintData),
                                  null, @_.Icon.TryRectTransform());
        }
        
        /// <summary>
        /// A tap on the card body mirrors the state's main action: Challenge opens the challenge,
        /// Offer opens the offer, and every other state opens pet info.
        /// </summary>
        private void CardClickedHandler()
        {
            switch (state)
            {
                case PetJournalStates.Challenge:
                    PetCardsEvents.CHALLENGE.Emit(Data, Dispatcher);
                    break;
                case PetJournalStates.Offer:
                    PetCardsEvents.PET_SHOW_OFFER.Emit(Data, Dispatcher);
                    break;
                default:
                    PetCardsEvents.PET_INFO.Emit(Data, Dispatcher);
                    break;
            }
        }

        public override void SetData(AvailablePet data)
        {
            base.SetData(data);
            
            // Both lookups use the pet from the data just stored by base.SetData. In
            // UpdateSeekState an offer takes priority over a challenge.
            hasOffer = PetsService.Mono.GetAvailablePetData(Data.pet, false, false, true) != null;
            hasChallenge = PetsService.Mono.GetAvailablePetData(Data.pet, false, true, false) != null;
            
            // The state must be assigned before UpdateData and UpdateActiveWidgets, which read the
            // field.
            state = data.ResolveState();
            var playerPet = data.GetPlayerPet();
            var petEntity = data.pet;

            var label = petEntity.Localize();
            var rarity = petEntity.rarity;
            
            @_.Label.SetText(label);
            @_.OfferStateLinks.Label.SetText(label);
            
            GameResources.NextOverrideSprite(@_.Icon, petEntity.LargeIcon);
            //Update UI
            
            @_.ElementBacks.UpdateNature(rarity);
            @_.InfoButtonBacks.UpdateNature(rarity);
            
            // UpdateData picks activeButton before UpdateActiveWidgets uses it for visibility.
            // Swapping the two calls would show the button chosen for the previous data.
            UpdateData(playerPet);
            UpdateActiveWidgets();
            
            // Assigned last; the live value registered in OnInitialize picks it up the next time
            // the hint is shown.
            hintData = new Elements.StringHintData() { description = petEntity.Buff.Localize()}; 
        }

        /// <summary>
        /// Each button is visible only when it is activeButton, so at most one of the seven shows.
        /// The animator plays "exchange-ready" when Exchange or Place is active, for example for a
        /// NeedToPlace pet, and "idle" otherwise.
        /// </summary>
        private void UpdateActiveWidgets()
        {
            @_.FindPetButton.SetVisible(activeButton == @_.FindPetButton);
            @_.ExchangeButton.SetVisible(activeButton == @_.ExchangeButton);
            @_.GetCarvingsButton.SetVisible(activeButton == @_.GetCarvingsButton);
            @_.GoToOfferButton.SetVisible(activeButton == @_.GoToOfferButton);
            @_.GoToChallengeButton.SetVisible(activeButton == @_.GoToChallengeButton);
            var animatorState = activeButton == @_.ExchangeButton || activeButton == @_.PlaceButton
                ? "exchange-ready"
                : "idle";
            @_.Animator.Play(animatorState);
            @_.PlaceButton.SetVisible(activeButton == @_.PlaceButton);
            @_.BuyButton.SetVisible(activeButton == @_.BuyButton);
            
            // The proficiency bar shows only in Available and the carvings bar only in Find.
            @_.PetProgress.SetVisible(state == PetJournalStates.Available);
            @_.CarvingsProgress.SetVisible(state == PetJournalStates.Find);
            
            @_.OfferStateLinks.GameObject.Activate(state == PetJournalStates.Offer);
            
            @_.Label.Activate(state != PetJournalStates.Offer);

            @_.InfoButton.SetVisible(state == PetJournalStates.Available);
            
            // Find cards get the lock icon and the material effects on the icon and the rarity
            // backs.
            @_.LockIcon.SetVisible(state == PetJournalStates.Find);
            @_.BackEffect.TryEnable(state == PetJournalStates.Find);
            @_.IconEffect.TryEnable(state == PetJournalStates.Find);

            // Challenge cards hide the regular layout and show a challenge panel instead.
            @_.RegularItem.Activate(state != PetJournalStates.Challenge);
            
            // The state check comes first, so Data.challange is read only for Challenge cards. A
            // challenge type other than Kakamora or OceanFest shows neither panel.
            var isKakamora = state == PetJournalStates.Challenge && Data.challange.Type == ChallengeType.Kakamora;
            var isOceanFest = state == PetJournalStates.Challenge && Data.challange.Type == ChallengeType.OceanFest;
            
            @_.KakamoraState.SetVisible(isKakamora);
            @_.OceanFestState.SetVisible(isOceanFest);
        }

        /// <summary>
        /// Offer loads the offer price into the buy button, Find delegates to UpdateSeekState,
        /// Available shows proficiency and NeedToPlace shows Place. Challenge fills the matching
        /// challenge panel and sets no button.
        /// </summary>
        private void UpdateData(PlayerPet playerPet)
        {
            switch (state)
            {
                case PetJournalStates.Offer:
                    activeButton = @_.BuyButton;
                    @_.BuyButton.LoadByOffer(Data.offer);
                    break;
                
                case PetJournalStates.Find:
                    UpdateSeekState();
                    break;
                
                case PetJournalStates.Available:
                    activeButton = @_.FindPetButton;
                    @_.PetProgress.UpdateData(playerPet.Proficiency);
                    break;

                case PetJournalStates.NeedToPlace:
                    activeButton = @_.PlaceButton;
                    break;
                
                case PetJournalStates.Challenge:
                {
                    // This local holds the challenge panel, not the journal state. It is null when
                    // the challenge is missing or of another type, and then the panel is left
                    // untouched.
                    var state = GetState();
                    if (state == null)
                    {
                        return;
                    }
                    
                    state.Label.SetText(Data.pet.Localize());
                    GameResources.NextOverrideSprite(state.Icon, Data.pet.LargeIcon);
                    break;
                }
            }
        }

        /// <summary>
        /// Maps the data's challenge type to its panel and returns null for missing data, a missing
        /// challenge or other types. It does not check state, so LateUpdate also uses it to find
        /// which timer text to update.
        /// </summary>
        private OfferStateLinks GetState()
        {
            if (Data == null)
            {
                return null;
            }
            
            if (Data.challange == null)
            {
                return null;
            }
            
            switch (Data.challange.Type)
            {
                case ChallengeType.Kakamora:
                    return @_.KakamoraState;
                
                case ChallengeType.OceanFest:
                    return @_.OceanFestState;
                
                default:
                    return null;
            }
        }
        
        /// <summary>
        /// Refreshes the carvings bar before reading enoughCarvings, which that call sets. Button
        /// priority is offer, then challenge, then Exchange if all carvings are held, else Get
        /// Carvings. For example, with no offer, no challenge and a complete collection, the card
        /// shows Exchange.
        /// </summary>
        private void UpdateSeekState()
        {
            @_.CarvingsProgress.UpateData(Data.collection);
            
            if (hasOffer)
            {
                activeButton = @_.GoToOfferButton;
            }
            else if (hasChallenge)
            {
                activeButton = @_.GoToChallengeButton;
            }
            else
            {
                activeButton = @_.CarvingsProgress.enoughCarvings ? @_.ExchangeButton : @_.GetCarvingsButton;
            }
        }

        /// <summary>
        /// Runs every frame while data is set and rewrites the countdown texts. Offer timers use
        /// the full time format on the offer panel. Challenge timers use the short format on the
        /// panel GetState returns.
        /// </summary>
        protected void LateUpdate()
        {
            if (Data == null)
            {
                return;
            }

            if (Data.offer != null && Data.offer.CooldownTimer != null)
            {
                var timeLeft = Data.offer.CooldownTimer.TimeLeft;
                var textTimer = TextService.Formatters.GetFullTime(timeLeft);
                @_.OfferStateLinks.Value.SetText(textTimer);
            }

            var state = GetState();
            // A non-null panel means Data.challange was non-null, because GetState checks it.
            if (state != null)
            {
                var timeLeft = Data.challange.Timer.TimeLeft;
                var textTimer = TextService.Formatters.GetShortFullTime(timeLeft);
                state.Value.SetText(textTimer);
            }
        }

        /// <summary>
        /// Clears both icon sprites and the buy button's item, resets the state to None, and hides
        /// any open hint for this view.
        /// </summary>
        public override void ReleaseResources()
        {
            base.ReleaseResources();
            GameResources.ClearSprite(@_.Icon);
            GameResources.ClearSprite(@_.CarvingsProgress.Icon);
            @_.BuyButton.Item.ReleaseResources();
            state = PetJournalStates.None;
            Dispatcher.Emit(new HintEvent {target = this}, "HideHint");
        }

        /// <summary>
        /// CarvingsProgress resolves the "find-progress" key. InfoButton and InfoButtonBacks share
        /// "info-button", and Icon and IconEffect share "icon", each pair resolved as two different
        /// types.
        /// </summary>
        public class Links : UILinksStore
        {
            public ImageQuick Icon
            {
                get { return GetComponentByObject<ImageQuick>("icon"); }
            }

            public IUIText Label
            {
                get { return RequireCacheByObject<IUIText>("label", UIFactory.GetTextFunc); }
            }

            public RarityBacks ElementBacks
            {
                get { return RequireLinks<RarityBacks>("element-backs"); }
            }

            public CarvingsProgressBar CarvingsProgress
            {
                get { return RequireLinks<CarvingsProgressBar>("find-progress"); }
            }

            public ProficiencyProgressBar PetProgress
            {
                get { return RequireLinks<ProficiencyProgressBar>("pet-progress"); }
            }

            public OfferPriceButton BuyButton
            {
                get { return RequireLinks<OfferPriceButton>("buy-button"); }
            }

            public Symbols.AnimatedButton FindPetButton
            {
                get { return RequireLinks<Symbols.AnimatedButton>("find-pet-button"); }
            }

            public Symbols.AnimatedButton GetCarvingsButton
            {
                get { return RequireLinks<Symbols.AnimatedButton>("get-carvings-button"); }
            }

            public Symbols.AnimatedButton ExchangeButton
            {
                get { return RequireLinks<Symbols.AnimatedButton>("exchange-button"); }
            }

            public Symbols.AnimatedButton PlaceButton
            {
                get { return RequireLinks<Symbols.AnimatedButton>("place-button"); }
            }


            public Symbols.AnimatedButton GoToOfferButton
            {
                get { return RequireLinks<Symbols.AnimatedButton>("go-to-offer-button"); }
            }

            public Symbols.AnimatedButton GoToChallengeButton
            {
                get { return RequireLinks<Symbols.AnimatedButton>("go-to-challenge-button"); }
            }

            public ImageQuick LockIcon
            {
                get { return GetComponentByObject<ImageQuick>("lock-icon"); }
            }

            public Symbols.AnimatedButton InfoButton
            {
                get { return RequireLinks<Symbols.AnimatedButton>("info-button"); }
            }

            public RarityBacks InfoButtonBacks
            {
                get { return RequireLinks<RarityBacks>("info-button"); }
            }

            public OfferStateLinks OfferStateLinks
            {
                get { return RequireLinks<OfferStateLinks>("offer-state"); }
            }

            public uGUIMaterialImageEffect IconEffect
            {
                get { return RequireComponentByObject<uGUIMaterialImageEffect>("icon"); }
            }

            public uGUIMaterialImageEffect BackEffect
            {
                get {  return RequireComponentByObject<uGUIMaterialImageEffect>("element-backs"); }
            }

            public OfferStateLinks KakamoraState
            {
                get { return RequireLinks<OfferStateLinks>("kakamora-pirates"); }
            }

            public OfferStateLinks OceanFestState
            {
                get { return RequireLinks<OfferStateLinks>("ocean-fest"); }
            }

            public GameObject RegularItem
            {
                get { return this["regular-item"]; }
            }
            
            public Animator Animator
            {
                get { return RequireComponentByObject<Animator>("animator"); }
            }
        }
    }

    /// <summary>
    /// Shows the background matching the pet rarity and hides the other two. A value outside these
    /// three would hide all three.
    /// </summary>
    public class RarityBacks : UILinksStore
    {
        public GameObject Common
        {
            get { return this["common"]; }
        }

        public GameObject Rare
        {
            get { return this["rare"]; }
        }

        public GameObject Special
        {
            get { return this["special"]; }
        }

        public void UpdateNature(PetRariry petRarity)
        {
            Common.Activate(petRarity == PetRariry.Common);
            Rare.Activate(petRarity == PetRariry.Rare);
            Special.Activate(petRarity == PetRariry.Special);
        }
    }

    /// <summary>
    /// ButtonLinks with an extra caption. It serves the offer panel and the Kakamora and OceanFest
    /// challenge panels, whose inherited Label, Icon and Value receive the pet name, the pet icon
    /// and the countdown.
    /// </summary>
    public class OfferStateLinks : Symbols.ButtonLinks
    {
        public IUIText OfferLabel
        {
            get { return RequireCacheByObject<IUIText>("offer-label", UIFactory.GetTextFunc); }
        }
    }
}

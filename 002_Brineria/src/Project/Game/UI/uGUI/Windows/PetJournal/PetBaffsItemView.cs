/*
 * Renders one pet as a buff card whose visuals change with the journal state that the pet data
 * resolves to. SetData stores that state first, then fills the name, buff description and icon,
 * and toggles the state-dependent elements. It then fills either the proficiency level and buff
 * marks (Available) or the carvings progress (other states except NeedToPlace, when a collection
 * exists). A click on the card emits PET_INFO through the view's dispatcher in every state but
 * Challenge. Links and RewardLinks resolve the prefab's child objects by key.
 */
using Brineria.Game;
using Brineria.Game.UI.uGUI;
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
    using Symbols = Brineria.Game.UI.Symbols;

    public class PetBaffsItemView : UIComponents.ItemRenderer<AvailablePet, PetBaffsItemView.Links>
    {
        /// <summary>
        /// SetData caches this so the click handler, which fires later, sees the state of the data
        /// last shown.
        /// </summary>
        protected PetJournalStates state;

        protected override void OnInitialize()
        {
            base.OnInitialize();
            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick,
                                   source => CardClickedHandler());
        }

        private void CardClickedHandler()
        {
            // Challenge cards ignore clicks here, and every other state opens pet info.
            if (state != PetJournalStates.Challenge)
            {
                PetCardsEvents.PET_INFO.Emit(Data, Dispatcher);
            }
        }
        
        public override void SetData(AvailablePet data)
        {
            base.SetData(data);
            // The state must be set before ActivateStatesElements runs, because that method reads
            // this field and not the argument.
            state = data.ResolveState();
            var petEntity = data.pet;
            var playerPet = data.GetPlayerPet();

            UpdateCommonData(petEntity);
            ActivateStatesElements();

            switch (state)
            {
                case PetJournalStates.Available:
                    UpdatePlayerPetData(playerPet, petEntity);
                    break;
                case PetJournalStates.NeedToPlace:
                    break;
                // Covers every remaining state. A pet with no collection keeps only the plain
                // label, which matches ActivateStatesElements hiding the bar in that case.
                default:
                {
                    if (Data.collection != null)
                    {
                        @_.FindProgress.UpateData(Data.collection);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Both the plain label and the progress bar's label get the pet name, because the state
        /// decides which of the two is visible.
        /// </summary>
        private void UpdateCommonData(PetEntity petEntity)
        {
            @_.Label.SetText(petEntity.Localize());
            @_.FindProgress.Label.SetText(petEntity.Localize());
            @_.DescriptonText.SetText(TextService.GetText(petEntity.BuffName));
            GameResources.NextOverrideSprite(@_.MainReward.Icon, petEntity);
        }

        /// <summary>
        /// Available and NeedToPlace count as available and get the available backgrounds. All
        /// other states get the find backgrounds and the icon material effect. The level badge and
        /// buff marks appear only in Available.
        /// </summary>
        private void ActivateStatesElements()
        {
            var isAvailable = state == PetJournalStates.Available || state == PetJournalStates.NeedToPlace;
            @_.BuffMasteringConstDataGroup.SetVisible(state == PetJournalStates.Available);

            // Exactly one of the label and the progress bar shows. A Find-state pet with a
            // collection hides the label and shows the bar; without a collection it shows the
            // label.
            @_.Label.Activate(isAvailable || Data.collection == null);
            @_.FindProgress.SetVisible(!isAvailable && Data.collection != null);
            @_.MainReward.Level.SetVisible(state == PetJournalStates.Available);
            @_.MainReward.MainRewardEffect.Enabled = !isAvailable;
            @_.MainReward.AvailableBack.Activate(isAvailable);
            @_.MainReward.NotAvailableBack.Activate(!isAvailable);
            @_.AvailableBack.Activate(isAvailable);
            @_.FindBack.Activate(!isAvailable);
        }

        /// <summary>
        /// Writes the proficiency level into the reward badge and passes the current buff level and
        /// the total buff count to the marks group, for example buff level 2 of 4 buffs.
        /// </summary>
        private void UpdatePlayerPetData(PlayerPet playerPet, PetEntity petEntity)
        {
            var proficiency = playerPet.Proficiency;
            var level = proficiency.Level;

            @_.MainReward.Level.Value.SetText(TextService.Formatters.Numeric(level));

            var currentBuffLevel = playerPet.GetBuffLevel();
            @_.BuffMasteringConstDataGroup.SetData(currentBuffLevel, petEntity.buffs.Count);
        }
        
        /// <summary>
        /// Hides the connector decoration, and nothing in this class activates it again.
        /// </summary>
        public void HideDecor()
        {
            @_.ConnectionDecor.Activate(false);
        }
        
        /// <summary>
        /// Each property resolves its child object by key on every access. Text labels go through
        /// RequireCacheByObject with the text factory.
        /// </summary>
        public class Links : UILinksStore
        {
            public IUIText Label
            {
                get { return RequireCacheByObject<IUIText>("label", UIFactory.GetTextFunc); }
            }

            public GameObject AvailableBack
            {
                get { return this["available-back"]; }
            }

            public GameObject FindBack
            {
                get { return this["find-back"]; }
            }

            public RewardLinks MainReward
            {
                get { return RequireLinks<RewardLinks>("main-reward"); }
            }

            public CarvingsProgressBar FindProgress
            {
                get { return RequireLinks<CarvingsProgressBar>("find-progress"); }
            }

            public MarksProgressDataGroup BuffMasteringConstDataGroup
            {
                get { return RequireView<MarksProgressDataGroup>("buff-mastering-data-group"); }
            }

            public IUIText DescriptonText
            {
                get { return RequireCacheByObject<IUIText>("descripton-text", UIFactory.GetTextFunc); }
            }

            public GameObject ConnectionDecor
            {
                get { return this["connection-decor"]; }
            }
        }

        public class RewardLinks : UILinksStore
        {
            public ImageQuick Icon
            {
                get { return GetComponentByObject<ImageQuick>("icon"); }
            }

            public GameObject NotAvailableBack
            {
                get { return this["unavailable-back"]; }
            }

            public GameObject AvailableBack
            {
                get { return this["available-back"]; }
            }

            public Symbols.ButtonLinks Level
            {
                get { return RequireLinks<Symbols.ButtonLinks>("level"); }
            }

            /// <summary>
            /// Uses the same "icon" object as Icon, resolved as the material effect that
            /// ActivateStatesElements enables for pets that are not available.
            /// </summary>
            public uGUIMaterialEffect MainRewardEffect
            {
                get { return RequireComponentByObject<uGUIMaterialEffect>("icon"); }
            }
        }
    }
}

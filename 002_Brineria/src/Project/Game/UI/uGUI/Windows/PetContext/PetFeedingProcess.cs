/*
 * Panel shown while a pet rests after feeding: it displays time left and progress of the
 * building's contract and a rush button. SetData stores the building and refreshes at once;
 * LateUpdate then refreshes every frame. Clicks on the rush button are forwarded through
 * onSpeedup.
 */
using Brineria.Game;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.Windows.TimeControl;
using Brineria.MVCS;
using Brineria.UI;
using Project.Game.UI.uGUI.Elements;
using Project.Game.UI.uGUI.Windows.PetJournal;
using UnityEngine;

namespace Project.Game.UI.uGUI.Windows.PetContext
{
    public class PetFeedingProcess : View<PetFeedingProcess.Links>, IStaticRenderer, IPetFeedingElement
    {
        public class Links : UILinksStore
        {
            public IUIText TitleTxt { get { return RequireCacheByObject<IUIText>("title-txt", UIFactory.GetTextFunc); } }
            public PetInfo.RushButton NowBtn { get { return RequireLinks<PetInfo.RushButton>("now-btn"); } }
            public FilledProgressBar ProgressBar { get { return RequireLinks<FilledProgressBar>("progress-bar"); } }
        }

        protected PlayerBuilding construction;

        public void RenderStatic()
        {
            _.TitleTxt.SetText(GameLang.PET_FEEDING_RESTING_PET);
            _.NowBtn.RushText.SetText(GameLang.PET_INFO_FEEDING_BUTTON_RUSH);
            // Rush text and label both get the same localized string.
            _.NowBtn.Label.SetText(GameLang.PET_INFO_FEEDING_BUTTON_RUSH);
        }

        /// <summary>
        /// Dispatched on each click of the rush button.
        /// </summary>
        public readonly Signal onSpeedup = new Signal();

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(_, gameObject);
            _.NowBtn.SubscribeClick(onSpeedup.Dispatch);
        }

        public void SetData(PlayerBuilding building, PlayerPet pet)
        {
            construction = building;

            // Refreshes immediately so the first shown frame already has data.
            LateUpdate();
        }

        protected void LateUpdate()
        {
            // With no building, no contract, or a complete contract, the last shown values stay
            // unchanged.
            if (construction == null || !construction.HasContract()) return;

            var contract = construction.Contract;
            if (!contract.IsComplete())
            {
                UpdateSpeedupData(contract);
            }
        }

        private void UpdateSpeedupData(PlayerContract contract)
        {
            _.NowBtn.UpdateData(contract);
            // Cast to int drops fractions: 90.7 seconds left shows as 90.
            var time = (int)contract.view.ViewTimeLeft().TotalSeconds;
            _.ProgressBar.Value.SetText(TextService.Formatters.GetFullTime(time));
            _.ProgressBar.SetNormalizedProgress(contract.GetProgress());
        }
    }
}

/*
 * Inventory panel of the pet feeding window: shows the pet's title and proficiency, and fills a
 * group of feed item views from the building's contract jobs. Item view dispatchers are linked to
 * this view's dispatcher. When the current intent task targets one of the shown jobs, it takes the
 * shared tutorial finger and animates it from that item's icon to the drop target given by
 * SetDropTarget. It closes the finger again only if it owns it.
 */
using Brineria.Game;
using Brineria.Game.Jobs;
using Brineria.Game.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI;
using Brineria.Game.UI.uGUI.UIComponents;
using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
using Brineria.MVCS;
using Brineria.ResourceSystem;
using Brineria.UI;
using Project.Game.UI.uGUI.Windows.PetJournal;
using BRARIMEX;
using BRARIMEX.Collections;
using UnityEngine;
using UnityEngine.UI;
using Brineria.Game.UI.uGUI.Controllers;

namespace Project.Game.UI.uGUI.Windows.PetContext
{
    public class PetFeedingInventory : View<PetFeedingInventory.Links>, IPetFeedingElement
    {
        public class Links : UILinksStore
        {
            public IUIText TitleTxt { get { return RequireCacheByObject<IUIText>("title-txt", UIFactory.GetTextFunc); } }
            public PetFeedItemDataGroup FeedItems { get { return RequireView<PetFeedItemDataGroup>("feed-items"); } }
            public ProficiencyProgressBar FilledProgressBar { get { return RequireLinks<ProficiencyProgressBar>("filled-progress-bar"); } }
            public ButtonLinks Level { get { return RequireLinks<ButtonLinks>("level"); } }
            public AnimatedButton Info { get { return RequireLinks<AnimatedButton>("info"); } }
        }

        protected PetEntity petEntity;
        protected uGUITutorialFinger finger;

        protected FunctionValue<Vector2> dropTarget;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            _.Info.SubscribeClick(InfoClickHandler);
            // Links each new item view's dispatcher to this view's Dispatcher.
            _.FeedItems.RegisterItemViewHandler += item => item.Dispatcher.Subscribe().To(Dispatcher);
        }

        private void InfoClickHandler()
        {
            var petData = PetsService.Mono.GetAvailablePetData(petEntity, true, true, true);
            if (petData != null)
            {
                PetCardsEvents.PET_INFO.Emit(petData, Dispatcher);
            }
        }

        public void SetData(PlayerBuilding construction, PlayerPet playerPet)
        {
            petEntity = construction.Building.GetPet();
            _.TitleTxt.SetText(petEntity.Localize());
            _.FilledProgressBar.UpdateData(playerPet.Proficiency);

            // The array is disposed at the end of the using block, so the group is filled inside
            // it.
            using (var jobs = DynamicArray<JobEntity>.Lazy.Get())
            {
                construction.Building.GetContractJobs(jobs);
                _.FeedItems.SetData(jobs);
            }

            _.FeedItems.EachActiveView(item => item.Appear());

            // When no matching task item exists, a finger this view opened earlier is closed.
            if (!TryMakeAssist())
            {
                CleanAssist();
            }
        }

        public bool TryMakeAssist()
        {
            var task = IntentService.Task;
            if (task == null) return false;

            var taskObjective = task.Objective as JobObjective;
            if (taskObjective == null) return false;

            var firstView = taskObjective.Entity.AsJob();
            // Null when the objective's entity is not a job; the item view is then looked up by
            // this job.
            if (firstView == null) return false;

            var view = _.FeedItems.GetViewBy(firstView);
            if (view != null)
            {
                Assist(view);
                return true;
            }
            return false;
        }

        private void Assist(PetFeedItemView view)
        {
            finger = uGUIRegistry.Get<uGUITutorialFinger>();
            if (finger == null) return;
            // Leaves a finger already owned by any owner, including this view, untouched.
            if (finger.owner != null) return;

            finger.owner = this;
            finger.SetRotation(0f);
            finger.SetFinger(FingerType.Tap);
            finger.SetupGhostResource(view.iconSpriteRef.Value);
            finger.moveMotion.from.UseLive(view.iconPositionRef);
            // Finger end point; valid only after SetDropTarget was called.
            finger.moveMotion.to.UseLive(dropTarget);
            finger.Open();
        }

        public void CleanAssist()
        {
            if (finger != null
                && Equals(finger.owner))
            {
                finger.owner = null;
                finger.Close();
            }
        }

        public override void ReleaseResources()
        {
            base.ReleaseResources();

            _.FeedItems.ReleaseResources();
            CleanAssist();
        }

        public void SetDropTarget(FunctionValue<Vector2> target)
        {
            dropTarget = target;
        }

    }
}

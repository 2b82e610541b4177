/*
 * Runs the reputation levelup window: opening hides the HUD and paints the model into the view,
 * the view's claim button dispatches onComplete, and the handler levels up the profession only
 * once the progress animation has nearly finished. SetRelatedProf has to load a profession into
 * the model before the window is painted, because painting reads the model's profession. An
 * animation event named showed triggers the tutorial hint, but only when the last repaint happened
 * during the primary tutorial.
 */
using Brineria.Automation;
using Brineria.Game.Controllers;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.UI;
using Brineria.UI.uGUI;
using Project.Game.UI.uGUI.Controllers;
using Project.Game.UI.uGUI.Windows.HUD;
using BRARIMEX;

namespace Brineria.Game.UI.uGUI.Windows.Levelup
{
    public class ReputationLevelupUI : UIMediator<ReputationLevelupUIView>, IBackTouchReceiver
    {
        protected readonly ReputationLevelupViewModel model = new ReputationLevelupViewModel();

        /// <summary>
        /// Switched on in OnOpened and off in OnClosed, together with the HUD element mask.
        /// </summary>
        protected Tickets.Ticket.Lazy notVisibleHud = GameTickets.NotVisibleHUD.GetLazy();

        protected AnimationEventReceiver animationEvent;
        /// <summary>
        /// Set by OnRepaint during the primary tutorial and read when the showed animation event
        /// fires; cleared on close so it cannot carry into a later opening.
        /// </summary>
        protected bool needTotutorialAssist;

        public ReputationLevelupUI()
        {

        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            view.onComplete.Add(CompleteLevelupHandler);
            animationEvent = gameObject.GetComponentInChildren<AnimationEventReceiver>();
            if (animationEvent != null)
            {
                animationEvent.Subscribe("showed").Done(ProcessAnimationDone);
            }
        }

        protected override void OnOpened()
        {
            base.OnOpened();
            notVisibleHud.IsActive = true;
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.None);

            OnRepaint();

        }

        protected override void OnClosed()
        {
            base.OnClosed();
            notVisibleHud.IsActive = false;
            WindowService.PlayerPropertiesHUD.UpdateEnabledElements(HudElements.All);
            needTotutorialAssist = false;
            
        }

        private void ProcessAnimationDone()
        {
            if(needTotutorialAssist) {
                view.SetTutorialAssist();
            }
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            view.SetupLevelData(model);
            if (GameService.IsPrimaryTutorial())
            {
                needTotutorialAssist = true;
            }
        }

        private void CompleteLevelupHandler()
        {
            // Clicks before the progress value passes 0.9 are ignored, so the claim and back
            // button do nothing while the bar is still filling.
            if (view.IsAnimationComplete)
            {
                model.LevelupProf();
                view.ShowResourceAnimations();
                this.Close(true);
            }
        }

        public void SetRelatedProf(PlayerProf prof)
        {
            model.Initialize(prof);
            SetDirty();
        }

        public void OnBackTouched()
        {
            CompleteLevelupHandler();
        }

        protected override IUnitAction ResolveAutomationBody(IAutomationActor actor)
        {
            return windowUnit.concreteButtonClick.UseButton(view.@_.ClaimRewardButton.GameObject);
        }

        protected override void OnLostFocus(FocusScope scope)
        {
            base.OnLostFocus(scope);
            this.Close(true);
        }
    }
}

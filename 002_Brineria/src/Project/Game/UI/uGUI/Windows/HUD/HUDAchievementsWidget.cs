/*
 * Runs the achievements button on the HUD. A badge shows how many achievements are not yet
 * collected and is refreshed when one is done or collected. The button is also an automation unit,
 * available only while the current task asks to open the achievements window; resolving it clicks
 * the badge's game object.
 */
using System;
using Brineria.Automation;
using Brineria.Game;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI.Windows.Achievements;
using Brineria.MVCS;

using Brineria.UI;
using BRARIMEX.ServiceLocation;

namespace Project.Game.UI.uGUI.Windows.HUD
{
    public class HUDAchievementsWidget : AnimatedButton, IAutomationUnit, IAutomationBehavior
    {
        #region IAutomationUnit implementation

        bool IAutomationUnit.IsAvailable
        {
            get { return IsAutomationAvailable(); }
        }

        bool IAutomationBehavior.IsAvailable
        {
            get { return IsAutomationAvailable(); }
        }

        public ButtonLinks CountWidget
        {
            get { return RequireLinks< ButtonLinks > ("count-widget"); }
        }

        #endregion

        public override void Initialize()
        {
            base.Initialize();
            // The view model must be fetched before UpdateCounter, which reads it.
            model = BRARIMEX.ServiceLocation.ServiceLocatorExtensions.Get<AchievementsViewModel>(Context.Game);
            Context.Game.Tie<QuestData>( AchievementEvent.ACHIEVEMENT_DONE, AchievementCompleteHandler );
            Context.Game.Tie<QuestData>( AchievementEvent.ACHIEVEMENT_COLLECT, AchievementCompleteHandler );

            UpdateCounter();

            AutomationSystem.SubmitUnit( this, 1 );
        }

        protected AchievementsViewModel model;

        private void AchievementCompleteHandler( QuestData quest )
        {
            UpdateCounter();
        }

        /// <summary>
        /// A count of 0 hides the badge; e.g. 3 shows the badge with 3 run through the numeric
        /// formatter.
        /// </summary>
        private void UpdateCounter()
        {
            var notCollected = model.GetNotCollectedAchievements();
            var hasAchieves = notCollected > 0;
            CountWidget.SetVisible( hasAchieves );

            if ( hasAchieves )
            {
                CountWidget.Value.SetText( Brineria.Game.TextService.Formatters.Numeric( notCollected ) );
            }
        }

        #region IAutomationActor implementation
        /// <summary>
        /// The click is executed right away and the action is returned afterwards.
        /// </summary>
        public IUnitAction Resolve( IAutomationActor actor )
        {
            var action = new Brineria.Game.Automation.ConcreteButtonClick();
            action.UseButton( CountWidget.GameObject ).Execute( actor );
            return action;
        }

        public IAutomationBehavior Behavior {
            get {
                return this; 
            }

        }

        #endregion

        /// <summary>
        /// True only when there is a task whose objective is a UIObjective with the OpenWindow
        /// action and a value equal to the Achievements layout type as an int.
        /// </summary>
        bool IsAutomationAvailable()
        {
            var task = IntentService.Task;

            if ( task == null ) { return false; }
            var o = task.Objective as UIObjective;
            var openWindow = UIAction.OpenWindow;

            var openAchievements = (int)Brineria.Game.UI.ConstructionInfoLayout.LayoutType.Achievements;

        
            bool check0 = (o != null)
                          && ( o.Action == openWindow )
                          && ( o.value == openAchievements );

            if ( !check0 )
            {
                return false;
            }


            return true;
        }


    }
}

/*
 * Drives a HUD widget that shows one player profession's level, its XP fill and a level-up prompt;
 * clicking the widget asks for that profession to level up. SetupTarget fills in the visuals and
 * stores the profession in currentProf, which the click handler later sends in
 * ProfEvent.TRY_LEVEL_UP, so a click only targets a profession after SetupTarget has run.
 * MakeAssist points the shared tutorial finger at the widget and routes the finger's click into
 * the same handler. CleanAssist releases the finger, but only while this widget still owns it. The
 * widget also registers itself with the automation system, which reads IsAvailable and calls
 * Resolve.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Brineria.Automation;
using Brineria.Game.Automation;
using Brineria.Game.Commands;
using Brineria.MVCS;
using Brineria.Game.UI.uGUI.Controllers;
using Brineria.Game.UI.uGUI.Windows.WorldMap;
using Brineria.Motion;
using Brineria.ResourceSystem;
using Brineria.UI;
using Project.Game.UI.uGUI.Windows.HUD.CharWidgets;
using BRARIMEX;
using BRARIMEX.Utility;


namespace Brineria.Game.UI.uGUI.Windows.HUD
{
    public class CharReputationWidget : View<CharReputationWidget.Links>, IAutomationUnit, IAutomationBehavior, ICharWidget
    {
        public class Links : UILinksStore
        {
            public ImageQuick Slider => GetComponentByObject<ImageQuick>("SLIDER");
            public ImageQuick Icon => GetComponentByObject<ImageQuick>("VALUE-ICON");
            public IUIText LevelupText => RequireCacheByObject<IUIText>("levelup-text", UIFactory.GetTextFunc);
            public IUIText LevelValue => RequireCacheByObject<IUIText>("level-value", UIFactory.GetTextFunc);
            public uGUIColorBurnMotion ColorMotion => RequireComponent<uGUIColorBurnMotion>();
            public Animator Animator => GetComponentByObject<Animator>("animator");
        }

        protected PlayerProf currentProf;
        protected uGUITutorialFinger finger;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // Pointer clicks on the widget and clicks on the tutorial finger (set in MakeAssist)
            // both end in WidgetClickedHandler.
            EventListener.AddEvent(EventTriggerType.PointerClick, evt => WidgetClickedHandler());

            UICreationTools.SetupButtonWithColorBurn(GameObject);
            UICreationTools.SetupColorBurnBlink(links.ColorMotion, false);
            links.ColorMotion.Continue();
            links.Animator.TryInitialize();

            // Registration lets the automation system query IsAvailable and call Resolve on this
            // widget.
            AutomationSystem.SubmitUnit(this);
        }
        private void WidgetClickedHandler()
        {
            // During the primary tutorial, clicks are ignored unless this widget currently holds a
            // finger, so only the guided click gets through.
            if (finger == null && GameService.ActivePlayer.Tutorial.IsPrimaryTutorial())
            {
                return;
            }
            
            // The finger is closed before the level-up request is sent. UPDATE then makes
            // CharWidgetController re-decide which widget is shown.
            CleanAssist();
            LevelupProf();

            CharWidgetsEvent.UPDATE.Emit();
        }
        private void LevelupProf()
        {
            ProfEvent.TRY_LEVEL_UP.Emit(currentProf);
        }

        public void SetupTarget(Brineria.Game.PlayerProf prof)
        {
            var profIcon = prof.Entity.GetProfCircleIcon();

            currentProf = prof;

            // A value of 1 or more means the XP needed for the next level is reached. For example,
            // 1.0 shows the level-up text and a full slider, while 0.4 hides the text and fills
            // 40%.
            var offsetXP = prof.Proficiency.NormalizeOffsetXP();
            
            var hasLevelup = offsetXP >= 1;
            links.LevelupText.gameObject.SetActive(hasLevelup);
            var currentLevel = prof.Proficiency.Level;
            if (hasLevelup)
            {
                // At or above MaxLevel the text reads the max-level message instead of the
                // level-up prompt.
                var isMaximumLevel = currentLevel >= prof.Proficiency.MaxLevel;
                var proficiencyChangedText = isMaximumLevel
                    ? TextService.Common.MaxLevel
                    : TextService.Common.RespectLevelup;
                links.LevelupText.SetText(proficiencyChangedText);
            }

            links.LevelValue.SetText(currentLevel.ToString());

            links.Slider.fillAmount = offsetXP;
            GameResources.NextOverrideSprite(links.Icon, profIcon);
        }

        public void MakeAssist()
        {
            StartBuildingCommand.CancelEditing(false);
            
            // A finger is fetched from uGUIRegistry only when none is held. If the registry yields
            // none, no assist is shown.
            if (!finger)
            {
                finger = uGUIRegistry.Get<uGUITutorialFinger>();
            }

            if (!finger)
            {
                return;
            }

            // The position is a function rather than a fixed value, so it yields the widget's
            // current screen-rect center and can follow layout changes.
            var fingerPositionIconTransorm = new FunctionValue<Vector2>(
                () => uGUITools.GetScreenRect(links.GameObject.RectTransform()).center
            );

            finger.SetFinger(FingerType.Pulse);
            finger.SetPosition(fingerPositionIconTransorm);
            // The finger field is set at this point, so the tutorial guard in WidgetClickedHandler
            // lets this click through.
            finger.onClick = WidgetClickedHandler;

            // CleanAssist and ContextWidgetHUD compare owner to decide whether they may close the
            // shared finger.
            finger.owner = this;
            finger.Open();
        }

        public void CleanAssist()
        {
            // When another object owns the finger, it is left open and this field is kept.
            if (finger == null || !Equals(finger.owner))
            {
                return;
            }

            finger.Close();
            finger = null;
        }

        public void SetupTarget(int playerProfId)
        {
            var player = GameService.ActivePlayer;
            var staff = player.Staff;
            var prof = staff.GetProf(playerProfId);

            SetupTarget(prof);
        }
        
        public Animator Animator => links.Animator;

        #region IAutomationUnit
        public bool IsAvailable
        {
            get
            {
                // Visibility is judged by the alpha of the first CanvasGroup in the children,
                // inactive ones included; an alpha of 0 makes the unit unavailable.
                var animator = gameObject.GetComponentInChildren<CanvasGroup>(true);
                var isVisible = animator.alpha > 0;
                if (!isVisible)
                {
                    return false;
                }
                
                // The scan returns true on reaching a static task whose CreatureObjective action
                // is ProfLevelUp. With no active quests the result is false.
                var quests = GameService.ActivePlayer.Quests.Active;
                foreach (var quest in quests)
                {
                    foreach (var questTask in quest.Tasks)
                    {
                        var task = questTask as StaticQuestTaskEntity;
                        if (task == null)
                        {
                            return false;
                        }

                        var objective = task.Objective as CreatureObjective;
                        if (objective != null && objective.Action == CreatureAction.ProfLevelUp)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public IAutomationBehavior Behavior => this;

        /// <summary>
        /// The click on the widget's object is executed at once, and the already executed action is
        /// returned.
        /// </summary>
        public IUnitAction Resolve(IAutomationActor actor)
        {
            var action = new ConcreteButtonClick();
            action.UseButton(links.GameObject).Execute(actor);
            return action;
        }
        #endregion

    }
}

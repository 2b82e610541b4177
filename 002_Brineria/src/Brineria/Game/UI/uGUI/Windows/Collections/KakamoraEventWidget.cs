/*
 * Runs the HUD event widget for the Kakamora challenge. It shows, hides and refreshes itself from
 * the active player's challenge state, and it can point the shared tutorial finger at itself.
 * OnInitialize hooks challenge messages and the assist request to ResolveState and
 * AssistWidgetHandler. ResolveState either clears the stored challenge and emits HIDE, or
 * refreshes the model, the completed-task count and the icon and emits SHOW. LateUpdate reads the
 * stored challenge every frame to write the time left. The finger is claimed through its owner
 * field, and CleanAssist checks that field before releasing it.
 */
namespace Brineria.Game.UI.uGUI.Windows.Collections
{
    using Brineria.Game.UI.Symbols;
    using Brineria.Game.UI.uGUI.Windows.WorldMap;
    using global::Brineria.MVCS;
    using global::Brineria.ResourceSystem;
    using global::Brineria.UI;
    using global::Brineria.UI.uGUI;
    using global::Project.Game.UI.uGUI.Windows.HUD.Events;
    using global::Project.Game.UI.uGUI.Windows.Kakamora;
    using global::BRARIMEX.ServiceLocation;
    using global::BRARIMEX.Utility;
    using UnityEngine;

    public class KakamoraEventWidget : View<KakamoraEventWidget.Links>, IStaticRenderer, IVisibilitySwitch, IEventWidget
    {
        /// <summary>
        /// Holds the challenge from the last accepted ResolveState. It is set back to null when the
        /// status is None, which stops LateUpdate from writing the timer.
        /// </summary>
        protected PlayerChallenge challange;
        protected KakamoraViewModel model;

        private uGUITutorialFinger finger;
        /// <summary>
        /// Wraps a lambda that reads the widget's screen-rect center when it is evaluated. It is
        /// created on the first assist and reused afterwards.
        /// </summary>
        private BRARIMEX.FunctionValue<Vector2> iconPositionRef;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            model = Context.Game.Get<KakamoraViewModel>();
            Context.Game.Subscribe<PlayerChallengeEvent>().To(ResolveState);
            Context.Game.Subscribe<PlayerChallenge>().To(ResolveState);
            // Assist requests carry a ChallengeType, and AssistWidgetHandler ignores every type
            // except Kakamora.
            Context.Game.Tie<ChallengeType>(global::Project.Game.UI.uGUI.Windows.HUD.Events.EventWidgetEvents.ASSIST_EVENT_WIDGET, AssistWidgetHandler);
            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, evt => OnWidgetClickHandler());
        }

        private void AssistWidgetHandler(ChallengeType challengeType)
        {
            if (challengeType == ChallengeType.Kakamora)
            {
                ResolveState();
                // Sibling index 0 puts the widget first among its siblings before the finger is
                // aimed at it.
                gameObject.RectTransform().SetSiblingIndex(0);
                MakeAssist();
            }
        }

        private void MakeAssist()
        {
            if (!finger)
            {
                finger = uGUIRegistry.Get<uGUITutorialFinger>();
            }

            // If no finger is registered, the assist stops here, before the widget starts
            // blinking.
            if (!finger)
            {
                return;
            }

            if (iconPositionRef == null) { iconPositionRef = new BRARIMEX.FunctionValue<UnityEngine.Vector2>(() => gameObject.RectTransform().GetScreenRect(true).center); }

            @_.SetBlinking(true);
            finger.SetFinger(FingerType.Pulse);
            finger.SetPosition(iconPositionRef);
            // Owner marks this widget as the one that opened the finger, and CleanAssist checks
            // it.
            finger.owner = this;
            finger.Open();
        }

        private void CleanAssist()
        {
            // Returns when no finger is held or when another widget owns it, so this widget never
            // closes another widget's assist.
            if (finger == null || !Equals(finger.owner))
            {
                return;
            }

            @_.SetBlinking(false);
            finger.Close();
            finger.owner = null;
            // Dropping the reference makes the next MakeAssist fetch the finger from the registry
            // again.
            finger = null;
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            CleanAssist();
        }

        public void ResolveState()
        {
            ResolveState(GameService.ActivePlayer.Challenges.Kakamora);
        }

        private void ResolveState(PlayerChallenge incomimgChallange)
        {
            // Null and non-Kakamora challenges leave both the widget and the stored challenge
            // unchanged.
            if (incomimgChallange == null)
            {
                return;
            }

            if (incomimgChallange.Type != ChallengeType.Kakamora)
            {
                return;
            }

            if (incomimgChallange.Status == PlayerChallengeStatus.None)
            {
                challange = null;
                GameResources.ClearSprite(@_.Icon);
                global::Project.Game.UI.uGUI.Windows.HUD.Events.EventWidgetEvents.HIDE.Emit(this, Dispatcher);
                return;
            }

            // The model is invalidated before UpdateCountWidget reads its tasks.
            model.Invalidate();
            UpdateCountWidget();
            challange = incomimgChallange;

            var prof = model?.KakamoraProf;
            if (prof != null)
            {
                GameResources.NextOverrideSprite(@_.Icon, prof.Entity.GetProfCircleIcon());
            }

            // SHOW is emitted only while the widget is not Active, so repeated updates do not
            // resend it.
            if (!Active)
            {
                global::Project.Game.UI.uGUI.Windows.HUD.Events.EventWidgetEvents.SHOW.Emit(this, Dispatcher);
                
            }
        }

        private void UpdateCountWidget()
        {
            // Counts completed tasks. For example, 3 tasks with 2 complete shows "2", and with
            // none complete the count widget is hidden.
            int count = 0;
            foreach (var task in model.tasks)
            {
                if (task.complete)
                {
                    count++;
                }
            }
            @_.CountWidget.Value.SetText(count.ToString());
            @_.CountWidget.SetVisible(count > 0);
        }

        public void RenderStatic()
        {
            @_.Label.SetText(TextService.KakamoraEventWindow.Title);
        }

        private void OnWidgetClickHandler()
        {
            // Closes any assist this widget owns, then focuses the Kakamora event window.
            CleanAssist();
            Project.Game.UI.uGUI.Windows.Kakamora.KakamoraEventWindow
                w = WindowService.KakamoraEventWindow;
            w.Focus(true);
        }

        protected void LateUpdate()
        {
            // The timer text is rewritten every frame as long as a challenge with a status other
            // than None is stored.
            if (challange != null && (challange.Status != PlayerChallengeStatus.None))
            {
                @_.Value.SetText(TextService.Formatters.GetTimeLeft(challange.Timer.TimeLeft,true));
            }
        }

        public class Links : AnimatedButton
        {
            /// <summary>
            /// The count badge is resolved by the "count-widget" key and filled by
            /// UpdateCountWidget.
            /// </summary>
            public ButtonLinks CountWidget => RequireLinks<ButtonLinks>("count-widget");
        }
    }
}

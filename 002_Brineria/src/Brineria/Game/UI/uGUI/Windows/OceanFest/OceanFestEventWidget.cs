/*
 * Runs the HUD event widget for the OceanFest challenge. It shows or hides itself from the active
 * player's challenge, lights an indicator when a trade can be made, and can point the shared
 * tutorial finger at itself. Eight PlayerChallengeEvent messages are tied to ResolveState, which
 * looks the challenge up by type among the active player's challenges. The result is stored in
 * challange, and LateUpdate reads that field every frame for the time-left text. The finger is
 * claimed through its owner field and released by CleanAssist on click or when the component is
 * disabled.
 */
namespace Brineria.Game.UI.uGUI.Windows.OceanFest
{
    using Brineria.Game.Jobs;
    using Brineria.Game.UI.Symbols;
    using Brineria.Game.UI.Windows.MauiChallenge;
    using Brineria.Game.UI.uGUI.Windows.ResourcesWindow;
    using global::Brineria.MVCS;
    using global::Brineria.UI;
    using global::Brineria.UI.uGUI;
    using global::Project.Game.UI.uGUI.Windows.HUD.Events;
    using global::Project.Game.UI.uGUI.Windows.OceanFest;
    using BRARIMEX.Utility;
    using UnityEngine;
    using EventWidgetEvents = global::Project.Game.UI.uGUI.Windows.HUD.Events.EventWidgetEvents;

    public class OceanFestEventWidget : View<OceanFestEventWidget.Links>, IStaticRenderer,
        IVisibilitySwitch, IEventWidget
    {
        /// <summary>
        /// Holds the challenge from the last ResolveState, or null when it is missing or its status
        /// is None.
        /// </summary>
        protected PlayerChallenge challange;

        private uGUITutorialFinger finger;
        private BRARIMEX.FunctionValue<Vector2> iconPositionRef;

        protected override void OnInitialize()
        {
            base.OnInitialize();

            Context.Game.Tie(PlayerChallengeEvent.INITIALIZED, ResolveState);
            Context.Game.Tie(PlayerChallengeEvent.STEP_START, ResolveState);
            Context.Game.Tie(PlayerChallengeEvent.TASK_TRADE_UPDATED, ResolveState);
            Context.Game.Tie(PlayerChallengeEvent.EXPIRE, ResolveState);
            Context.Game.Tie(PlayerChallengeEvent.STEP_STOP, ResolveState);
            Context.Game.Tie(PlayerChallengeEvent.DONE, ResolveState);
            Context.Game.Tie(PlayerChallengeEvent.START, ResolveState);
            Context.Game.Tie(PlayerChallengeEvent.COLLECT, ResolveState);
            // Only an OceanFest ChallengeType in the assist request brings up the finger here.
            Context.Game.Tie<ChallengeType>(Project.Game.UI.uGUI.Windows.HUD.Events.EventWidgetEvents.ASSIST_EVENT_WIDGET, AssistWidgetHandler);
            EventListener.AddEvent(UnityEngine.EventSystems.EventTriggerType.PointerClick, OnWidgetClickHandler);
        }

        private void AssistWidgetHandler(ChallengeType challengeType)
        {
            if (challengeType == ChallengeType.OceanFest)
            {
                ResolveState();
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

            if (!finger)
            {
                return;
            }

            // The lambda reads the current screen-rect center each time it is evaluated, and it is
            // built only once.
            if (iconPositionRef == null) { iconPositionRef = new global::BRARIMEX.FunctionValue<UnityEngine.Vector2>(() => gameObject.RectTransform().GetScreenRect(true).center); }

            // Blinking starts only once a finger has been found, so a missing finger leaves the
            // widget still.
            @_.SetBlinking(true);
            finger.SetFinger(FingerType.Pulse);
            finger.SetPosition(iconPositionRef);
            finger.owner = this;
            finger.Open();
        }

        private void CleanAssist()
        {
            // Skips the release when this widget holds no finger or the finger has another owner.
            if (finger == null || !Equals(finger.owner))
            {
                return;
            }

            @_.SetBlinking(false);
            finger.Close();
            finger.owner = null;
            finger = null;
        }

        /// <summary>
        /// Runs whenever the component is disabled, so a finger owned by this widget is closed at
        /// that point too.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            CleanAssist();
        }

        public void ResolveState()
        {
            ResolveState(ChallengeType.OceanFest);
        }

        private void ResolveState(ChallengeType type)
        {
            PlayerChallenge incomimgChallange = GameService.ActivePlayer.Challenges.GetChallenge(type);

            // A missing challenge and a status of None both hide the widget and switch the
            // indicator off.
            if ((incomimgChallange == null) || (incomimgChallange.Status == PlayerChallengeStatus.None))
            {
                challange = null;

                EventWidgetEvents.HIDE.Emit(this, Dispatcher);
                @_.Indicator.Activate(false);
            }
            else
            {
                challange = incomimgChallange;

                // SHOW goes out only while the widget is inactive, before the indicator is
                // updated.
                if (!Active)
                {
                    EventWidgetEvents.SHOW.Emit(this, Dispatcher);
                }

                // The indicator needs both conditions. For example, with a first price entry of 5
                // and 4 held it stays off, and with 5 held and CanTryExchange true it turns on.
                bool challengeCanTry = challange.CanTryExchange();
                JobEntity currentTrade = challange.GetCurrentTrade();
                // Only the first price entry of the current trade is compared with what the player
                // holds.
                var count = currentTrade.price[0];
                bool haveEnough = count.entity.HaveCount() >= count.count;
                @_.Indicator.Activate(challengeCanTry && haveEnough);
            }
        }

        public void RenderStatic()
        {
            @_.Label.SetText(TextService.OceanFest.WidgetTitle);
        }

        private void OnWidgetClickHandler(global::Brineria.UI.uGUI.uGUIEventListener obj)
        {
            // Closes an assist this widget owns, then focuses the OceanFest window.
            CleanAssist();
            OceanFestWindow w = WindowService.OceanFestWindow;
            w.Focus(true);
        }

        protected void LateUpdate()
        {
            // While a challenge with a status other than None is stored, the time left is
            // formatted every frame.
            if ((challange != null) && (challange.Status != PlayerChallengeStatus.None))
            {
                @_.Value.SetText(TextService.Formatters.GetTimeLeft(challange.Timer.TimeLeft,true));
            }
        }

        public class Links : AnimatedButton
        {
            #region Public Properties

            /// <summary>
            /// The indicator object is resolved by the "indicator" key, and ResolveState toggles
            /// it.
            /// </summary>
            public GameObject Indicator => this["indicator"];

            #endregion
        }
    }
}

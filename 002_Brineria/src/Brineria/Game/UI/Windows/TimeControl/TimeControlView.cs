/*
 * View for the time control window. It shows the current sun time, the local time of day, day and
 * night widgets, and a switch button that shows the cost of the shift. It keeps the last values it
 * was given, so clicking the switch can emit a buy-shift request for the opposite time of day on
 * its dispatcher. The owning window forwards that request to the game. The nested button shows
 * either a coin cost or a free "rush" look.
 */
using System;
using Brineria.MVCS;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI.Symbols;
using Brineria.ResourceSystem;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Brineria.Game.UI.Windows.TimeControl
{
    public class TimeControlView : View, IStaticRenderer
    {
        protected TimeSpan timeOfSun;
        protected TimeOfDay timeOfDay;

        /// <summary>
        /// Named child links are resolved lazily through these properties once InitLinks has bound
        /// the store to this object.
        /// </summary>
        public readonly Links _ = new Links();

        public class Links : UILinksStore
        {
            public GameObject Clickout { get { return this["clickout"]; } }
            
            public IUIText TitleText { get { return RequireCacheByObject<IUIText>("title-txt", UIFactory.GetTextFunc); } }
            public IUIText SubtitleText { get { return RequireCacheByObject<IUIText>("subtitle-txt", UIFactory.GetTextFunc); } }
            public IUIText TimeText { get { return RequireCacheByObject<IUIText>("time-txt", UIFactory.GetTextFunc); } }
            public RushButton Switch { get { return RequireLinks<RushButton>("switch-btn", null); } }
            public IUIText FooterText { get { return RequireCacheByObject<IUIText>("footer-txt", UIFactory.GetTextFunc); } }

            public UnityEngine.UI.Image Character { get { return GetComponentByObject<UnityEngine.UI.Image>("char-img"); } }

            public TimeControlWidgetView DayWidget { get { return RequireComponentByObject<TimeControlWidgetView>("day-widget", null); } }
            public TimeControlWidgetView NightWidget { get { return RequireComponentByObject<TimeControlWidgetView>("night-widget", null); } }
        }

        protected override void OnInitialize()
        {
            // Links are bound before base initialization and before any property below is read,
            // because every accessor looks up children in the bound store.
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();

            _.Switch.Events.TrySubscribe(EventTriggerType.PointerClick, OnSwitchTimeClick);

            // A click on the object returned by EventListener raises the close notification, which
            // the window's close handler receives.
            uGUIEventListener.Get(EventListener).TrySubscribe(EventTriggerType.PointerClick, x => NotifyClose());

            // Reapplies the stored fields, or their defaults if nothing was set yet, so the texts
            // and widgets match them right after initialization.
            SetTimeOfSun(timeOfSun);
            SetTimeOfDay(timeOfDay);
        }

        public void RenderStatic()
        {
            _.TitleText.SetText(GameLang.TIME_CONTROL_TITLE);
            _.FooterText.SetText(GameLang.TIME_CONTROL_FOOTER);
        }

        public void SetTimeOfDay(TimeOfDay value)
        {
            timeOfDay = value;
            _.SubtitleText.SetText(string.Format(GameLang.TIME_CONTROL_SUBTITLE, TimeOfDayName(value)));

            var dayWidget = _.DayWidget;
            // Each widget is optional: if the lookup gives no live object, that widget is skipped.
            if (dayWidget)
            {
                dayWidget.SetActiveState(value == TimeOfDay.Day);
                dayWidget.UpdateState();
            }

            var nightWidget = _.NightWidget;
            if (nightWidget)
            {
                nightWidget.SetActiveState(value == TimeOfDay.Night);
                nightWidget.UpdateState();
            }

            var switcher = _.Switch;
            
            // The button label names the opposite period, for example Day gives the
            // switch-to-night text. Any other value leaves it empty.
            switcher.Label.SetText(SwitchToText(value));
        }

        public void SetTimeOfSun(System.TimeSpan value)
        {
            timeOfSun = value;
            _.TimeText.SetText(TextService.Formatters.DayTime(value));
        }

        public void SetCost(GameEntityCount cost)
        {
            _.Switch.SetCoinsCost(cost.count);
            // The icon sprite comes from the cost entity only if it implements IHaveIcon;
            // otherwise the cast passes null.
            GameResources.NextOverrideSprite(_.Switch.Icon, cost.entity.AsObject() as IHaveIcon);
            _.Switch.Value.SetText(TextService.Formatters.Numeric(cost.count));
        }

        private void OnSwitchTimeClick(uGUIEventListener x)
        {
            var e = new TimeOfDayEvent();
            // The requested time is the opposite of the stored one: Day asks for Night and Night
            // asks for Day. Any other value emits nothing.
            switch (timeOfDay)
            {
                case TimeOfDay.Day: e.timeOfDay = TimeOfDay.Night; break;
                case TimeOfDay.Night: e.timeOfDay = TimeOfDay.Day; break;
                default: return;
            }
            TimeOfDayEvent.BUY_SHIFT.Emit(e, dispatcher);
        }

        private string TimeOfDayName(TimeOfDay now)
        {
            switch (now)
            {
                case TimeOfDay.Day: return GameLang.TIME_CONTROL_DAY_TIME;
                case TimeOfDay.Night: return GameLang.TIME_CONTROL_NIGHT_TIME;
            }
            // Values other than Day and Night fall back to the enum member's name.
            return now.ToString();
        }

        private string SwitchToText(TimeOfDay now)
        {
            switch (now)
            {
                case TimeOfDay.Day: return GameLang.TIME_CONTROL_SWITCH_TO_NIGHT;
                case TimeOfDay.Night: return GameLang.TIME_CONTROL_SWITCH_TO_DAY;
            }
            return string.Empty;
        }

        /// <summary>
        /// Switch button that changes between a free state and a coin-cost state. It can optionally
        /// swap two background objects as well.
        /// </summary>
        public class RushButton : AnimatedButton
        {
            protected bool isSwapBacksSupported;

            public GameObject FreeBack { get { return this["free-back"]; } }
            public GameObject CoinsBack { get { return this["coins-back"]; } }
            public IUIText RushText { get { return RequireCacheByObject<IUIText>("rush-label", UIFactory.GetTextFunc); } }

            public override void Initialize()
            {
                base.Initialize();

                // The backgrounds are swapped only when both objects exist. If only one is
                // present, neither is touched.
                isSwapBacksSupported = FreeBack && CoinsBack;
            }

            public void SetCoinsCost(int cost)
            {
                // A cost of exactly zero counts as free. For example, 0 hides the icon, value and
                // label, shows the rush text and the free background. A cost of 50 writes the
                // formatted 50, shows the icon and the coins background, and hides the rush text.
                var hasFree = cost == 0;
                if (!hasFree)
                {
                    Value.SetText(TextService.Formatters.Numeric(cost));
                }

                uGUITools.Activate(Icon, !hasFree);
                Value.Activate(!hasFree);
                Label.Activate(!hasFree);
                RushText.Activate(hasFree);

                if (isSwapBacksSupported)
                {
                    UnityTools.Activate(FreeBack, hasFree);
                    UnityTools.Activate(CoinsBack, !hasFree);
                }
            }
        }
    }
}

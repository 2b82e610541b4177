/*
 * Shows a day-time widget that displays the sun's clock and lets the user set the hour, the time
 * speed and whether the sun runs. The sliders write into the shared SunComponent instance, and
 * each LateUpdate writes the sun's values back into the sliders and the HH:MM label. The play
 * button's label is refreshed on repaint, which the toggle requests. Clicking the widget focuses
 * the time-control window.
 */
namespace Brineria.Game.UI.uGUI
{
    using Brineria.Game.UI.Symbols;
    using Brineria.Motion;
    using Brineria.UI;
    using Brineria.UI.uGUI;
    using BRARIMEX;
    using BRARIMEX.ServiceLocation;
    using BRARIMEX.Utility;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class uGUIDayTimeWidget : uGUIElement
    {
        /// <summary>
        /// Shared sun instance. Every handler and update here checks it for null, apart from the
        /// play toggle.
        /// </summary>
        public static SunComponent Sun { get { return SunComponent.Instance; } }

        /// <summary>
        /// Holds the default visibility motion when that motion is a uGUIFadeMotion; otherwise the
        /// cast leaves it null.
        /// </summary>
        public uGUIFadeMotion fadeMotion;
        
        public readonly Linker _ = new Linker();

        protected override void OnInitialize()
        {
            UILinks.InitLinks(_, gameObject);

            base.OnInitialize();

            var fade = _.ControlsFade;
            fade.Playback.Options.Duration(0.3f);

            // The controls fade works through a CanvasGroup and begins at position 0 of its
            // motion.
            fade.RequireComponent<CanvasGroup>();
            fade.FadeObject = uGUIFadeMotion.FadeType.CanvasGroup;
            fade.AdvanceTo(0);
            
            _.Widget.Events.TrySubscribe(EventTriggerType.PointerClick, OnWidgetClick);
            _.Time.Slider.TrySubscribe(OnTimeValueUpdate);
            _.Velocity.Slider.TrySubscribe(OnVelocityValueUpdate);
            _.Play.Toggle.TrySubscribe(OnPlayToggle);

            var sun = Sun;
            var time = _.Time.Slider;
            if (time)
            {
                // The slider range 0 to 24 matches the sun's hour value. Without a sun it starts
                // at noon.
                time.minValue = 0;
                time.maxValue = 24;
                time.value = sun ? sun.Now : 12;
            }

            var speed = _.Velocity.Slider;
            if (speed)
            {
                // The range becomes 0..10 before the speed is set, so the speed isn't clamped
                // to the slider's earlier range.
                speed.minValue = 0;
                speed.maxValue = 10;
                speed.value = sun ? sun.timeSpeed : 0;
            }

            // The label starts as "Stop" until the first repaint sets "Pause" or "Play" from the
            // sun's enabled state.
            _.Play.Label.SetText("Stop");
        }

        protected override Motion.MotionComponent CreateDefaultVisibilityMotion()
        {
            return fadeMotion = base.CreateDefaultVisibilityMotion() as uGUIFadeMotion;
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            _.Play.Label.SetText(UnityTools.GetEnabled(Sun) ? "Pause" : "Play");
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            var sun = Sun;

            if (sun == null)
                return;

            // The fractional hour is split into a clock. For example, 13.75 gives hours 13 and
            // minutes (0.75 * 60) = 45, shown as "13:45".
            var now = sun.Now;

            int hours = (int)now;
            int minutes = (int) (now % 1 * 60);

            _.Time.Slider.SetValue(sun.Now);
            _.Velocity.Slider.SetValue(sun.timeSpeed);
            _.Widget.Value.SetText(string.Format("{0:00}:{1:00}", hours, minutes));
        }

        private void OnPlayToggle(bool deactivate)
        {
            // A deactivation that arrives while this component is inactive or disabled is ignored,
            // so the sun keeps its state.
            if (deactivate && !isActiveAndEnabled)
                return;

            // The sun is enabled when the toggle is off and disabled when it is on. SetDirty then
            // triggers a repaint that updates the label.
            Sun.TryEnable(!deactivate);
            SetDirty();
        }

        private void OnWidgetClick(uGUIEventListener source)
        {
            WindowService.TimeControlUI.Focus();
        }

        private void OnTimeValueUpdate(float value)
        {
            if (Sun)
                Sun.Now = value;
        }

        private void OnVelocityValueUpdate(float value)
        {
            if (Sun)
                Sun.timeSpeed = value;
        }

        #region Nested type: Linker
        public class Linker : UILinksStore
        {
            public AnimatedButton Widget
            {
                get { return RequireLinks<AnimatedButton>("WIDGET"); }
            }

            /// <summary>
            /// Controls and ControlsFade read the same CONTROLS object, as a GameObject and as its
            /// required fade component.
            /// </summary>
            public GameObject Controls
            {
                get { return this["CONTROLS"]; }
            }

            public uGUIFadeMotion ControlsFade
            {
                get { return RequireComponentByObject<uGUIFadeMotion>("CONTROLS"); }
            }

            public SliderLinks Time
            {
                get { return RequireLinks<SliderLinks>("TIME"); }
            }

            public SliderLinks Velocity
            {
                get { return RequireLinks<SliderLinks>("VELOCITY"); }
            }

            public AnimatedButton Play
            {
                get { return RequireLinks<AnimatedButton>("PLAY"); }
            }
        }
        #endregion
    }
}

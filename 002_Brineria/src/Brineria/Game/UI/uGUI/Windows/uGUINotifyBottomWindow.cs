/*
 * Drives a bottom notification window with an icon, description text and one button labelled
 * "Nice!". Its visibility motion adds a slide up from below, by the height of ZONE_SIZE or else
 * the window's own rect, to its local position with a back ease. Each LateUpdate greys the button
 * when the confirm command can't run, and a click tries that command and closes the window on a
 * negative result. Disabling clears the view data.
 */
using BRARIMEX;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using BRARIMEX.Utility;
using BRARIMEX.Collections;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Motion;
using Brineria.Game.UI.Data;
using Brineria.Game.UI.Symbols;

namespace Brineria.Game.UI.uGUI.Windows
{
    public class uGUINotifyBottomWindow : uGUIWindow
    {
        public readonly Linker _ = new Linker();
        /// <summary>
        /// Holds the command that both the button state and the click handler look up by
        /// WindowTools.notify.confirmActionID.
        /// </summary>
        public readonly CommandContainer commands = new CommandContainer();

        public string InfoText
        {
            get { return Safely(this)._.Description.GetText(); }
            set { Safely(this)._.Description.SetText(value); }
        }

        protected override void OnInitialize()
        {
            // The window type and links are set before base initialization runs.
            windowType = WindowType.Context;
            _.InitLinks(gameObject);

            base.OnInitialize();

            _.Button.Events.TrySubscribe(EventTriggerType.PointerClick, OnButtonClick);
            _.Button.Label.SetText("Nice!");
        }

        protected override Motion.MotionComponent CreateDefaultVisibilityMotion()
        {
            // Keeps the base visibility motion but gives it the same 0.5 duration as the slide
            // added in InitializeVisibilityMotion.
            MotionComponent base_motion = base.CreateDefaultVisibilityMotion();

            base_motion.Playback.Options.Duration(0.5f);
            return base_motion;
        }

        protected override void InitializeVisibilityMotion()
        {
            base.InitializeVisibilityMotion();

            // Start point is straight below by the zone height: with a ZONE_SIZE 200 high, the
            // window moves from (0, -200, 0) to LocalPosition, overshooting slightly through the
            // 0.3 back ease.
            TransformMoveMotion motion = _.GameObject.RequireComponent<TransformMoveMotion>((x) => {

                x.from.UseConstant(new Vector3(
                    0f, -(_.ZoneSize ?? RectTransform).GetLocalSize().y, 0f
                ));
                x.to.UseConstant(LocalPosition);

                x.Playback.Ease.UseBackEase(
                    0.3f, 
                    EasingMode.EaseOut
                );

                x.Playback.Options.Duration(0.5f);
            });

            visibilityMotions.Add(motion);
            // Rewinds the slide so the window starts at its lowered position.
            motion.AdvanceTo(0f);
        }

        protected void UpdateDynamicValues()
        {
            _.Button.Style.SetState(
                (commands.CanExecute(WindowTools.notify.confirmActionID)) ? ColorState.NORMAL : ColorState.DISABLED
            );
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            UpdateDynamicValues();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Clearing the view data here means each showing needs fresh data.
            viewData.TryClear();
        }

        // [ EV ] Buttons

        private void OnButtonClick(uGUIEventListener source)
        {
            // A TryExecute result below zero closes the window; zero or above leaves it open.
            if(commands.TryExecute(WindowTools.notify.confirmActionID) < 0)
                this.Close();
        }

        // [ EV ] Classes

        public class Linker : uGUIElement.ElementLinker
        {
            public Image Icon
            {
                get { return GetComponentByObject<Image>("VALUE_ICON"); }
            }

            public Text Description
            {
                get { return GetComponentByObject<Text>("VALUE_TEXT"); }
            }

            public AnimatedButton Button
            {
                get { return RequireLinks<AnimatedButton>("BUTTON"); }
            }

            public RectTransform ZoneSize
            {
                get { return UnityTools.TryRectTransform(this["ZONE_SIZE"]); }
            }

            public override void Initialize()
            {
                base.Initialize();
                Button.RequireImageEffect = true;
            }
        }
    }
}

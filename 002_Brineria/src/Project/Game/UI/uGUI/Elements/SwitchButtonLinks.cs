/*
 * Button link set that switches between an enabled and a disabled look. Initialize must run before
 * SetEnabledViewState, since it fetches the color burn effect and motion from the GameObject.
 * SetEnabledViewState shows the matching child and enables the color burn pair only in the enabled
 * state. It also adds or removes the pointer click listener, which forwards to the one handler set
 * by SubscribeClick.
 */
using System;
using Brineria.Game.UI.Symbols;
using Brineria.Game.UI.uGUI;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Project.Game.UI.uGUI.Elements
{
    public class SwitchButtonLinks : AnimatedButton
    {
        protected uGUIMaterialColorBurnEffect colorBurn;
        protected uGUIColorBurnMotion colorBurnMotion;
        protected Action clickHandler;

        public GameObject Enabled
        {
            get { return this["enabled"]; }
        }

        public GameObject Disabled
        {
            get { return this["disabled"]; }
        }

        public bool IsEnabledState
        {
            get; private set;
        }

        public override void Initialize()
        {
            base.Initialize();

            colorBurn = GameObject.GetComponent<uGUIMaterialColorBurnEffect>();
            colorBurnMotion = GameObject.GetComponent<uGUIColorBurnMotion>();
        }

        public void SetEnabledViewState(bool enabled)
        {
            IsEnabledState = enabled;
            Enabled.Activate(enabled);
            Disabled.Activate(!enabled);
            colorBurn.enabled = enabled;
            // The motion follows the effect's enabled state.
            colorBurnMotion.enabled = colorBurn.enabled;

            if (enabled)
            {
                Events.AddEvent(EventTriggerType.PointerClick, ClickHandler);
            }
            else
            {
                Events.RemoveEvent(EventTriggerType.PointerClick, ClickHandler);
            }
        }

        void ClickHandler(uGUIEventListener source)
        {
            if (clickHandler != null)
            {
                clickHandler();
            }
        }

        public void SubscribeClick(Action handler)
        {
            // Replaces any earlier handler rather than adding to it.
            clickHandler = handler;
        }
    }
}

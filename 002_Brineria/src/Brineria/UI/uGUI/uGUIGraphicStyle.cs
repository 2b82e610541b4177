/*
 * Drives a Graphic's color from a ColorStyleScriptable, looked up by the current state and event
 * strings. SetState and SetEvent raise a dirty flag only when the value changes. The next
 * LateUpdate resolves the target color and starts the timeline, and each following frame lerps the
 * color with the easing until the timeline stops advancing. Outside play mode the target color is
 * applied at once. OnEnable sets the color directly, without a tween.
 */
using Brineria.Motion;
using BRARIMEX.Extensions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Brineria.UI.uGUI
{
    public class uGUIGraphicStyle : UIBehaviour, IStyleComponent
    {
        [SerializeField]
        protected ColorStyleScriptable colorStyle;

        protected bool isDirty;

        protected Graphic graphic;
        protected uGUIEventListener eventListener;

        protected IComplexColorStyle style;

        public Timeline timeline = new Timeline
        {
            Duration = 0.2f,
        };

        public UniversalEase easing = new UniversalEase
        {
            EaseMode = EasingMode.EaseInOut,
            EaseType = EaseType.Linear
        };

        /// <summary>
        /// Both start at normal, which is what OnEnable uses for the first color.
        /// </summary>
        protected string activeStateType = ColorState.NORMAL;
        protected string activeEventType = ColorEvent.NORMAL;

        protected Color fromColor = Color.white;
        protected Color toColor = Color.white;

        public uGUIEventListener EventListener
        {
            get
            {
                if (eventListener)
                    return eventListener;

                eventListener = uGUIEventListener.Get(this.gameObject);
                return eventListener;
            }
        }

        public IComplexColorStyle Style
        {
            get
            {
                // A style assigned through code takes priority over the serialized one when both
                // exist.
                return style ?? colorStyle;
            }

            set
            {
                //Current implementation only support scriptable colorstyle.
                //To support any IColorStyle we need to invert conditional.
                if (value is ColorStyleScriptable)
                    colorStyle = value as ColorStyleScriptable;
                else
                    style = value;
            }
        }

        public string ActiveState
        {
            get
            {
                return activeStateType;
            }
        }

        public void SetState(string styleState)
        {
            // Equal strings return early, so repeating the same state does not restart the tween.
            if (activeStateType == styleState)
                return;

            activeStateType = styleState;
            SetDirty();
        }

        public void SetEvent(string uiStyleEvent)
        {
            if (activeEventType == uiStyleEvent)
                return;

            activeEventType = uiStyleEvent;
            SetDirty();
        }

        public void SetDirty()
        {
            isDirty = true;
        }

        #region States

        protected override void OnEnable()
        {
            base.OnEnable();

            if (graphic == null)
                graphic = GetComponent<Graphic>();

            // When the style has no color for this state and event, the graphic keeps its current
            // color.
            if (graphic != null)
                graphic.color = ColorStyleExtensions.GetColorOrNormal(colorStyle, ResolveColorStateType(), ResolveColorEventType()) ?? graphic.color;
        }

        protected virtual void LateUpdate()
        {
            // Dirty work runs first so that a new target starts animating in the same frame.
            if (isDirty)
                UpdateDirty();

            // While the timeline reports no advance, nothing is written and the last color stays
            // in place.
            if (!timeline.Advance(Time.deltaTime))
                return;

            graphic.color = Color.Lerp(fromColor, toColor, timeline.Evaluate(easing));
        }

        protected void UpdateDirty()
        {
            // Returning before isDirty is cleared means the update is retried every frame until
            // both a style and a Graphic exist.
            if (colorStyle == null)
                return;

            if (graphic == null)
                graphic = GetComponent<Graphic>();

            if (graphic == null)
                return;

            // Tweening from the current color means a change that interrupts a running tween
            // continues from the visible color, with no jump.
            fromColor = graphic.color;
            toColor = ColorStyleExtensions.GetColorOrNormal(colorStyle, ResolveColorStateType(), ResolveColorEventType()) ?? fromColor;
            if (Application.isPlaying)
                timeline.Play();
            else
                graphic.color = toColor;

            isDirty = false;
        }

        protected string ResolveColorStateType()
        {
            return activeStateType;
        }

        protected string ResolveColorEventType()
        {
            return activeEventType;
        }
        #endregion
    }
}

/*
 * Base for context buttons that slide from one layout to another. AnimateSwitch sets up two
 * tweens: the current layout leaves to the right and the next one enters from the left. LateUpdate
 * moves both with the same eased progress from the changeTime timeline. When the timeline stops
 * playing, the OnLayoutSwitchComplete hook runs for subclasses.
 */
using Brineria.Game.UI.Symbols;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Brineria.Game.UI.uGUI.Elements
{
    /// <summary>
    /// Базовый элемент пользовательского интерфейса, для контекстных кнопок.
    /// </summary>
    public class uGUIContextButtonBase : uGUIElement
    {
        #region Variables

        public Text actionText;

        /// <summary>
        /// One-second timeline whose progress is shaped by the BackEase below.
        /// </summary>
        public Timeline changeTime = new Timeline() {
            Duration = 1f
        };
        public BackEase changeEase = new BackEase() {
            Amplitude = 0.5f
        };

        protected RectTween nowTween = new RectTween();
        protected RectTween nextTween = new RectTween();

        #endregion

        #region Event's Methods

        /// <summary>
        /// Обновляет анимацию смены лэйаута.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();

            // Nothing moves in frames where the timeline does not advance.
            if (!changeTime.Advance(Time.deltaTime))
                return;
            
            // Both tweens share this eased value, so the two layouts move in step; a back ease can
            // push t outside 0..1 and cause a brief overshoot.
            float t = changeEase.Ease((float)changeTime.Normalized);

            nextTween.Lerp(t);
            nowTween.Lerp(t);

            if (!changeTime.IsPlaying)
            {
                OnLayoutSwitchComplete();
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Анимирует смену с лэйаута, на следующий.
        /// </summary>
        /// <param name="now">To.</param>
        /// <param name="next">From.</param>
        protected void AnimateSwitch(RectTransform now, RectTransform next)
        {
            nowTween.Clear();
            nowTween.transform = now;
            if (now != null)
            {
                nowTween.from = now.localPosition;
                // Example: a layout 200 wide slides from its current position to (200, 0, 0), one
                // width to the right.
                nowTween.to = new Vector3(now.rect.size.x, 0, 0);
            }

            nextTween.Clear();
            nextTween.transform = next;

            if (next != null)
            {
                next.gameObject.SetActive(true);
                // The next layout is activated first, then enters from one width to the left, for
                // example from (-200, 0, 0) to the origin.
                nextTween.from = new Vector3(-next.rect.size.x, 0, 0);
                nextTween.to = Vector3.zero;
            }
        }

        protected virtual void OnLayoutSwitchComplete()
        {
        }

        #endregion

        #region Nested Classes

        [SerializeField]
        public class RectTween
        {
            public RectTransform transform;
            public Vector3 from;
            public Vector3 to;

            public void Lerp(float t)
            {
                // A null target, left by Clear or by a null argument, is skipped.
                if (transform)
                {
                    transform.localPosition = Tween.Lerp(from, to, t);
                }
            }

            public void Clear()
            {
                transform = null;
                from = to = Vector3.zero;
            }
        }

        #endregion
    }
}

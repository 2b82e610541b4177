/*
 * Drives a tutorial finger marker on a canvas. A looping timeline of 0.3 is advanced every
 * LateUpdate, and each step sets transparency from a 0-to-1 fade curve and places the marker at
 * the screen point given by moveMotion. The Links store keeps one child per FingerType and shows
 * only the chosen one; pulse variants play their own animator and turn the fade off. Callers set a
 * position, choose a finger and may attach onClick, which is cleared again on disable. A ghost
 * copy of an image can be shown on the resource image and is removed on hide.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Brineria.Game.UI.Symbols;
using Brineria.Motion;
using Brineria.UI;
using Brineria.UI.uGUI;
using BRARIMEX;
using BRARIMEX.Utility;

namespace Brineria.Game.UI.uGUI
{
    public class uGUITutorialFinger : uGUIElement
    {
        #region fields
        public CurveEase fadeCurve;
        public readonly MotionValue<float> fadeMotion;
        public CurveEase moveCurve;
        public Timeline timeline;
        /// <summary>
        /// Cleared in OnDisable together with onClick.
        /// </summary>
        public object owner;
        public Action onClick;
        public readonly Links _ = new Links();

        public MotionValue<Vector2> moveMotion { get; set; }

        #endregion

        public class Links : UILinksStore
        {
            #region fields

            /// <summary>
            /// Filled by Initialize; SetFinger accepts only the five types added there, and any
            /// other type throws KeyNotFoundException.
            /// </summary>
            protected Dictionary<FingerType, RectTransform> fingersByType = new Dictionary<FingerType, RectTransform>();

            /// <summary>
            /// False while a pulse finger runs its own animation; UpdateMotion then fixes
            /// Transparency at 0.
            /// </summary>
            public bool useFadeMotion = true;

            #endregion

            #region private methods

            protected static readonly FingerType[] animatedFingers = new[]
            {
                FingerType.Pulse,
                FingerType.PulseSmall
            };

            public ImageQuick Resource { get { return GetComponentByObject<ImageQuick>("resource"); } }

            public RectTransform Current { get; protected set; }

            #endregion

            #region public methods


            public void SetFinger(FingerType type)
            {
                // Hides the previous finger before showing the target, so only one finger is
                // active.
                UnityTools.Activate(Current.TryGameObject(), false);
                var target = fingersByType[type];
                UnityTools.Activate(target.gameObject, true);
                Current = target;
                useFadeMotion = true;
                // Pulse and PulseSmall play the "pluse" animator state and switch the fade off.
                if (Array.IndexOf(animatedFingers, type) != -1)
                {
                    var animator = target.GetComponent<Animator>();
                    animator.TryInitialize();
                    animator.TryPlay("pluse");
                    useFadeMotion = false;
                }
            }

            public override void Initialize()
            {
                base.Initialize();
                AddFinger(FingerType.Arrow, "arrow");
                AddFinger(FingerType.Pulse, "pulse");
                AddFinger(FingerType.PulseSmall, "pulse-small");
                AddFinger(FingerType.Pointer, "pointer");
                AddFinger(FingerType.Tap, "tap");

                // Pointer is the starting finger, and the resource image starts hidden.
                SetFinger(FingerType.Pointer);
                Resource.Activate(false);
            }

            #endregion

            private void AddFinger(FingerType type, string key)
            {
                var obj = this[key];
                obj.Activate(false);
                // Dictionary.Add throws on a repeated type, so each type may be added only once.
                fingersByType.Add(type, obj.RectTransform());
            }
        }

        public enum MotionPhase : byte
        {
            FadeIn = 1,
            Move = 2,
            FadeOut = 3
        }

        #region ctor

        protected uGUITutorialFinger()
        {
            // The timeline and curves are built only when still null; the fade runs from 0 to 1
            // along the timeline.
            if (timeline == null)
            {
                timeline = new Timeline()
                {
                    Duration = 0.3f,
                    PlayStyle = PlayStyle.Loop,
                };
            }

            if (fadeCurve == null) fadeCurve = new CurveEase();

            fadeMotion = new MotionValue<float>()
            {
                easing = fadeCurve,
            };

            fadeMotion.from.UseConstant(0f);
            fadeMotion.to.UseConstant(1f);

            if (moveCurve == null) moveCurve = new CurveEase();
            moveMotion = new MotionValue<Vector2>()
            {
                easing = moveCurve
            };
        }

        #endregion ctor

        #region visibility

        protected override void SetVisible(bool value)
        {
            if (!value)
            {
                // Hiding drops the ghost sprite and its image before the base hides the element.
                this._.Resource.overrideSprite = null;

                this._.Resource.Activate(false);
            }
            base.SetVisible(value);
        }

        public void SetupGhostResource(Image asset)
        {
            _.Resource.overrideSprite = asset.overrideSprite;
            // Copies the source image's current rect size as well as its sprite.
            _.Resource.rectTransform.SetSizeWithCurrentAnchors(asset.rectTransform.rect.size);
            _.Resource.Activate(true);
        }

        public void SetScreenPosition(Vector3 position)
        {
            // Screen coordinates are converted to canvas space before placing.
            position = Canvas.ScreenToCanvasPosition(position);
            RectTransform.SetPosition(position);
        }

        public Vector3 GetScreenPosition()
        {
            return Canvas.GetScreenPosition(RectTransform, true);
        }

        #endregion


        #region events

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);
            CanFade = true;
            AddEvent(EventTriggerType.PointerClick, ClickHandler);
        }

        private void ClickHandler(uGUIElement obj)
        {
            if (onClick != null)
                onClick();
        }

        #endregion events

        #region methods

        public void SetRotation(float zRotation)
        {
            // Initialize is called first so the links are bound before Current is read.
            Initialize();
            if (_.Current != null)
                _.Current.eulerAngles = new Vector3(0, 0, zRotation);
        }

        public void SetFinger(FingerType type)
        {
            _.SetFinger(type);
        }

        public void SetPosition(ILiveValue<Vector2> pos)
        {
            // Using the same live value for both ends keeps the finger on one point that may
            // itself move, with no travel between two points.
            moveMotion.from.UseLive(pos);
            moveMotion.to.UseLive(pos);
        }

        #endregion

        #region MotionComponent

        public override void AnimateVisibility(bool setVisible)
        {
            // Visibility changes at once without a motion, since no default visibility motion is
            // created.
            SetVisible(setVisible);
        }

        protected override MotionComponent CreateDefaultVisibilityMotion()
        {
            return null;
        }

        #endregion

        #region update motion

        protected override void Start()
        {
            base.Start();
            timeline.Play();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Transparency = 1;

            // Each enable restarts the loop from its beginning with Transparency 1.
            timeline.Normalized = 0;
            timeline.Play(true);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            owner = null;
            onClick = null;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            UpdateMotion();
        }

        protected void UpdateMotion()
        {
            // Nothing updates on frames where Advance returns false.
            if (!timeline.Advance(Time.deltaTime)) return;

            if (_.useFadeMotion)
                Transparency = 1f - fadeMotion.Evaluate(timeline);
            else
                Transparency = 0f;

            var pos = moveMotion.Evaluate(timeline);

            SetScreenPosition(pos);
        }

        [ContextMenu("Randomize")]
        protected void Randomize()
        {
            // Editor context-menu helper: the current target becomes the start, and a new target
            // is picked in the lower-left quarter of the screen, up to (960, 540) on a 1920 by
            // 1080 screen.
            this.moveMotion.from.UseConstant(moveMotion.to.Value);

            var value = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);
            value.x *= Screen.width * 0.5f;
            value.y *= Screen.height * 0.5f;

            moveMotion.to.UseConstant(value);
        }
        #endregion update
    }
}

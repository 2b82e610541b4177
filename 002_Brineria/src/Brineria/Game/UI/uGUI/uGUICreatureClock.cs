/*
 * Shows a clickable world marker with a title and a price, kept over a world position and scaled
 * in and out through a 3D child object. Initialization runs on Awake: it binds the named child
 * links, hooks the click and trace events, hides the price button and, for the outline glow type,
 * adds an occluder. Each LateUpdate copies the followed position and plays a short click bounce. A
 * click runs the one-shot action in ExecuteOnClick, clears it and closes the element.
 */
namespace Brineria.Game.UI.uGUI
{
    using System;
    using BRARIMEX;
    using BRARIMEX.Utility;
    using BRARIMEX.ServiceLocation;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Brineria.Motion;
    using Brineria.UI;
    using Brineria.UI.uGUI;
    using Brineria.Game.UI.Symbols;
    using Brineria.Game;
    using BRARIMEX.Collections;

    public class uGUICreatureClock : uGUIElement
    {
        /// <summary>
        /// Named child links, bound by UILinks.InitLinks during OnInitialize; the OBJECT3D,
        /// TITLE_TEXT and PRICE lookups below depend on that binding.
        /// </summary>
        protected readonly Linker _ = new Linker();

        /// <summary>
        /// Position source read each LateUpdate; while it has no value, Position is left unchanged.
        /// </summary>
        protected readonly LiveValueProxy<Vector3> follow =
            new LiveValueProxy<Vector3>();

        protected static readonly SineEase SineEase = new SineEase();

        protected static readonly BackEase BounceEase = new BackEase()
        {
            EaseMode = EasingMode.EaseOut,
            Amplitude = 0.3f
        };

        /// <summary>
        /// Click bounce timeline, 0.2 s per pass; OnClick resets and replays it.
        /// </summary>
        public Timeline bounce = new Timeline()
        {
            Duration = 0.2f,
            IsForward = true
        };

        public LiveValueProxy<Vector3> Follow
        {
            get { return follow; }
        }

        public string TitleText
        {
            get { return viewData.GetObject("TITLE") as string; }
            set { ViewData["TITLE"] = value; }
        }

        public string PriceText
        {
            get { return viewData.GetObject("PRICE") as string; }
            set { ViewData["PRICE"] = value; }
        }

        public Action ExecuteOnClick { get; set; }

        protected override uGUIInitializeTime AutoInitialize
        {
            get
            {
                return uGUIInitializeTime.Awake;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);

            Click += OnClick;
            Trace += OnTrace;

            // The price button starts hidden; OnRepaint still writes PriceText into its value.
            _.Price.GameObject.Activate(false);

            var glow = HighlightService.DefaultGlowType;
            // The ColorBox glow needs no setup here; only the Outline glow needs an occluder on
            // this object.
            switch (glow)
            {
                case HighlightService.GlowType.ColorBox:
                    break;

                case HighlightService.GlowType.Outline:
                    HighlightService.RequireOccluder(gameObject);
                    break;
            }
        }

        /// <summary>
        /// Adds a visibility motion that scales the OBJECT3D child over 0.3 s with sine easing,
        /// from zero (hidden) to one (shown), reading and writing the scale through the two
        /// container-scale helpers.
        /// </summary>
        protected override void InitializeVisibilityMotion()
        {
            base.InitializeVisibilityMotion();
            var any = gameObject.AddComponent<AnonymousMotion>();
            var tween = new MotionValue<Vector3>();

            tween.easing = SineEase;
            tween.to.UseConstant(Vector3.one);
            tween.from.UseConstant(Vector3.zero);
            any.Playback.Options.Duration(0.300f);

            any.Driver = new AnonymousMotionDriver<Vector3>(
                tween,
                GetContainerScale,
                ApplyContainerScale);

            visibilityMotions.Add(any);
        }

        protected override void OnRepaint()
        {
            base.OnRepaint();
            uGUITools.SetText(_.Title, TitleText);
            _.Price.Value.SetText(PriceText);
        }

        protected override void OnVisibleChanged()
        {
            base.OnVisibleChanged();
            // The 3D child is switched on and off with visibility, as well as scaled by the
            // visibility motion.
            _.Object3D.Activate(Visible);
        }

        /// <summary>
        /// Does nothing when the OBJECT3D link is missing, so the visibility motion can still run
        /// without the child.
        /// </summary>
        private void ApplyContainerScale(Vector3 value)
        {
            var scalling = _.Object3D;
            if (scalling == null)
                return;

            scalling.transform.localScale = value;
        }

        /// <summary>
        /// Reports zero when the child is missing, which matches the motion's hidden end.
        /// </summary>
        private Vector3 GetContainerScale()
        {
            var scale = _.Object3D;
            return scale != null ? scale.transform.localScale : Vector3.zero;
        }


        protected override void LateUpdate()
        {
            base.LateUpdate();

            Vector3 position;
            if (follow.TryGetValue(out position))
            {
                Position = position;
            }
            // The root scale is blended from 1 at eased value 0 to 1.25 at eased value 1, and only
            // while the timeline advances. The bounce changes the root transform, not the OBJECT3D
            // child.
            if (bounce.Advance(Time.deltaTime))
            {
                transform.localScale = Tween.Lerp(
                    Vector3.one,
                    Vector3.one * 1.25f,
                    bounce.Evaluate(SineEase));
            }
        }

        private void OnClick(uGUIElement x)
        {
            // Clears earlier cycles so that repeated clicks restart the bounce rather than extend
            // it. It then plays ping-pong for at most two cycles.
            bounce.ClearCycles();
            bounce.MaxCycles = 2;
            bounce.PlayStyle = PlayStyle.PingPong;
            bounce.Continue(true);

            // The action runs at most once. It is cleared before Close, so a later click on this
            // element only bounces.
            if (ExecuteOnClick != null)
            {
                ExecuteOnClick();
                ExecuteOnClick = null;
                this.Close(true);
            }
        }

        /// <summary>
        /// Pointer clicks are left to OnClick; every other traced event type goes to
        /// UIGenericEvents.
        /// </summary>
        private void OnTrace(uGUIElement x)
        {
            if (x.EventType != EventTriggerType.PointerClick)
            {
                UIGenericEvents.ProcessEvent(x.EventListener);
            }
        }

        #region Nested type: Linker
        public class Linker : UILinksStore
        {
            public GameObject Object3D
            {
                get { return this["OBJECT3D"]; }
            }

            public Text Title
            {
                get { return GetComponentByObject<Text>("TITLE_TEXT"); }
            }

            public ButtonLinks Price
            {
                get { return RequireLinks<ButtonLinks>("PRICE"); }
            }
        }

        #endregion
    }
}

/*
 * Scrolls a ScrollRect by itself each frame along one axis and keeps an optional Slider in step
 * with it both ways. A press on the scroll view or the slider stops autoscroll. A release starts a
 * 0.5 delay, after which scrolling resumes from wherever the user left the view. normalizedValue
 * carries the autoscroll position between frames and is reread from the ScrollRect after every
 * pause, so manual scrolling is not undone. When an end is passed, completeStrategy either
 * reverses the direction or stops scrolling until a release or Reset.
 */
using UnityEngine;
using UnityEngine.UI;
using BRARIMEX.Utility;
using Brineria.UI;
using Brineria.UI.uGUI;
using Brineria.Game.UI;
using UnityEngine.EventSystems;
using Promises;

namespace Assets.Project.Game.UI.uGUI.Elements
{
    public class AutoscrollElement : View<AutoscrollElement.Links>
    {
        public bool autoscrollEnebaled = true;
        public float speed = 2;
        public float normalizedValue = 0f;
        /// <summary>
        /// Multiplied with the axis sign in LateUpdate; SwipeDirection flips its sign at each end.
        /// </summary>
        public int direction = 1;
        public Orientation orientation;
        /// <summary>
        /// Overshoot needed past an end before that end counts as reached; with 0.01 the position
        /// must reach 1.01 or -0.01.
        /// </summary>
        public float gap = 0.01f;

        public CompleteStrategy completeStrategy;

        /// <summary>
        /// Pending resume delay started by a pointer release; a new press or release rejects it.
        /// </summary>
        protected Deferred waitPromise;

        public class Links : UILinksStore
        {
            public ScrollRect ScrollRect { get { return this.GetComponentByObject<ScrollRect>("scroll-rect"); } }
            public Slider Slider { get { return this.GetComponentByObject<Slider>("slider"); } }

        }

        public enum Orientation
        {
            Horizontal,
            Vertical
        }

        public enum CompleteStrategy
        {
            SwipeDirection,
            StayOnEnd
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            UILinks.InitLinks(_, gameObject);

            if (_.Slider != null) {
                // Slider drags write straight into the ScrollRect; vertical is inverted, so slider
                // 0 matches the top (vertical position 1).
                _.Slider.onValueChanged.AddListener((float data) => OnSliderChanged());
                HandlerTouches(_.Slider.TryGameObject());
            }

            HandlerTouches(_.ScrollRect.TryGameObject());

            var scrollController = gameObject.RequireComponent<uGUIEventListener>();
            // Scroll events that reach this object are passed on through RouteScrollRectEvent.
            scrollController.Trace += (source) => uGUIEventListener.RouteScrollRectEvent((source));
        }

        private void OnSliderChanged()
        {
            switch (orientation)
            {
                case Orientation.Horizontal:
                    normalizedValue = _.ScrollRect.horizontalNormalizedPosition =_.Slider.value;
                    break;
                case Orientation.Vertical:
                    normalizedValue = _.ScrollRect.verticalNormalizedPosition = 1-_.Slider.value;
                    break;
                default:
                    break;
            }
        }

        private void HandlerTouches(GameObject go)
        {
            if (go == null) return;
            var scrollController = go.RequireComponent<uGUIEventListener>();
            if (scrollController == null) return;
            scrollController.EventRoute = EventRouting.Bubble;
            scrollController.AddEvent(EventTriggerType.PointerDown, evt => PointerDownHandler());
            scrollController.AddEvent(EventTriggerType.PointerUp, evt => PointerUpHandler());
        }
               
        /// <summary>
        /// Stops autoscroll at once and drops any pending resume, so a quick release followed by a
        /// new press cannot restart scrolling mid-drag.
        /// </summary>
        private void PointerDownHandler()
        {
            autoscrollEnebaled = false;
            if (waitPromise != null) {
                PromiseHelpers.RejectClear(waitPromise);
                waitPromise = null;
            }
        }

        private void PointerUpHandler()
        {
            if (waitPromise != null) {
                PromiseHelpers.RejectClear(waitPromise);
            }

            // An earlier delay is rejected first, so only the latest release can resume scrolling;
            // on completion normalizedValue is reread from the ScrollRect, so autoscroll continues
            // from where the user dragged to.
            waitPromise = (Deferred)PromiseHelpers.Delay(0.5f);
            waitPromise.Done(() =>{
                autoscrollEnebaled = true;                
                waitPromise = null;
                normalizedValue = orientation == Orientation.Horizontal ? _.ScrollRect.horizontalNormalizedPosition : _.ScrollRect.verticalNormalizedPosition;
            });
        }

        public void Reset()
        {
            // A press then a release restarts the resume delay, so autoscroll comes back 0.5 later
            // from the start set below: left edge (0) horizontally, top (1) vertically.
            PointerDownHandler();
            PointerUpHandler();
            Initialize();

            switch(orientation) {
                case Orientation.Horizontal:
                    _.ScrollRect.horizontalNormalizedPosition = normalizedValue = 0f;
                    break;
                case Orientation.Vertical:
                    _.ScrollRect.verticalNormalizedPosition = normalizedValue = 1f;
                    break;
            }

            if (_.Slider != null) {
                _.Slider.value = 0;
            }
        }

        protected void LateUpdate()
        {
            // The slider mirrors the scroll position every frame, even while autoscroll is off; a
            // changed value may fire onValueChanged and write the same position back.
            if (_.Slider != null) {
                switch(orientation) {
                    case Orientation.Horizontal:
                        _.Slider.value = _.ScrollRect.horizontalNormalizedPosition;
                        break;
                    case Orientation.Vertical:
                        _.Slider.value = 1 - _.ScrollRect.verticalNormalizedPosition;
                        break;
                }
            }

            if (!autoscrollEnebaled) return;

            var size = _.ScrollRect.content.rect;
            var dimension = orientation == Orientation.Horizontal ? size.width : size.height;
            var horizontalInverter = orientation == Orientation.Horizontal ? 1 : -1;

            // Same as adding speed*direction/dimension: content 1000 wide, speed 2 and direction 1
            // give +0.002 per frame; vertically the step is negated, so direction 1 moves from top
            // (1) toward bottom (0).
            normalizedValue = (dimension * normalizedValue + speed * direction * horizontalInverter) / dimension;
            // An end counts only in the current direction of travel: moving up needs 1+gap or
            // more, moving down needs -gap or less.
            var processComplete = direction*horizontalInverter == 1 && normalizedValue >= (1+gap) || direction*horizontalInverter == -1 && normalizedValue <= (0-gap);
            if (processComplete) {
                switch(completeStrategy) {
                    case CompleteStrategy.SwipeDirection:
                        // The overshooting value is still written this frame; the following frames
                        // move back in the new direction.
                        direction *= -1;
                    break;
                    case CompleteStrategy.StayOnEnd:
                        // Returns without writing the overshoot; only a pointer release after its
                        // delay, or Reset, turns autoscroll back on.
                        autoscrollEnebaled = false;
                        return;
                }
            }
            switch(orientation) {
                case Orientation.Horizontal:
                    _.ScrollRect.horizontalNormalizedPosition = normalizedValue;
                    break;
                case Orientation.Vertical:
                    _.ScrollRect.verticalNormalizedPosition = normalizedValue;
                    break;
            }
        }
    }
}

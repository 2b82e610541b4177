/*
 * Shows a radial fill over a pressed point and reports whether a press became a click, a long
 * press or a cancel. Play binds a pointer listener and a callback, widens the listener's drag
 * threshold and starts the timeline. After a 0.2 s delay the fill is shown and grows each
 * LateUpdate. Pointer up, click, drag, Stop or the end of the timeline run Notify exactly once,
 * which unsubscribes, invokes the callback with the gesture set and clears both references.
 */
namespace Brineria.Game.UI.uGUI
{
    using System;
    using BRARIMEX;
    using BRARIMEX.UI;
    using BRARIMEX.Utility;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Brineria.Motion;
    using Brineria.UI;
    using Brineria.UI.uGUI;
    using Brineria.Game.UI.Symbols;

    public class uGUILongPress : uGUIElement
    {
        protected readonly Linker @_ = new Linker();

        /// <summary>
        /// Time.time when the press started; the fill stays hidden until minTime has passed since
        /// then.
        /// </summary>
        protected float initialTime;
        protected float minTime = 0.200f;

        public Timeline timeline = new Timeline();

        protected Action<uGUILongPress> toExcute;
        protected uGUIEventListener creator;
        protected PressType gesture;
        /// <summary>
        /// The listener's own drag threshold, saved in DoPlay and put back in DoStop.
        /// </summary>
        protected float? minDeltaDistance;

        public PressType Gesture
        {
            get { return gesture; }
        }

        public uGUIEventListener Creator
        {
            get { return creator; }
        }

        /// <summary>
        /// DoStop first ends any running press, which notifies the earlier callback before the new
        /// source and action are stored.
        /// </summary>
        public void Play(uGUIEventListener source, Action<uGUILongPress> action)
        {
            DoStop();
            creator = source;
            toExcute = action;
            DoPlay();
        }

        public void Stop()
        {
            DoStop();
        }
        
        protected override void OnInitialize()
        {
            base.OnInitialize();
            UILinks.InitLinks(_, gameObject);

            // The fill object stays inactive until LateUpdate has waited out minTime.
            _.GameObject.TrySetActive(false);

            var image = _.Texture;
            if (image)
            {
                // The image is filled radially from the top, clockwise, so fillAmount 0.5 draws
                // half a circle.
                image.type = Image.Type.Filled;
                image.fillMethod = Image.FillMethod.Radial360;
                image.fillOrigin = (int)Image.Origin360.Top;
                image.fillClockwise = true;
            }

            // The rect is based on desktop sizes, we need to increase it for mobile.
            if (UIScale.IsMobile)
            {
                RectTransform.sizeDelta *= 3;
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            // Nothing happens until Play has started the timeline.
            if (!timeline.IsPlaying)
                return;

            var time = Time.time;
            if (initialTime + minTime > time)
                return;

            _.GameObject.TrySetActive(true);
            // Once the delay has passed the gesture is Press, which makes a later pointer click
            // count as Click.
            gesture = PressType.Press;

            if (timeline.Advance(Time.deltaTime))
                _.Texture.fillAmount = timeline.Normalized;

            if (timeline.IsPlaying)
                return;

            // A timeline that stopped by finishing counts as a long press; any other stop cancels.
            if (timeline.IsComplete)
                DoComplete();
            else
                DoStop();
        }

        private void DoPlay()
        {
            gesture = PressType.None;

            // Without a listener, nothing is subscribed and the timeline never starts, so the
            // press stays idle.
            var source = creator;
            if (source == null)
                return;

            minDeltaDistance = source.MinDeltaDistance;
            // The drag threshold appears to be a squared distance. At density 1 it becomes (20 *
            // 1)^2 = 400, and at density 2 it becomes 1600, so small finger movement does not
            // cancel as a drag.
            source.MinDeltaDistance = Mathf.Pow(20 * UIScale.Density, 2);

            initialTime = Time.time;
            var rootCanvas = RectTransform.GetRootCanvas();

            var pressData = source.PointerData;
            var pressPos = pressData.pressPosition;

            var worldPosition = rootCanvas.ScreenToCanvasPosition(pressPos);
            RectTransform.position = worldPosition;

            // The timeline plays after the 0.2 s delay, so 0.8 s of fill brings the whole press to
            // 1 s.
            timeline.Duration = 1.0f - minTime;
            
            timeline.Play(true);
            Subscribe(creator);

            _.GameObject.TrySetActive(false);
            Visible = true;
        }


        private void DoComplete()
        {
            // The gesture is set before DoStop, so the callback run from DoStop's Notify sees
            // LongPress.
            gesture = PressType.LongPress;
            Visible = false;
            DoStop();
            Notify();
        }

        private void DoStop()
        {
            // The threshold is only restored while a listener is still bound; after Notify has
            // run, creator is null and this step is skipped.
            if (creator)
                creator.MinDeltaDistance = minDeltaDistance;
            
            Visible = false;
            Notify();
        }

        /// <summary>
        /// The action and source are cleared after the call, so a second Notify finds nothing to
        /// unsubscribe or run.
        /// </summary>
        private void Notify()
        {
            Unsubscribe(creator);

            if (toExcute != null)
                toExcute(this);

            toExcute = null;
            creator = null;
        }

        private void OnPointerUp(uGUIEventListener source)
        {
            DoStop();
        }

        private void OnPointerClick(uGUIEventListener source)
        {
            // Only a press that has not completed turns into Click. A LongPress gesture is left
            // unchanged.
            switch (gesture)
            {
                case PressType.None:
                case PressType.Press:
                    gesture = PressType.Click;
                    DoStop();
                    break;
            }
        }

        /// <summary>
        /// Any drag cancels the press, leaving the gesture as None or Press for the callback.
        /// </summary>
        private void OnPointerDrag(uGUIEventListener guiEventListener)
        {
            Stop();
        }

        private void Subscribe(uGUIEventListener source)
        {
            if (!source)
                return;
            source.AddEvent(EventTriggerType.PointerUp, OnPointerUp);
            source.AddEvent(EventTriggerType.PointerClick, OnPointerClick);
            source.AddEvent(EventTriggerType.Drag, OnPointerDrag);
        }

        private void Unsubscribe(uGUIEventListener source)
        {
            if (!source)
                return;
            source.RemoveEvent(EventTriggerType.PointerUp, OnPointerUp);
            source.RemoveEvent(EventTriggerType.PointerClick, OnPointerClick);
            source.RemoveEvent(EventTriggerType.Drag, OnPointerDrag);
        }

        #region Nested type: Linker
        public class Linker : UILinksStore
        {
            public Image Texture
            {
                get { return GetComponentByObject<Image>("FILL_TEXTURE"); }
            }
        }

        /// <summary>
        /// The outcome read through Gesture: None or Press when cancelled, Click for a short
        /// release, LongPress when the fill completed.
        /// </summary>
        public enum PressType
        {
            None,
            Press,
            Click,
            LongPress
        }
        #endregion
    }
}

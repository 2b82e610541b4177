using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Brineria.Motion
{
    [Serializable]
    [ObsoleteAttribute]
    public class TimelineWithEase
    {
        protected IEasing ease;
        [SerializeField]
        protected Timeline timeline;

        public TimelineWithEase()
        {

        }

        public Timeline Timeline
        {
            // The getter creates the timeline lazily; the state properties below do not create it
            // and use defaults while it is null.
            get { return timeline ?? (timeline = CreateTimeline()); }
            set { timeline = value; }
        }

        public IEasing Ease
        {
            get { return ease; }
            set { ease = value; }
        }

        public bool IsPlaying
        {
            get { return timeline != null && timeline.IsPlaying; }
            set { if (timeline != null) timeline.IsPlaying = value; }
        }

        public bool IsForward
        {
            // Counts as forward while no timeline exists.
            get { return timeline == null || timeline.IsForward; }
            set { if (timeline != null) timeline.IsForward = value; }
        }

        public float Normalized
        {
            get { return (timeline != null) ? timeline.Normalized : 0f; }
            set { if (timeline != null) timeline.Normalized = value; }
        }

        /// <summary>
        /// Continue playing in the current direction from the current point.
        /// </summary>
        public void Continue()
        {
            Timeline.Continue();
        }

        /// <summary>
        /// Continued play in a given direction from the current point.
        /// </summary>
        /// <param name="forward">Play in forward direction.</param>
        public void Continue(bool forward)
        {
            this.Timeline.Continue(forward);
        }

        /// <summary>
        /// Update state since passed deltaTime time. Called in Update.
        /// </summary>
        /// <param name="deltaTime">The value Time.deltaTime</param>
        /// <returns>true if timeline is playing or was end update playing now.</returns>
        public virtual bool Advance(float deltaTime)
        {
            return Timeline.Advance(deltaTime);
        }

        /// <summary>
        /// Stop playing animation.
        /// </summary>
        public void Stop()
        {
            if (timeline != null)
            {
                timeline.Stop();
            }
        }

        /// <summary>
        /// Eases the normalized current time. Without a timeline the result is 0.
        /// </summary>
        public float Evaluate()
        {
            return (timeline != null) ? timeline.Evaluate(timeline.Time, ease) : 0f;
        }

        public float Evaluate(float time)
        {
            return (timeline != null) ? timeline.Evaluate(time, ease) : 0f;
        }

        public float Evaluate(float time, IEasing easing)
        {
            return (timeline != null) ? timeline.Evaluate(time, easing) : 0f;
        }

        protected virtual Timeline CreateTimeline()
        {
            return new Timeline();
        }
    }
}

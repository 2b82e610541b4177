/*
 * PlaybackOptions is the mutable set of duration, play style, direction and cycle limit that
 * Timeline reads on every step. TimelineExtensions adds ITimeline helpers for starting or resuming
 * playback and for normalizing and easing time. It also adds a WaitCompleteRoutine that a
 * coroutine can yield until the timeline completes. Helpers that read instance.Playback directly
 * need it to be non-null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Brineria.Motion
{
    [Serializable]
    public class PlaybackOptions : ICloneable, ICloneable<PlaybackOptions>, BRARIMEX.ICanCopy<PlaybackOptions>
    {
        public PlayStyle style;
        public float duration;
        public bool forward;
        /// <summary>
        /// A value of 0 or less means no cycle limit.
        /// </summary>
        public int cycles;

        public PlaybackOptions(float duration = 1f, PlayStyle style = PlayStyle.Default, bool forward = true, int cycles = 0)
        {
            this.duration = duration;
            this.style = style;
            this.forward = forward;
            this.cycles = cycles;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// The fluent setters change this instance in place and return it, so every holder of a
        /// shared instance sees the change.
        /// </summary>
        public PlaybackOptions Duration(float value)
        {
            duration = value;
            return this;
        }

        public PlaybackOptions Cycles(int value)
        {
            cycles = value;
            return this;
        }

        public PlaybackOptions Clone()
        {
            return new PlaybackOptions(duration, style, forward, cycles);
        }

        /// <summary>
        /// A null source leaves every field as it was.
        /// </summary>
        public void Copy(PlaybackOptions other)
        {
            if (other == null)
            {
                return;
            }
            duration = other.duration;
            style = other.style;
            forward = other.forward;
            cycles = other.cycles;
        }
    }

    public static class TimelineExtensions
    {
        public static void Play(this ITimeline instance)
        {
            // Starts in the direction stored in the options, not the current IsForward.
            instance.Play(instance.Playback.forward);
        }

        public static void Continue(this ITimeline instance)
        {
            instance.Continue(instance.IsForward);
        }

        public static void ContinueOrPlay(this ITimeline instance)
        {
            // Already playing: nothing changes, and in the overload below the requested direction
            // is ignored too.
            if (instance.IsPlaying)
            {
                return;
            }
            if (instance.IsComplete) // if timeline not playing and complete start new play else continue preview play 
            {
                instance.Play(instance.Playback.forward);
            }
            else
            {
                instance.Continue(instance.IsForward);
            }
        }

        public static void ContinueOrPlay(this ITimeline instance, bool forward)
        {
            if (instance.IsPlaying)
            {
                return;
            }
            if (instance.IsComplete) // if timeline not playing and complete start new play else continue preview play 
            {
                instance.Play(forward);
            }
            else
            {
                instance.Continue(forward);
            }
        }

        public static bool IsCompleteByDirection(this ITimeline instance, bool forward)
        {
            // True only when the timeline finished while facing the given direction. A forward
            // play that ran out reports true for forward and false for backward.
            return instance.IsComplete && instance.IsForward == forward;
        }

        public static float Normalize(this ITimeline instance, float t)
        {
            // A null timeline normalizes to 0. Otherwise the rules of Timeline.Normalize apply: a
            // non-positive duration gives 1, tiny or negative ratios give 0, and the result is
            // capped at 1.
            if (instance == null)
            {
                return 0f;
            }
            float duration = instance.Playback.duration;
            if (duration <= 0f)
            {
                return 1f;
            }
            t /= duration;
            if (t < 0.000001f)
            {
                return 0f;
            }
            return t >= 1f ? 1f : t;
        }

        public static float Evaluate(this ITimeline instance, IEasing easing)
        {
            float t = Normalize(instance, instance.Time);
            // Without easing, the normalized time is returned as is. With duration 2 and Time 1,
            // the result is Ease(0.5), or 0.5 with no easing.
            return (easing != null) ? easing.Ease(t) : t;
        }

        public static float Evaluate(this ITimeline instance, float t, IEasing easing)
        {
            t = Normalize(instance, t);
            return (easing != null) ? easing.Ease(t) : t;
        }

        public static void ClearCycles(this ITimeline instance)
        {
            instance.Cycle = 0;
        }

        public static WaitCompleteRoutine WaitComplete(this ITimeline timeline)
        {
            return new WaitCompleteRoutine(timeline);
        }

        public struct WaitCompleteRoutine : IEnumerator, IEnumerable
        {
            private bool done;
            private ITimeline timeline;

            public WaitCompleteRoutine(ITimeline timeline)
            {
                done = false;
                this.timeline = timeline;
            }

            public object Current
            {
                // Yielding null makes a Unity coroutine wait one frame between MoveNext calls.
                get { return null; }
            }

            public bool MoveNext()
            {
                // done latches once the timeline is complete or null. After that, MoveNext keeps
                // returning false until Reset, even if the timeline plays again.
                done |= timeline == null || timeline.IsComplete;
                return !done;
            }

            public void Reset()
            {
                done = false;
            }

            public IEnumerator GetEnumerator()
            {
                return this;
            }
        }
    }
 }

/*
 * Keeps a playback position in seconds between 0 and the duration, and moves it in Advance
 * according to PlaybackOptions. The playing, forward and complete flags share one Bit8 value at
 * bits 0, 1 and 2. When no options are set, reads fall back to the shared DefaultPlayback.
 * Property setters go through LazyPlayback, so they write to a private clone and not to the shared
 * defaults. Play restarts from the start of a direction, Continue resumes from the current time,
 * and Stop marks the timeline complete.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Brineria.Motion
{
    /// <summary>
    /// Default movement controller. Contains only the minimum necessary functionality.
    /// </summary>
    [Serializable]
    public class Timeline : ITimeline
    {
        protected const int IS_PLAYING_BIT = 0;
        protected const int IS_FORWARD_BIT = 1;
        protected const int IS_COMPLETE_BIT = 2;

        /// <summary>
        /// Shared by every timeline that has no options of its own, which is why setters clone it
        /// before writing.
        /// </summary>
        protected static readonly PlaybackOptions DefaultPlayback = new PlaybackOptions(1f, PlayStyle.Default, true, 0);

        /// <summary>
        /// Current cycle.
        /// </summary>
        protected int cycle = 0;

        /// <summary>
        /// Flags addressed by the IS_*_BIT indices; a new timeline has only the forward bit set.
        /// </summary>
        protected BRARIMEX.Bit8 state;

        protected float time = 0f;

        [SerializeField]
        protected PlaybackOptions playback;

        public Timeline()
        {
            state[IS_FORWARD_BIT] = true;
        }

        public PlaybackOptions Playback
        {
            get { return playback; }
            set { playback = value; }
        }

        public PlaybackOptions LazyPlayback
        {
            get { return playback ?? (playback = DefaultPlayback.Clone()); }
        }

        public float Duration
        {
            get { return (playback ?? DefaultPlayback).duration; }
            set { LazyPlayback.duration = value; }
        }

        public int MaxCycles
        {
            get { return (playback ?? DefaultPlayback).cycles; }
            set { LazyPlayback.cycles = value; }
        }

        public bool PlayForward
        {
            get { return (playback ?? DefaultPlayback).forward; }
            set { LazyPlayback.forward = value; }
        }

        public PlayStyle PlayStyle
        {
            get { return (playback ?? DefaultPlayback).style; }
            set { LazyPlayback.style = value; }
        }

        public bool IsPlaying
        {
            get { return state[IS_PLAYING_BIT]; }
            set { state[IS_PLAYING_BIT] = value; }
        }

        public bool IsForward
        {
            get { return state[IS_FORWARD_BIT]; }
            set { state[IS_FORWARD_BIT] = value; }
        }

        public bool IsComplete
        {
            get { return state[IS_COMPLETE_BIT]; }
            protected set { state[IS_COMPLETE_BIT] = value; }
        }

        public float Time
        {
            get { return time; }
            set { time = value; }
        }

        public float Normalized
        {
            get { return Normalize(time); }
            // Scales a 0..1 value by the duration without clamping: 0.5 with duration 4 sets time
            // 2.
            set { time = value * (playback ?? DefaultPlayback).duration; }
        }

        public int Cycle
        {
            get { return cycle; }
            set { cycle = value; }
        }

        /// <summary>
        /// Launch the movement of the selected type in the direction speed &gt; 0.
        /// </summary>
        public virtual void Play(bool forward)
        {
            cycle = 0;
            state[IS_PLAYING_BIT] = true;
            state[IS_FORWARD_BIT] = forward;
            state[IS_COMPLETE_BIT] = false;
            // Backward playback starts at the end, e.g. time 3 for duration 3.
            time = (forward ? 0f : (playback ?? DefaultPlayback).duration);
        }

        /// <summary>
        /// Unlike Play, keeps time and cycle, so playback resumes where it stopped.
        /// </summary>
        public void Continue(bool forward)
        {
            state[IS_PLAYING_BIT] = true;
            state[IS_FORWARD_BIT] = forward;
            state[IS_COMPLETE_BIT] = false;
        }

        public void Pause()
        {
            state[IS_PLAYING_BIT] = false;
        }

        public void Stop()
        {
            var usePlayback = playback ?? DefaultPlayback;
            state[IS_PLAYING_BIT] = false;
            state[IS_COMPLETE_BIT] = true;
            // The rest position follows the options' forward setting, not the current direction.
            time = (usePlayback.forward ? 0f : usePlayback.duration);
        }

        /// <summary>
        /// Update state since passed deltaTime time.
        /// </summary>
        /// <param name="deltaTime">The value Time.deltaTime</param>
        /// <returns>true if timeline is playing or was end update playing now.</returns>
        public virtual bool Advance(float deltaTime)
        {
            if (!state[IS_PLAYING_BIT]) // check playing and last state
            {
                return false;
            }
            // Backward playback is modelled as a negative step.
            if (!state[IS_FORWARD_BIT]) // backward normalized speed
            {
                deltaTime = -deltaTime;
            }
            var currentTime = time + deltaTime;
            var usePlayback = playback ?? DefaultPlayback;
            var duration = usePlayback.duration;
            switch (usePlayback.style)
            {
                case PlayStyle.Default:
                case PlayStyle.Once:
                    // Leaving the range ends playback and clamps. With duration 1, time 0.9 and
                    // step 0.2, currentTime is 1.1, so cycle becomes 1, playing stops and time is
                    // 1. The call still returns true, and the complete flag is set below.
                    if (currentTime < 0f || currentTime > duration)
                    {
                        cycle++;
                        state[IS_PLAYING_BIT] = false;
                        this.time = BRARIMEX.BRARIMEXMath.Clamp(currentTime, 0f, duration);
                    }
                    else
                    {
                        time = currentTime;
                    }
                    break;

                case PlayStyle.Loop:
                    if (time < 0f || time > duration)
                    {
                        cycle++;
                        // Each wrap counts a cycle and restarts time at 0 forward or at the
                        // duration backward.
                        time = state[IS_FORWARD_BIT] ? 0f : duration;
                    }
                    else
                    {
                        time = currentTime;
                    }
                    // Cycles of 0 or less mean no limit. With cycles 2, playing stops once cycle
                    // reaches 2.
                    IsPlaying = !HasCycles() || !OutOfCycles();
                    break;

                case PlayStyle.PingPong:
                    if (currentTime > duration)
                    {
                        cycle++;
                        state[IS_FORWARD_BIT] = false;
                        // Reflects the overshoot and turns backward: duration 2 and currentTime
                        // 2.5 give time 1.5.
                        time = duration - currentTime % duration;
                    }
                    else if (currentTime < 0f)
                    {
                        cycle++;
                        state[IS_FORWARD_BIT] = true;
                        // Reflects the overshoot. For example duration 2 and currentTime -0.5
                        // gives time 0.5, now moving forward.
                        time = -currentTime % duration;
                    }
                    else
                    {
                        time = currentTime;
                    }
                    state[IS_PLAYING_BIT] = !HasCycles() || !OutOfCycles();
                    if (!state[IS_PLAYING_BIT])
                    {
                        // After the last bounce, time snaps to the start matching the new
                        // direction.
                        time = (state[IS_FORWARD_BIT] ? 0f : duration);
                    }
                    break;

                case PlayStyle.Forever:
                    // Never stops or counts cycles; time stays clamped at the bounds, so
                    // IsComplete remains false.
                    time = BRARIMEX.BRARIMEXMath.Clamp(currentTime, 0f, duration);
                    break;

                default:
                    // An unknown style returns false without touching time or flags.
                    return false;
            }
            // Complete means not playing after a handled step, so a timeline that ran out of
            // cycles reports complete.
            state[IS_COMPLETE_BIT] = !state[IS_PLAYING_BIT];
            return true;
        }

        protected bool HasCycles()
        {
            return (playback ?? DefaultPlayback).cycles > 0;
        }

        protected bool OutOfCycles()
        {
            return cycle >= (playback ?? DefaultPlayback).cycles;
        }

        public float Normalize(float t)
        {
            var f = (this.playback ?? DefaultPlayback).duration;
            // A zero or negative duration reports 1, treating the timeline as finished without
            // dividing by zero.
            if (f <= 0f)
            {
                return 1f;
            }
            t /= f;
            // Ratios under 0.000001, negatives included, snap to 0. With duration 2, t 0.5 gives
            // 0.25 and t 3 gives 1.
            if (t < 0.000001f)
            {
                return 0f;
            }
            return (t >= 1f) ? 1f : t;
        }

        /// <summary>
        /// Writes the specified value to the playback options.
        /// </summary>
        public Timeline UseDuration(float duration)
        {
            // LazyPlayback gives this timeline its own options before the write, so the shared
            // defaults stay as they are.
            LazyPlayback.duration = duration;
            return this;
        }
    }
}

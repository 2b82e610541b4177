/*
 * Null-tolerant shortcuts for driving MotionComponent playback, both for single components and for
 * lists, and for feeding a Timeline into motion values and drivers. The single-component methods
 * return false, or do nothing, when the component is null. The Continue family also activates the
 * component through uGUITools.Activate after changing its motion state. The list versions call
 * every element without activating it. The Advance helpers step a Timeline and pass its normalized
 * position to an AnonymousMotionDriver only when the step reports progress.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Brineria.Motion
{
    /// <summary>
    /// Extensions for working with animations.
    /// </summary>
    public static class MotionExtensions
    {
        public static bool IsPlaying(this MotionComponent instance)
        {
            return instance != null && instance.IsPlaying;
        }

        public static bool IsComplete(this MotionComponent instance)
        {
            return instance != null && instance.IsComplete;
        }

        public static bool AdvanceTo(this MotionComponent instance, float normalized)
        {
            if (instance == null)
            {
                return false;
            }
            instance.AdvanceMotionTo(normalized);
            return true;
        }

        public static bool Continue(this MotionComponent instance)
        {
            if (instance == null)
            {
                return false;
            }
            // Activation comes after ContinueMotion, so the motion state is already set when the
            // component is switched on.
            instance.ContinueMotion();
            BRARIMEX.Utility.uGUITools.Activate(instance, true);
            return true;
        }

        public static bool Continue(this MotionComponent instance, bool forward)
        {
            if (instance == null)
            {
                return false;
            }
            instance.ContinueMotion(forward);
            BRARIMEX.Utility.uGUITools.Activate(instance, true);
            return true;
        }

        /// <summary>
        /// Set opposite direction.
        /// </summary>
        public static bool SwitchDirection(this MotionComponent instance)
        {
            if (instance == null)
            {
                return false;
            }
            // Reverses by continuing in the opposite of the current IsForward. The current
            // position is kept rather than restarted.
            instance.ContinueMotion(!instance.IsForward);
            BRARIMEX.Utility.uGUITools.Activate(instance, true);
            return true;
        }

        public static bool ContinueOrPlay(this MotionComponent instance)
        {
            // Keeps the current direction. The short-circuit returns false for null before
            // IsForward is read.
            return instance != null && ContinueOrPlay(instance, instance.IsForward);
        }

        public static bool ContinueOrPlay(this MotionComponent instance, bool forward)
        {
            if (instance == null)
            {
                return false;
            }
            instance.ContinueMotionOrPlay(forward);
            BRARIMEX.Utility.uGUITools.Activate(instance, true);
            return true;
        }

        /// <summary>
        /// Returns false only for a null list, and every element must be non-null. Unlike the
        /// single-component Continue, these loops do not activate the components.
        /// </summary>
        public static bool AdvanceTo<T>(this IList<T> collection, float normalized) where T : MotionComponent
        {
            if (collection == null)
            {
                return false;
            }
            for (int i = 0, cnt = collection.Count; i < cnt; i++)
            {
                collection[i].AdvanceMotionTo(normalized);
            }
            return true;
        }

        public static bool Continue<T>(this IList<T> collection, bool forward) where T : MotionComponent
        {
            if (collection == null)
            {
                return false;
            }
            for (int i = 0, cnt = collection.Count; i < cnt; i++)
            {
                collection[i].ContinueMotion(forward);
            }
            return true;
        }

        public static bool ContinueOrPlay<T>(this IList<T> collection, bool forward) where T : MotionComponent
        {
            if (collection == null)
            {
                return false;
            }
            for (int i = 0, cnt = collection.Count; i < cnt; i++)
            {
                collection[i].ContinueMotionOrPlay(forward);
            }
            return true;
        }

        public static void Stop(this MotionComponent instance)
        {
            if (instance == null)
            {
                return;
            }
            instance.StopMotion();
        }

        public static void Disable(this MotionComponent instance)
        {
            if (instance == null)
            {
                return;
            }
            instance.StopMotion();
            instance.enabled = false;
        }

        public static T Evaluate<T>(this IMotionValue<T> motion, Timeline timeline)
        {
            // A null timeline evaluates at the start, normalized 0.
            if (timeline == null)
            {
                return motion.Evaluate(0f);
            }
            return motion.Evaluate(timeline.Normalized);
        }

        public static bool Advance(this AnonymousMotionDriver driver, Timeline timeline)
        {
            if (driver == null)
            {
                return false;
            }
            if (timeline == null)
            {
                return false;
            }
            // Timeline.Advance returns false when the timeline is not playing, so idle timelines
            // never simulate the driver. On the step that ends playback it still returns true, so
            // the final position is simulated.
            if (timeline.Advance(Time.deltaTime) == false)
            {
                return false;
            }
            driver.Simulate(timeline.Normalized);
            return true;
        }

        /// <summary>
        /// Same as the overload above, but the caller supplies the step instead of Time.deltaTime.
        /// </summary>
        public static bool Advance(this AnonymousMotionDriver driver, Timeline timeline, float deltaTime)
        {
            if (driver == null)
            {
                return false;
            }
            if (timeline == null)
            {
                return false;
            }
            if (timeline.Advance(deltaTime) == false)
            {
                return false;
            }
            driver.Simulate(timeline.Normalized);
            return true;
        }
    }
}

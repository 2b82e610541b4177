/*
 * Interpolates values of any type between two endpoints, with optional easing. MotionValueBase
 * eases t and hands the pair to an Evaluation<T>, falling back to the native one registered for T.
 * MotionValue reads its endpoints from live proxies on every call. CumulativeValue keeps a backlog
 * of pending change: Accumulate grows it, AdvanceTo consumes it, and Continue turns it into a new
 * from/to pair.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Brineria.Motion
{
    public class MotionValueBase<T>
    {
        public Evaluation<T> evaluation;
        public IEasing easing;

        public MotionValueBase()
        {

        }

        /// <summary>
        /// Resolved once for each closed type T, when this static field initializes.
        /// </summary>
        public static readonly Evaluation<T> DefaultEvaluation = Evaluation<T>.GetNative();

        public T Evaluate(T x, T y, float t)
        {
            if (easing != null)
            {
                // Easing reshapes t before interpolation, so the evaluation sees the eased
                // fraction.
                t = easing.Ease(t);
            }
            return (evaluation ?? DefaultEvaluation).Evaluate(x, y, t);
        }

        public MotionValueBase<T> Ease(IEasing value)
        {
            easing = value;
            return this;
        }
    }

    public class MotionValue<T> : MotionValueBase<T>, IMotionValue, IMotionValue<T>
    {
        public readonly BRARIMEX.LiveValueProxy<T> to = new BRARIMEX.LiveValueProxy<T>();
        public readonly BRARIMEX.LiveValueProxy<T> from = new BRARIMEX.LiveValueProxy<T>();

        public MotionValue()
        {

        }

        object IMotionValue.To
        {
            get { return to.Value; }
        }

        object IMotionValue.From
        {
            get { return from.Value; }
        }

        object IMotionValue.Evaluate(float t)
        {
            return Evaluate((T)from, (T)to, t);
        }

        public T From
        {
            get { return from.Value; }
        }

        public T To
        {
            get { return to.Value; }
        }

        public T Evaluate(float t)
        {
            // The endpoints come from the proxies at call time, so a moving target is followed.
            return Evaluate((T)from, (T)to, t);
        }

        public T AdvanceTo(T now, float t)
        {
            // now is not used; the result depends only on t.
            return Evaluate((T)from, (T)to, t);
        }

        public T GetVelocity(float duration)
        {
            // Average rate over the duration: from 0 to 10 over 2 gives 5 per unit of time.
            return BRARIMEX.Calculator<T>.Default.Factor(BRARIMEX.Calculator<T>.Default.Diff((T)to, (T)from), 1f / duration);
        }

        public void Clear()
        {
            to.Clear();
            from.Clear();
        }
    }

    public class CumulativeValue<T> : MotionValueBase<T>, IMotionValue, IMotionValue<T>
    {
        protected T from;
        protected T to;
        protected T cumulative;

        public CumulativeValue()
        {

        }

        object IMotionValue.To
        {
            get { return to; }
        }

        object IMotionValue.From
        {
            get { return from; }
        }

        object IMotionValue.Evaluate(float t)
        {
            return Evaluate(from, to, t);
        }

        public T From
        {
            get { return from; }
        }

        public T To
        {
            get { return to; }
        }

        public T Cumulative
        {
            get { return cumulative; }
        }

        public void Accumulate(T delta)
        {
            // Adds pending change without moving from or to; Continue applies it later.
            cumulative = BRARIMEX.Calculator<T>.Default.Sum(cumulative, delta);
        }

        public T AdvanceTo(T now, float t)
        {
            var value = Evaluate(t);
            // Removes the part just applied from the backlog. With cumulative 10, from 0 and to
            // 10, AdvanceTo(0, 0.5) returns 5 under linear evaluation and leaves cumulative at 5.
            cumulative = BRARIMEX.Calculator<T>.Default.Diff(
                cumulative,
                BRARIMEX.Calculator<T>.Default.Diff(value, now));
            return value;
        }

        public void Continue(T now)
        {
            // Retargets from the current value to the current value plus the backlog: with now 5
            // and cumulative 5, the range becomes 5 to 10.
            from = now;
            to = BRARIMEX.Calculator<T>.Default.Sum(now, cumulative);
        }

        /// <summary>
        /// Because value is marked Optional, callers may omit it, which resets all three fields to
        /// default(T).
        /// </summary>
        public void Reset([Optional]T value)
        {
            cumulative = value;
            to = value;
            from = value;
        }

        public T GetVelocity(float duration)
        {
            return BRARIMEX.Calculator<T>.Default.Factor(BRARIMEX.Calculator<T>.Default.Diff(to, from), 1f / duration);
        }

        public T Evaluate(float t)
        {
            return Evaluate(from, to, t);
        }
    }
}

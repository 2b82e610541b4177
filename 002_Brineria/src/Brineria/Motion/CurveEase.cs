/*
 * An easing that reads its value from a Unity AnimationCurve, with normalized time scaled by the
 * span of the curve's keys.
 */
using System;
using UnityEngine;

namespace Brineria.Motion {

    [Serializable]
    public class CurveEase : IEasing {
        [SerializeField]
        protected AnimationCurve curve;

        public CurveEase() { }

        public CurveEase(AnimationCurve curve) {
            this.curve = curve;
        }

        public AnimationCurve Curve {
            get { return curve; }
            set { curve = value;}
        }

        public float Ease(float normalizedTime) {
            // Do operation calculates the time values inside the curve extents
            return curve != null
                       ? curve.Evaluate(GetDuration(curve) * normalizedTime)
                       : normalizedTime;
        }

        protected static float GetDuration(AnimationCurve curve) {
            // The span is the time of the last key minus the time of the first. With fewer than
            // two keys it is 0, so every input evaluates the curve at time 0. With keys at 0 and
            // 2, t=0.5 evaluates at 1.
            return curve.length > 1 ? curve[curve.length - 1].time - curve[0].time : 0.0f;
        }
    }
}

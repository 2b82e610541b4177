using UnityEngine;

namespace Brineria.Motion {

    /// <summary>
    /// Eases between a start value and a peak value along a named curve: the curve's 0 gives the
    /// start value and its 1 the peak.
    /// </summary>
    public class GenericSine : IEasing {
        protected readonly CurveEase curve;
        protected readonly float startValue;
        protected readonly float peakValue;

        public GenericSine(NameAnimationCurve curve, float startValue, float peakValue) {
            this.curve = new CurveEase(curve != null ? curve.curve : null);
            this.startValue = startValue;
            this.peakValue = peakValue;
        }

        public float Ease(float normalizedTime) {
            return Mathf.LerpUnclamped(startValue, peakValue, curve.Ease(normalizedTime));
        }
    }
}

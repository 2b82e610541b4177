/*
 * A back ease whose in-curve dips below zero before rising to 1. A larger amplitude gives a deeper
 * dip.
 */
using System;
using UnityEngine;

namespace Brineria.Motion {

    [Serializable]
    public class BackEase : Easing  {
        [SerializeField]
        protected float amplitude;

        public BackEase() {
            this.amplitude = 1;
        }

        public BackEase(EasingMode ease, float amplitude) {
            this.easeMode  = ease;
            this.amplitude = amplitude;
        }

        public float Amplitude {
            get { return amplitude; }
            set { amplitude = value; }
        }

        /// <summary>
        /// At t=0 and t=1 the sine term is 0, so the ends stay at 0 and 1. Amplitude ≤ 0 gives
        /// plain t³. With amplitude 1 and t=0.5: 0.125 − 0.5 = −0.375.
        /// </summary>
        public override float EaseIn(float t) {
            return Mathf.Pow(t, 3) - t*Mathf.Max(0, amplitude)*Mathf.Sin(Mathf.PI*t);
        }
    }
}

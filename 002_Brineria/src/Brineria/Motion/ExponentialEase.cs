/*
 * An exponential ease-in, (e^(kt) − 1)/(e^k − 1). It is 0 at t=0 and 1 at t=1, and an exponent
 * near 0 becomes linear. With k=2 and t=0.5 the result is about 0.269.
 */
using System;
using UnityEngine;

namespace Brineria.Motion {
    
    [Serializable]
    public class ExponentialEase : Easing {
        [SerializeField]
        protected float exponent = 2f;

        public ExponentialEase() {
 
        }

        public float Exponent {
            get { return exponent; }
            set { exponent = value; }
        }

        public override float EaseIn(float t) {
            if ( Mathf.Approximately(exponent, 0f) ) return t;
            return (Mathf.Exp(exponent * t) - 1.0f) / (Mathf.Exp(exponent) - 1.0f);
        }
    }
}

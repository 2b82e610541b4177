/*
 * An elastic ease-in: an exponential envelope multiplied by a sine wave. The number of waves sets
 * the oscillations and elasticity sets how sharply the envelope rises.
 */
using System;
using UnityEngine;

namespace Brineria.Motion {
    
    [Serializable]
    public class ElasticEase : Easing {
        [SerializeField]
        protected int   waves      = 3;
        [SerializeField]
        protected float elasticity = 3;

        public int Waves {
            get { return waves; }
            set { waves = value; }
        }

        public float Elasticity {
            get { return elasticity; }
            set { elasticity = value; }
        }

        public override float EaseIn(float t) {
            float p          = Mathf.Max(0, elasticity);
            float bounces    = Mathf.Max(0, waves);

            // Rises from 0 to 1. When elasticity is about 0 it falls back to t to avoid 0/0.
            float easeIn     = !Mathf.Approximately(p, 0f) 
                    ? (Mathf.Exp(p * t) - 1.0f) / (Mathf.Exp(p) - 1.0f)
                    : t;
            // For a whole number of waves the sine is 1 at t=1, so the curve ends at 1, and at t=0
            // it is 0.
            return easeIn*Mathf.Sin((2.0f*Mathf.PI*bounces + 0.5f*Mathf.PI)*t);
        }
    }
}

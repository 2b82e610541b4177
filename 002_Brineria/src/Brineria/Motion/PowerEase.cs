/*
 * A power ease-in, t raised to a power clamped at 0, so power 2 maps 0.5 to 0.25 and power 0 gives
 * 1 everywhere.
 */
using System;
using UnityEngine;

namespace Brineria.Motion {
    
    [Serializable]
    public class PowerEase : Easing {
        [SerializeField]
        protected float power = 2f;

        public PowerEase() {
            
        }

        public float Power {
            get { return power; }
            set { power = value; }
        }

        public override float EaseIn(float t) {
            return Mathf.Pow(t, Mathf.Max(0.0f, power));
        }
    }
}

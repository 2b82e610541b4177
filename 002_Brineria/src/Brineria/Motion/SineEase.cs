/*
 * A sine ease-in equal to 1 − cos(πt/2): 0 at t=0, 1 at t=1, and about 0.293 at t=0.5.
 */
using System;
using UnityEngine;

namespace Brineria.Motion {
    
    [Serializable]
    public class SineEase : Easing {

        public SineEase() {
            
        }

        public override float EaseIn(float t) {
            return 1.0f - Mathf.Sin((1f-t) * Mathf.PI/2f);
        }
    }
}

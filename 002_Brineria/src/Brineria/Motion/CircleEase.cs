/*
 * A circular ease-in that clamps t to [0,1] and returns 1−√(1−t²); for example, t=0.6 gives 0.2.
 */
using UnityEngine;

namespace Brineria.Motion {
    public class CircleEase : Easing {
        
        public CircleEase() { }

        public override float EaseIn(float t) {
            t = Mathf.Max(0, Mathf.Min(1, t));
            return 1 - Mathf.Sqrt(1 - t*t);
        }
    }
}

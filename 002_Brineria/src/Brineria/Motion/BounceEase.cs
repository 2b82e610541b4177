/*
 * A bounce ease-in built from a series of parabolic arcs. Each arc is wider and higher than the
 * one before it by the factor `bouncy`, and the last arc is half an arc that reaches 1.
 */
using System;
using UnityEngine;

namespace Brineria.Motion {
    
    [Serializable]
    public class BounceEase : Easing  {
        [SerializeField]
        protected int bounces = 3;
        [SerializeField]
        protected float bouncy = 2.0f;

        public int Bounces {
            get { return bounces; }
            set { bounces = value; }
        }

        public float Bouncy {
            get { return bouncy; }
            set { bouncy = value; }
        }

        public override float EaseIn(float t) {
            // A negative bounce count is treated as 0.
            float bounces = Mathf.Max(0, this.bounces);
            // The base is kept above 1 so that 1−c is never zero and the logarithm base is valid.
            float c = Mathf.Max(1.0f + 1e-3f, this.bouncy);

            float denominator    = 1 - c;
            float normalisation  = 1/c;
            
            float n              = Mathf.Pow(c, bounces);
            // Total length in units of the first arc: a geometric sum over the arcs plus half of
            // the last one. With c=2 and 3 bounces: n=8, (1−8)/(1−2)=7, plus 4 gives 11.
            float totalLength    = (1-n)/denominator + n*0.5f;
            float scaledX        = t*totalLength;
            
            
            // Inverts the geometric sum to find which arc scaledX falls in; the integer part is
            // the arc index.
            float k              = Mathf.Log(-scaledX*(1-c) + 1, c);
            
            // n1 is the start index of the current arc and n2 is its end index.
            float n1             = Mathf.Floor(k);
            float n2             = n1 + 1;
            
            // a1 and a2 are the arc's start and end as a fraction of t. With c=2 and 3 bounces,
            // arc 0 runs from 0 to 1/11.
            float a1             = (1 - Mathf.Pow(c, n1))/(denominator*totalLength);
            float a2             = (1 - Mathf.Pow(c, n2))/(denominator*totalLength);

            var m                = (a1 + a2)*0.5f;

            float scaledOffset   = t - m;
            float start          = m - a1;

            // Arcs shrink by a factor of 1/c for each step before the last. Arc 0 in the example
            // has height 0.5³ = 0.125.
            float amplitude      = Mathf.Pow(normalisation, (bounces - n1));
            
            // The parabola is zero at both arc ends and equals `amplitude` at the midpoint m. With
            // the example at t=0 the offset is −start, so the result is 0.
            return -(amplitude/(start*start))*(scaledOffset - start)*(scaledOffset + start);
        }
    }
}

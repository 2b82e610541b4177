/*
 * Static ease helpers that each reuse one shared ease instance. Each call first writes its
 * parameters into that instance, then eases. The Timeline overloads read Normalized, and use 0
 * when the timeline is null. Mode-taking helpers default to EaseOut.
 */
using UnityEngine;

namespace Brineria.Motion {
    
    public static class EaseLibrary {

        #region Static reusable ease functions 

        /// <summary>
        /// These instances are shared by all callers; the values set by the last call stay on them
        /// until the next call overwrites them.
        /// </summary>
        private static readonly SineEase      sineEase    = new SineEase();
        private static readonly CurveEase     curveEase   = new CurveEase();
        private static readonly BackEase      backEase    = new BackEase();
        private static readonly BounceEase    bounceEase  = new BounceEase();
        private static readonly PowerEase     powerEase   = new PowerEase();
        
        #endregion
        
        public static float Linear(float normalizedTime) {
            // Clamps to [0,1] and applies no curve.
            return Mathf.Clamp01(normalizedTime);
        }

        public static float Sine(float normalizedTime, EasingMode easeMode = EasingMode.EaseOut) {
            return sineEase.Ease(normalizedTime, easeMode);
        }

        public static float Sine(this Timeline timeline, EasingMode easeMode = EasingMode.EaseOut) {
            // A null timeline is treated as time 0.
            return Sine(timeline != null ? timeline.Normalized : 0f, easeMode);
        }


        public static float Curve(float normalizedTime, AnimationCurve curve) {
            // The curve is assigned on every call, so passing null makes CurveEase return the time
            // unchanged.
            curveEase.Curve = curve;
            return curveEase.Ease(normalizedTime);
        }

        public static float Curve(this Timeline timeline, AnimationCurve curve) {
            return Curve(timeline != null ? timeline.Normalized : 0f, curve);
        }


        public static float Back(float normalizedTime, float amplitude, EasingMode easeMode = EasingMode.EaseOut) {
            // The amplitude is written to the shared BackEase before easing, replacing whatever
            // the previous call set.
            backEase.Amplitude = amplitude;
            return backEase.Ease(normalizedTime, easeMode);
        } 
        
        public static float Back(this Timeline timeline, float amplitude, EasingMode easeMode = EasingMode.EaseOut) {
            return Back(timeline != null ? timeline.Normalized : 0f, amplitude, easeMode);
        }


        public static float Bounce(float normalizedTime, int bounces, float bouncy, EasingMode easeMode = EasingMode.EaseOut) {
            // Both bounce parameters are reset on each call, so no values carry over from an
            // earlier call.
            bounceEase.Bounces = bounces;
            bounceEase.Bouncy = bouncy;
            return bounceEase.Ease(normalizedTime, easeMode);
        }
        
        public static float Bounce(this Timeline timeline, int bounces, float bouncy, EasingMode easeMode = EasingMode.EaseOut) {
            return Bounce(timeline != null ? timeline.Normalized : 0f, bounces, bouncy, easeMode);
        }


        public static float Power(float normalizedTime, float power, EasingMode easeMode = EasingMode.EaseOut) {
            // Power is clamped at 0 inside PowerEase.EaseIn, not here.
            powerEase.Power = power;
            return powerEase.Ease(normalizedTime, easeMode);
        }
        
        public static float Power(this Timeline timeline, float power, EasingMode easeMode = EasingMode.EaseOut) {
            return Power(timeline != null ? timeline.Normalized : 0f, power, easeMode);
        }


    }
}

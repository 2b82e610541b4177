/*
 * Chainable extension setters for UniversalEase, plus two functions that turn an ease-in curve
 * into in, out or in-out easing. The setters return the same instance, or null for a null input.
 * The Ease functions clamp time to [0,1] and then apply the mode. The delegate overload returns
 * the input unchanged when no function is given, while the IEasingMath overload throws on a null
 * instance.
 */
using System;
using UnityEngine;

namespace Brineria.Motion {
    public static class EaseTools {

        #region Static methods to initialize UniversalEasing parameters

        /// <summary>
        /// Selects <see cref="EaseType.Sine"/> easing.
        /// </summary>
        public static UniversalEase UseSineEase(this UniversalEase instance, EasingMode easeMode = EasingMode.EaseOut) {
            // A null instance returns null, so a chain of calls on null yields null instead of
            // throwing.
            if ( instance == null ) return null;
            instance.EaseMode = easeMode;
            instance.EaseType = EaseType.Sine;
            return instance;
        }
        
        /// <summary>
        /// Selects <see cref="EaseType.Back"/> easing.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="amplitude">Overshot amplitude</param>
        /// <param name="easeMode">Easing mode</param>
        /// <returns></returns>
        public static UniversalEase UseBackEase(this UniversalEase instance, float amplitude = 1.0f, EasingMode easeMode = EasingMode.EaseOut) {
            if ( instance == null ) return null;
            instance.EaseMode         = easeMode;
            instance.EaseType         = EaseType.Back;
            // The Options getter creates the options object if it is missing, so this assignment
            // always has a target.
            instance.Options.Amplitude = amplitude;
            return instance;
        }

        /// <summary>
        /// Selects <see cref="EaseType.Curve"/> easing.
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="curve"></param>
        /// <returns></returns>
        public static UniversalEase UseCurveEase(this UniversalEase instance, AnimationCurve curve) {
            if ( instance == null ) return null;
            // EaseMode is left as it was; UniversalEase ignores the mode for curves.
            instance.EaseType      = EaseType.Curve;
            instance.Options.Curve = curve;
            return instance;
        }
        #endregion

        /// <summary>
        /// Ease with provided in-ease function and ease mode
        /// </summary>
        public static float Ease(float normalizedTime, EasingMode mode, Func<float, float> easeIn) {
            // With no function the input is returned unclamped.
            if ( easeIn == null ) return normalizedTime;
            
            // Normalize value
            if ( normalizedTime < 0.0f ) {
                // NaN fails both comparisons and passes through unclamped.
                normalizedTime = 0.0f;
            } else if ( normalizedTime >= 1.0f ) {
                normalizedTime = 1.0f;
            }

            switch ( mode ) {
                case EasingMode.EaseIn:
                    return easeIn(normalizedTime);
                case EasingMode.EaseOut:
                    // Mirrors the ease-in curve. With easeIn(t)=t² and t=0.25: 1 − 0.75² = 0.4375.
                    return 1.0f - easeIn(1.0f - normalizedTime);
                case EasingMode.EaseInOut:
                    if (normalizedTime < 0.5f) {
                        // The first half runs the ease-in curve at double speed and scales it by
                        // half. With t² and t=0.25: 0.25·0.5 = 0.125.
                        return easeIn(normalizedTime * 2.0f) * 0.5f;
                    }
                    // The second half is the mirrored curve shifted up by 0.5. With t² and t=0.75:
                    // (1 − 0.25)·0.5 + 0.5 = 0.875. Both halves give 0.5 at t=0.5 when
                    // easeIn(1)=1.
                    return (1.0f - easeIn((1.0f - normalizedTime) * 2.0f)) * 0.5f + 0.5f;
                default:
                    // Any value outside the three modes throws.
                    throw new ArgumentOutOfRangeException("mode", mode, string.Empty);
            }
        }

        /// <summary>
        /// Ease with in-ease function and ease mode
        /// </summary>
        public static float Ease(this IEasingMath instance, float normalizedTime, EasingMode mode) {
            if ( instance == null ) throw new ArgumentNullException("instance");
            // Normalize value
            if ( normalizedTime < 0.0f ) {
                normalizedTime = 0.0f;
            } else if ( normalizedTime >= 1.0f ) {
                normalizedTime = 1.0f;
            }

            switch ( mode ) {
                case EasingMode.EaseIn:
                    return instance.EaseIn(normalizedTime);
                case EasingMode.EaseOut:
                    // This is the same mirror as the delegate overload, calling the instance's
                    // EaseIn.
                    return 1.0f - instance.EaseIn(1.0f - normalizedTime);
                case EasingMode.EaseInOut:
                    if (normalizedTime < 0.5f) {
                        return instance.EaseIn(normalizedTime * 2.0f) * 0.5f;
                    }
                    return (1.0f - instance.EaseIn((1.0f - normalizedTime) * 2.0f)) * 0.5f + 0.5f;
                default:
                    throw new ArgumentOutOfRangeException("mode", mode, string.Empty);
            }
        }
    }
}

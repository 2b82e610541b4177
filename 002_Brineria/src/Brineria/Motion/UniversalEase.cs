using System;
using UnityEngine;

namespace Brineria.Motion {

    [Serializable]
    public class UniversalEase : IEasing {
        [SerializeField]
        protected EaseOptions options;
        [Tooltip("Defines the easing function type")]
        [SerializeField]
        protected EaseType    easeType = EaseType.Sine;
        [Tooltip("Defines how the animation interpolates")]
        [SerializeField]
        protected EasingMode  easeMode = EasingMode.EaseOut;

        public UniversalEase() {}

        /// <summary>
        /// Type of easing function to use
        /// </summary>
        public EaseType EaseType {
            get { return easeType; }
            set { easeType = value; }
        }

        /// <summary>
        /// Type of interpolation to use
        /// </summary>
        public EasingMode EaseMode {
            get { return easeMode; }
            set { easeMode = value; }
        }

        /// <summary>
        /// Easing options (were you define curve or any parameters for easing functions)
        /// </summary>
        public EaseOptions Options {
            // Created on first read, so the Use*Ease helpers can write options on a fresh
            // instance.
            get { return options ?? (options = new EaseOptions()); }
            set { options = value; }
         }

        /// <summary>
        /// Reads through the Options property, so Curve, Back and Bounce use default options if
        /// none were set. EaseType.Linear and the Curve type ignore easeMode.
        /// </summary>
        public float Ease(float normalizedTime) {
            switch ( this.easeType ) {
                case EaseType.None:
                    return normalizedTime;
                case EaseType.Linear:
                    return EaseLibrary.Linear(normalizedTime);
                case EaseType.Sine:
                    return EaseLibrary.Sine(normalizedTime, easeMode);
                case EaseType.Curve:
                    return EaseLibrary.Curve(normalizedTime, Options.Curve);
                case EaseType.Back:
                    return EaseLibrary.Back(normalizedTime, Options.Amplitude, easeMode);
                case EaseType.Bounce:
                    return EaseLibrary.Bounce(normalizedTime, Options.Bounces, Options.Bouncy, easeMode);
                default:
                    return normalizedTime;
            }
        }
    }
}

/*
 * Base for easings whose subclasses implement only EaseIn on [0,1]. The stored mode, EaseOut by
 * default, and the clamping are applied through EaseTools.Ease.
 */
using System;
using UnityEngine;

namespace Brineria.Motion {

    [Serializable]
    public abstract class Easing : IEasing, IEasingMath {
        
        [SerializeField]
        protected EasingMode easeMode = EasingMode.EaseOut;

        protected Easing() { }

        public EasingMode  EaseMode {
            get { return easeMode; }
            set { easeMode = value; }
        }
        
        public float Ease(float normalizedTime) {
            return EaseTools.Ease(this, normalizedTime, easeMode);
        }

        /// <summary>
        /// Uses the given mode for this call only; the stored easeMode is not changed.
        /// </summary>
        public float Ease(float normalizedTime, EasingMode easeMode) {
            return EaseTools.Ease(this, normalizedTime, easeMode);
        }
        
        public abstract float EaseIn(float t);

    }
}

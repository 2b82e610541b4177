using System;
using UnityEngine;

namespace Brineria.Motion {

    /// <summary>
    /// Container for easing options
    /// </summary>
    [Serializable]
    public class EaseOptions  {
        [SerializeField]
        protected AnimationCurve curve;
        /// <summary>
        /// These defaults have to match the values that Clear sets.
        /// </summary>
        [SerializeField]
        protected float amplitude = 1f;
        [SerializeField]
        protected int   bounces   = 3;
        [SerializeField]
        protected float bouncy    = 2;

        /// <summary>
        /// Curve
        /// </summary>
        public AnimationCurve Curve {
            get { return curve; }
            set { curve = value; }
        }

        /// <summary>
        /// Amplitude (for <see cref="Motion.EaseType.Back"/>). 
        /// Overshot is removed if value is 0. Default value is 1.
        /// </summary>
        public float Amplitude {
            get { return amplitude; }
            set { amplitude = value; }
        }

        /// <summary>
        /// Bounces (for <see cref="Motion.EaseType.Bounce"/>)
        /// </summary>
        public int Bounces {
            get { return bounces; }
            set { bounces = value; }
        }

        /// <summary>
        /// Bouncy (for <see cref="Motion.EaseType.Bounce"/>)
        /// </summary>
        public float Bouncy {
            get { return bouncy; }
            set { bouncy = value; }
        }

        #region Methods 

        /// <summary>
        /// Reset properties
        /// </summary>
        public void Clear() {
            curve     = null;
            amplitude = 1.0f;
            bounces   = 3;
            bouncy    = 2.0f;
        }
        
        #endregion
    }
}

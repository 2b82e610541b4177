/*
 * Pulses a HUD element's scale when items arrive: each Play grows it a step up to a cap, and a
 * coroutine shrinks it back toward its starting size.
 */
using UnityEngine;
using System.Collections;
using Brineria.UI.uGUI;
using Promises;
using BRARIMEX;

namespace Project.Game.UI.uGUI.Windows.HUD
{
    public class ReceiveItemHudAnimation : MonoBehaviour
    {
        private float scaleCap = 1.5f;
        private float scaleIncreasePerHit = 0.07f;
        private float startingScale = 1f;
        private float timeBeforeReturnToNormal = 1f;
        private float decreasePerFrame = 0.4f;

        protected bool grow = false;

        protected float nextTimeStartDecreasing = 0f;
        private IPromise animationRunner;

        /// <summary>
        /// A running routine is reused and only flagged, so several calls in one frame give a
        /// single step.
        /// </summary>
        public void Play ( ) {
            if ( animationRunner == null || animationRunner.IsResolved() ) {
                animationRunner = PromiseHelpers.AsPromise( AnimationRoutine() );
            }

            grow = true;
        }

        public IEnumerator AnimationRoutine ( ) {
            // Starting at MaxValue keeps the routine alive at normal size until the first hit is
            // handled.
            nextTimeStartDecreasing = float.MaxValue;
            while ( enabled ) {
                if ( grow ) {
                    grow = false;
                    Vector3 currentScale = transform.localScale;
                    Vector3 nextScale = currentScale + new Vector3 ( scaleIncreasePerHit, scaleIncreasePerHit, scaleIncreasePerHit );
                    // A step is skipped when it would reach 1.5 on x, e.g. from 1.47 the next 1.54
                    // is not applied.
                    if ( nextScale.x < scaleCap ) {
                        transform.localScale = nextScale;
                    }

                    nextTimeStartDecreasing = Time.time + timeBeforeReturnToNormal;
                } else if ( transform.localScale.magnitude > new Vector3 ( startingScale, startingScale, startingScale ).magnitude ) {
                    float minusVal = decreasePerFrame * Time.deltaTime;
                    transform.localScale -= new Vector3 ( minusVal, minusVal, minusVal );
                } else if ( nextTimeStartDecreasing < Time.time ) {
                    yield break;
                }
                yield return null;
            }
        }
    }
}

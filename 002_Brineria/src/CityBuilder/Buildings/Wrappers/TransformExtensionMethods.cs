/*
 * Animation helpers for Transforms. The LinearSmooth methods set the start value and run a
 * Timeline. On every poll of a PromiseHelpers.WhenFunc predicate they advance it by Time.deltaTime
 * and write the eased scale, position or rotation, and they return a cancelable promise.
 * TweenHeight and the look-at coroutines move or turn one step per yielded frame, while
 * InstaHorizontalLookAt turns at once. The animation loops check for a destroyed transform and
 * stop writing to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CityBuilder.Buildings;
using Brineria.Motion;
using Promises;
using BRARIMEX;
using UnityEngine;

namespace CityBuilder.Buildings.Wrappers
{
    public static class TransformExtensionMethods
    {
        static NameAnimationCurve _movementCurve;
        /// <summary>
        /// Vertical distance TweenHeight covers per frame, in world units; it is static and
        /// writable, so a change affects every later call.
        /// </summary>
        public static float step = 0.8f;
        /// <summary>
        /// Depth-first, pre-order search that returns the first transform whose name equals name,
        /// the target itself included, or null when nothing in the subtree matches.
        /// </summary>
        public static Transform Search(this Transform target, string name) {
            if (target.name == name) return target;

            for (var i = 0; i < target.childCount; ++i) {
                var result = Search(target.GetChild(i), name);
                if (result != null) return result;
            }

            return null;
        }


        public static Promises.ICancelablePromise LinearSmoothScale(this Transform transform, Vector3 from, Vector3 to, float time, IEasing ease = null)
        {
            // The promise is created first so that a null transform rejects it at once instead of
            // throwing.
            var promise = new CancelableDeferred();

            if (transform == null)
            {
                promise.Reject("LinearSmoothScale: The provided transform is null");
                return promise;
            }

            //init position
            transform.localScale = from;
            
            var timeline = new Timeline
            {
                Duration = time,
            };

            // An omitted ease falls back to a sine ease-in-out; the other LinearSmooth methods use
            // the same default.
            if (ease == null)
            {
                ease = new SineEase()
                {
                    EaseMode = EasingMode.EaseInOut,
                };
            }

            timeline.Play();
            // Returning true ends polling: when the transform is destroyed, when the promise was
            // canceled, or when Advance reports that the timeline finished. Each poll eases the
            // normalized time and lerps the local scale from from to to.
            PromiseHelpers.WhenFunc(() =>
            {
                if (transform == null)
                {
                    return true;
                }

                if (promise.IsCanceled)
                {
                    return true;
                }

                bool goOn = timeline.Advance(Time.deltaTime);
                var ease_pos = timeline.Evaluate(ease);
                transform.localScale = Tween.Lerp(from, to, ease_pos);
                return !goOn;
            }).Done(() =>
            {
                // A canceled promise is never resolved, while a destroyed transform still leads to
                // Resolve.
                if (!promise.IsCanceled)
                {
                    promise.Resolve();
                }
            });

            return promise;
        }

        public static Promises.ICancelablePromise LinearSmoothMove(this Transform transform, Vector3 from, Vector3 to, float time, IEasing ease = null)
        {
            var promise = new CancelableDeferred();

            if (transform == null)
            {
                promise.Reject("LinearSmoothMove: The provided transform is null");
                return promise;
            }

            //init position
            transform.position = from;

            var timeline = new Timeline
            {
                Duration = time,
            };

            if (ease == null)
            {
                ease = new SineEase()
                {
                    EaseMode = EasingMode.EaseInOut,
                };
            }

            timeline.Play();
            // Same polling loop as LinearSmoothScale, writing world position instead of local
            // scale.
            PromiseHelpers.WhenFunc(() =>
            {
                if (transform == null)
                {
                    return true;
                }

                if (promise.IsCanceled)
                {
                    return true;
                }

                bool goOn = timeline.Advance(Time.deltaTime);
                var ease_pos = timeline.Evaluate(ease);
                transform.position = Tween.Lerp(from, to, ease_pos);
                return !goOn;
            }).Done(() =>
            {
                if (!promise.IsCanceled)
                {
                    promise.Resolve();
                }
            });

            return promise;
        }

        //smooth linear rotation
        public static Promises.ICancelablePromise LinearSmoothRotate(this Transform transform, Quaternion from, Quaternion to, float time, IEasing ease = null)
        {
            //init rotation
            transform.rotation = from;

            var timeline = new Timeline
            {
                Duration = time,
            };

            if (ease == null)
            {
                ease = new SineEase()
                {
                    EaseMode = EasingMode.EaseInOut,
                };
            }

            timeline.Play();

            var promise = new CancelableDeferred();
            PromiseHelpers.WhenFunc(() =>
            {
                if (transform == null)
                {
                    return true;
                }

                if (promise.IsCanceled)
                {
                    return true;
                }

                bool goOn = timeline.Advance(Time.deltaTime);
                var ease_rotation = timeline.Evaluate(ease);
                // Quaternion.Lerp blends the two rotations by the eased fraction, in the same loop
                // as the position tween.
                transform.rotation = Quaternion.Lerp(from, to, ease_rotation);
                return !goOn;
            }).Done(() =>
            {
                if (!promise.IsCanceled)
                {
                    promise.Resolve();
                }
            });

            return promise;
        }

        //smooth linear rotation
        public static Promises.ICancelablePromise LinearSmoothRotateAround(this Transform transform, Vector3 point, float deg, float time, IEasing ease = null)
        {
            // Captured on the first poll, not at call time, so the sweep starts from the yaw the
            // transform has when the animation actually begins.
            float? origin_deg = null;

            var timeline = new Timeline
            {
                Duration = time,
            };

            if (ease == null)
            {
                ease = new SineEase()
                {
                    EaseMode = EasingMode.EaseInOut,
                };
            }

            timeline.Play();

            var promise = new CancelableDeferred();
            PromiseHelpers.WhenFunc(() =>
            {
                if (transform == null)
                {
                    return true;
                }

                if (promise.IsCanceled)
                {
                    return true;
                }

                bool goOn = timeline.Advance(Time.deltaTime);
                var ease_rotation = timeline.Evaluate(ease);

                if (!origin_deg.HasValue)
                    origin_deg = transform.eulerAngles.y;
                var start_deg = transform.eulerAngles.y;
                // deg is a target yaw, not an offset. LerpAngle takes the shorter way from
                // origin_deg to deg, and only the gap to the current yaw is applied. Example:
                // origin 0, deg 90 and ease 0.5 give 45; with a current yaw of 30 the transform
                // turns 15 degrees.
                var lerped_deg = Mathf.LerpAngle(origin_deg.Value, deg, ease_rotation);
                var diff = lerped_deg - start_deg;

                // RotateAround about world up changes position as well as yaw, so the transform
                // orbits point.
                transform.RotateAround(point, Vector3.up, diff);
                return !goOn;
            }).Done(() =>
            {
                if (!promise.IsCanceled)
                {
                    promise.Resolve();
                }
            });

            return promise;
        }

        /// <summary>
        /// lookAtLock is read again after every position step, so the facing follows a point that
        /// may move; a null function or null result leaves the rotation unchanged.
        /// </summary>
        public static Promises.ICancelablePromise LinearSmoothMove(this Transform transform, 
            Vector3 from, Vector3 to, Func<Vector3?> lookAtLock, float time, IEasing ease = null)
        {
            //init position
            transform.position = from;

            // Faces the lock point at the start position before the first poll.
            InstaHorizontalLookAt(transform, lookAtLock);

            var timeline = new Timeline
            {
                Duration = time,
            };

            if (ease == null)
            {
                ease = new SineEase()
                {
                    EaseMode = EasingMode.EaseInOut,
                };
            }

            timeline.Play();
            var promise = new CancelableDeferred();
            PromiseHelpers.WhenFunc(() =>
            {
                // A destroyed transform ends polling, as in the other overloads.
                if (transform == null)
                {
                    return true;
                }

                if (promise.IsCanceled)
                {
                    return true;
                }

                bool goOn = timeline.Advance(Time.deltaTime);
                var ease_pos = timeline.Evaluate(ease);
                transform.position = Tween.Lerp(from, to, ease_pos);

                InstaHorizontalLookAt(transform, lookAtLock);

                return !goOn;
            }).Done(() =>
            {
                if (!promise.IsCanceled)
                {
                    promise.Resolve();
                }
            });

            return promise;
        }

        /// <summary>
        /// Runs the single-transform TweenHeight for every transform in lockstep, with arrivalValue
        /// choosing each end height, and ends after a frame in which none advanced.
        /// </summary>
        public static IEnumerator TweenHeight(IEnumerable<Transform> transforms,
            Func<Transform, float> arrivalValue,
            AnimationCurve curve)
        {
            var mTweens = transforms.Select(item => TweenHeight(item, arrivalValue(item)));
            // The enumerators have to be held in a list so the same instances advance every round;
            // enumerating Select again would create fresh tweens.
            var mEnumerators = mTweens as IList<IEnumerator> ?? mTweens.ToList();
            bool mMoveNext;
            do {
                mMoveNext = false;
                for (var mIndex = 0; mIndex < mEnumerators.Count; mIndex++) {
                    var mEnumerator = mEnumerators[mIndex];
                    mMoveNext |= mEnumerator.MoveNext();
                }
                yield return null;
            } while (mMoveNext);
        }

        /// Usage
        /// StartCoroutine(TweenHeight(transform, additionalHeightRequired * _verticalMovementCurve.Evaluate(normalized)));
        public static IEnumerator TweenHeight(this Transform transform, float endValue)
        {
            var start = transform.position.y;

            // Whole steps only: start 0, endValue 2 and step 0.8 give 2.5, truncated to 2, so the
            // frames set y to 0 and 0.8 and the final line snaps to 2. A gap smaller than step
            // gives no steps, only the snap.
            var times = (int) (BRARIMEXMath.Abs(start - endValue) / step);
            var yStep = start < endValue ? step : -step;
            for (var i = 0; i < times; i++) {
                // A destroyed transform ends the coroutine without the final snap.
                if (!transform)
                    yield break;

                var p = transform.position;

                p.y = start + yStep * i;

                transform.position = p;

                yield return null;
            }

            if (transform)
                transform.position = new Vector3(transform.position.x, endValue, transform.position.z);
        }

        public static void InstaHorizontalLookAt(this Transform first, Func<Vector3?> second)
        {
            if (first == null || second == null)
                return;

            var maybe = second();
            if (!maybe.HasValue)
                return;
                
            var value = maybe.Value;

            // The target's height is replaced with the transform's own y, so LookAt changes only
            // the yaw and never tilts.
            first.LookAt(new Vector3(value.x, first.position.y, value.z));
        }

        public static IEnumerator HorizontalLookAt(this Transform transform, Func<Vector3?> second, float time = 0.3f)
        {
            if (transform == null)
                yield break;

            // start is read before LookAt writes the final facing at once. finish is taken from
            // that result, and the loop then tweens from start toward it.
            var start = transform.eulerAngles;

            var maybe = second();
            if (!maybe.HasValue)
                yield break;

            transform.LookAt(new Vector3(maybe.Value.x, transform.position.y, maybe.Value.z));
            var finish = transform.eulerAngles;

            var timeline = new Timeline() { Duration = time };
            var ease = new SineEase() { EaseMode = EasingMode.EaseInOut };

            timeline.Play();

            // Writes eased angles each frame; the loop exits on the frame Advance returns false
            // without writing on that frame.
            while (timeline.Advance(Time.deltaTime)) {
                if (transform == null)
                    break;

                transform.eulerAngles = Tween.LerpEuler(start, finish, ease.Ease(timeline.Normalized));

                yield return null;
            }
        }

        public static IEnumerator SetHorizontalEuler(this Transform transform, Vector3 finish, float time = 0.3f)
        {
            if (transform == null) {
                Debug.Log("Trying to set rotation to a null transform");
                yield break;
            }

            var start = transform.rotation.eulerAngles;
            // Only the target yaw is kept, while start keeps its full Euler angles, so any x or z
            // tilt is eased to zero along with the turn.
            finish = new Vector3(0f, finish.y, 0f);

            var timeline = new Timeline() { Duration = time };
            var ease = new SineEase() { EaseMode = EasingMode.EaseInOut };

            timeline.Play();

            while (timeline.Advance(Time.deltaTime) && transform != null) {
                if (transform == null)
                    yield break;

                transform.eulerAngles = Tween.LerpEuler(start, finish, ease.Ease(timeline.Normalized));

                yield return null;
            }
        }
    }
}

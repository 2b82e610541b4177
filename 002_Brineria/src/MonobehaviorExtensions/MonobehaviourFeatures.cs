/*
 * Coroutine and transform helpers for MonoBehaviours. The DoWhen family polls a condition once per
 * frame, at end of frame, and runs an action once it holds; the interruption variant abandons the
 * wait when its check returns true. StaticDoWhen runs the same routine on RoutineRunner instead of
 * a caller's behaviour. ChangeValueOverTime feeds an action evenly spaced values over a frame
 * count estimated from the current frame time. GetTotalBounds and GetIconMountingPoint measure the
 * renderers under an object's root, and ChildTo reparents a transform and sets its local pose,
 * returning false on null input.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BRARIMEX.Unity;
using BRARIMEX.Utility;
using UnityEngine;
using UnityObject = UnityEngine.Object;

namespace MonobehaviorExtensions
{
    public static class MonobehaviourFeatures
    {
        public static void DoWhen(this MonoBehaviour pMonoBehaviour, Func<bool> pWhen, Action pAction)
        {
            // The coroutine runs on the given behaviour, so it stops if that behaviour is
            // destroyed or its GameObject is deactivated.
            pMonoBehaviour.StartCoroutine(DoWhen(pWhen, pAction));
        }

        static IEnumerator DoWhen(Func<bool> pWhen, Action pAction)
        {
            // The condition is checked before any wait. An already true condition therefore runs
            // the action during the StartCoroutine call itself.
            while (!pWhen())
                yield return new WaitForEndOfFrame();

            if (pAction != null)
                pAction();
        }


        public static void DoWhen(this MonoBehaviour pMonoBehaviour, Func<bool> pWhen, Action pAction, Func<bool> pInteruption)
        {
            pMonoBehaviour.StartCoroutine(DoWhen(pWhen, pAction, pInteruption));
        }

        public static void StaticDoWhen(Func<bool> pWhen, Action pAction, Func<bool> pInteruption = null)
        {
            // A null interruption means the wait can never be cancelled.
            RoutineRunner.StartCoroutine(DoWhen(pWhen, pAction, pInteruption));
        }

        static IEnumerator DoWhen(Func<bool> pWhen, Action pAction, Func<bool> pInteruption)
        {
            while (!pWhen())
            {
                // Interruption is checked before each wait and once more after the condition
                // becomes true, so an interruption that arrives in the same frame still cancels
                // the action.
                if ((pInteruption != null) && pInteruption())
                    yield break;

                yield return new WaitForEndOfFrame();
            }

            if ((pInteruption != null) && pInteruption())
                yield break;

            if (pAction != null)
                pAction();
        }
        
        public static void ChangeValueOverTime(this MonoBehaviour monoBehaviour, float startValue, float endValue, float duration, Action<float> action)
        {
            monoBehaviour.StartCoroutine(ChangeValueOverTime(startValue, endValue, duration, action));
        }
        
        static IEnumerator ChangeValueOverTime(float startValue, float endValue, float duration, Action<float> action)
        {
	        // The step count comes from the last frame's deltaTime. For example, 1 s at 0.02 s per
	        // frame gives 50 steps, each adding (end - start) / 50.
	        int mFrameAmount = (int)(duration / Time.deltaTime);
	        for (int i = 0; i < mFrameAmount; i++)
	        {
                // With a null action nothing is yielded, so the whole routine finishes at once
                // without effect.
                if (action != null)
                {
                    // Values run from startValue up to one step short of endValue; endValue itself
                    // is passed once after the loop, even for a duration shorter than one frame.
                    action((startValue + ((endValue - startValue)/ mFrameAmount) * i));
                    yield return new WaitForEndOfFrame();
                }
            }

            if (action != null)
                action(endValue);
        }

        /// <summary>
        /// Measures from the root of g's hierarchy, not from g, so g's parents and siblings are
        /// included.
        /// </summary>
        public static Bounds GetTotalBounds(this MonoBehaviour behaviour, GameObject g = null)
        {
            if (g == null)
                g = behaviour.gameObject;

            if (g == null)
                return new Bounds();

            g = g.transform.root.gameObject;
            
            Renderer[] rendererArray = g.GetComponentsInChildren<Renderer>();
            if (rendererArray.Length == 0)
                return new Bounds();
            
            var boundsList = new List<Bounds>();

            foreach (Renderer renderer in rendererArray)
            {
                if (renderer is SkinnedMeshRenderer)
                {
                    var skinnedMeshRenderer = (SkinnedMeshRenderer)renderer;
                    // Bounds are read with updateWhenOffscreen switched on, and it is then set to
                    // false, whatever it was before.
                    skinnedMeshRenderer.updateWhenOffscreen = true;
                    boundsList.Add(skinnedMeshRenderer.bounds);
                    skinnedMeshRenderer.updateWhenOffscreen = false;
                }
                else
                {
                    boundsList.Add(renderer.bounds);
                }
            }
            
            // Starts from the first renderer's bounds, so the result does not stretch to the world
            // origin as a default Bounds would. Encapsulating that first entry again changes
            // nothing.
            var firstBound = boundsList[0];
            foreach (Bounds bound in boundsList)
            {
                firstBound.Encapsulate(bound);
            }

            return firstBound;
        }

        /// <summary>
        /// Every call creates a new empty GameObject as a child of g and returns its transform. The
        /// bounds come from b's root hierarchy; g only sets the parent.
        /// </summary>
        public static Transform GetIconMountingPoint(this MonoBehaviour b, GameObject g = null)
        {
            if (b == null)
                return null;
            
            if (g == null)
                g = b.gameObject;

            var mBuildingbounds = b.GetTotalBounds();
            
            // Places the point 4 units above the top of the bounds. For example, centre y 2 and
            // extents y 3 give y 9.
            var mediaPlayerMountPoint = new GameObject
            {
                transform =
                {
                    parent = g.transform,
                    position = mBuildingbounds.center + new Vector3(0, (mBuildingbounds.extents.y + 4), 0)
                }
            }.transform;

            return mediaPlayerMountPoint;
        }

        /// <summary>
        /// The parent is set before the local values, so the angles and position are applied
        /// relative to the new parent. The defaults put the child at the parent's origin with zero
        /// rotation.
        /// </summary>
        public static bool ChildTo(this Transform transform, Transform parent, Vector3 localPosition = default(Vector3), Vector3 localEulerAngles = default(Vector3))
	    {
	        if (parent == null)
	        {
	            Debug.LogError("Attempting to child to a parent that is null");
	            return false;
	        }
	        if (transform == null)
	        {
	            Debug.LogError("Attempting to child a GameObject that is null ");
	            return false;
	        }
		    transform.parent = parent;
		    transform.localEulerAngles = localEulerAngles;
            transform.localPosition = localPosition;
	        return true;
	    }

	    /// <summary>
	    /// These wrappers return false without logging when either argument is null, because
	    /// &amp;&amp; stops before the core overload runs.
	    /// </summary>
	    public static bool ChildTo(this Transform transform, GameObject parent, Vector3 localPosition = default(Vector3), Vector3 localEulerAngles = default(Vector3))
        {
            return	(transform != null) &&
                    (parent != null) &&
                    ChildTo(transform, parent.transform, localPosition, localEulerAngles);
        }

        public static bool ChildTo(this GameObject gameObject, GameObject parent, Vector3 localPosition = default(Vector3), Vector3 localEulerAngles = default(Vector3))
        {
            return	(gameObject != null) &&
                    (parent != null) &&
                    ChildTo(gameObject.transform, parent.transform, localPosition, localEulerAngles);
        }

        public static bool ChildTo(this GameObject gameObject, Transform parent, Vector3 localPosition = default(Vector3), Vector3 localEulerAngles = default(Vector3))
        {
            return	(gameObject != null) &&
                    (parent != null) &&
                    ChildTo(gameObject.transform, parent, localPosition, localEulerAngles);
        }

        /// <summary>
        /// Three-argument calls resolve here rather than to the overload with optional parameters.
        /// This one sets only the local position and leaves local rotation untouched.
        /// </summary>
        public static bool ChildTo(this Transform transform, Transform parent, Vector3 localPos)
	    {
	        if (parent == null)
	        {
	            Debug.LogError("Attempting to child to a parent that is null");
	            return false;
	        }
	        if (transform == null)
	        {
	            Debug.LogError("Attempting to child a GameObject that is null ");
	            return false;
	        }
		    transform.parent = parent;
		    transform.localPosition = localPos;
	        return true;
	    }


        public static bool ChildTo(this Transform transform, GameObject parent, Vector3 localPos)
        {
            return	(transform != null) &&
                    (parent != null) &&
                    ChildTo(transform, parent.transform, localPos);
        }

        /// <summary>
        /// These routes pass explicit zeros through the four-argument overloads, so both local
        /// position and local rotation are reset.
        /// </summary>
        public static bool ChildTo(this Transform transform, Transform parent)
        {
            return ChildTo(transform, parent, Vector3.zero, Vector3.zero);
        }

        public static bool ChildTo(this Transform transform, GameObject parent)
        {
            return ChildTo(transform, parent, Vector3.zero, Vector3.zero);
        }

        public static bool ChildTo(this GameObject gameObject, GameObject parent)
        {
            return ChildTo(gameObject, parent, Vector3.zero, Vector3.zero);
        }

        public static bool ChildTo(this GameObject gameObject, Transform parent)
        {
            return ChildTo(gameObject, parent, Vector3.zero, Vector3.zero);
        }
    }
}

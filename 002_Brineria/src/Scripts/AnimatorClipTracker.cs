using System.Collections.Generic;
using BRARIMEX;
using Promises;
using UnityEngine;

namespace Scripts
{
	/// <summary>
	/// Waits for an animation of a character to play through: a wait resolves once a matching
	/// state of the base layer has been entered and left again, or once its timeout has passed,
	/// whichever comes first. States are named after their clips.
	/// </summary>
	public class AnimatorClipTracker : MonoBehaviour
	{
		class Wait
		{
			public HashSet<int> hashes;
			public bool entered;
			public float deadline;
			public Deferred deferred;
		}

		public Animator animator;

		readonly List<Wait> waits = new List<Wait>();

		public static AnimatorClipTracker Get(GameObject gameObject)
		{
			var tracker = gameObject.GetComponent<AnimatorClipTracker>();
			return tracker != null ? tracker : gameObject.AddComponent<AnimatorClipTracker>();
		}

		Animator Animator
		{
			get
			{
				if (animator == null)
					animator = GetComponent<Animator>() ?? GetComponentInChildren<Animator>();
				return animator;
			}
		}

		public IPromise WaitFor(string name, AnimationStateSubscription.NameCheckPolicy policy, float timeout)
		{
			var wait = new Wait
			{
				hashes = new HashSet<int>(),
				deadline = Time.time + timeout,
				deferred = new Deferred(),
			};
			if (policy == AnimationStateSubscription.NameCheckPolicy.Equals)
			{
				wait.hashes.Add(Animator.StringToHash(name));
			}
			else
			{
				var controller = Animator != null ? Animator.runtimeAnimatorController : null;
				if (controller != null)
				{
					foreach (var clip in controller.animationClips)
					{
						if (clip != null && clip.name.Contains(name))
							wait.hashes.Add(Animator.StringToHash(clip.name));
					}
				}
			}
			waits.Add(wait);
			return wait.deferred;
		}

		void Update()
		{
			if (waits.Count == 0) return;
			int current = Animator != null ? Animator.GetCurrentAnimatorStateInfo(0).shortNameHash : 0;
			for (int i = waits.Count - 1; i >= 0; i--)
			{
				var wait = waits[i];
				bool inState = wait.hashes.Contains(current);
				if (inState) wait.entered = true;
				if ((wait.entered && !inState) || Time.time >= wait.deadline)
				{
					waits.RemoveAt(i);
					wait.deferred.TryResolve();
				}
			}
		}

		void OnDestroy()
		{
			for (int i = 0; i < waits.Count; i++)
				waits[i].deferred.TryResolve();
			waits.Clear();
		}
	}
}

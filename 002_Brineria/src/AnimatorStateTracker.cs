using System.Collections.Generic;
using BRARIMEX;
using Promises;
using UnityEngine;

/// <summary>
/// Watches the base layer of an animator and resolves promises when a named state starts or ends.
/// </summary>
public class AnimatorStateTracker : MonoBehaviour
{
	class Subscription
	{
		public int stateHash;
		public bool waitForEnd;
		public bool entered;
		public Deferred deferred;
	}

	public Animator animator;

	readonly List<Subscription> subscriptions = new List<Subscription>();

	public static AnimatorStateTracker Get(GameObject gameObject)
	{
		var tracker = gameObject.GetComponent<AnimatorStateTracker>();
		return tracker != null ? tracker : gameObject.AddComponent<AnimatorStateTracker>();
	}

	void Awake()
	{
		if (animator == null)
			animator = GetComponent<Animator>() ?? GetComponentInChildren<Animator>();
	}

	/// <summary>
	/// Resolves once the state is playing (at once when it already is).
	/// </summary>
	public IPromise WaitForTransitionStart(string stateName)
	{
		return Subscribe(stateName, false);
	}

	/// <summary>
	/// Resolves once the state, after having played, has been left.
	/// </summary>
	public IPromise WaitForTransitionEnd(string stateName)
	{
		return Subscribe(stateName, true);
	}

	/// <summary>
	/// True once the named state is the current one and has played to its end.
	/// </summary>
	public bool PlaybackFinished(string stateName)
	{
		if (animator == null) return false;
		var info = animator.GetCurrentAnimatorStateInfo(0);
		return info.shortNameHash == Animator.StringToHash(stateName) && info.normalizedTime >= 1f;
	}

	IPromise Subscribe(string stateName, bool waitForEnd)
	{
		var subscription = new Subscription
		{
			stateHash = Animator.StringToHash(stateName),
			waitForEnd = waitForEnd,
			deferred = new Deferred(),
		};
		subscriptions.Add(subscription);
		Check();
		return subscription.deferred;
	}

	void Update()
	{
		Check();
	}

	void Check()
	{
		if (subscriptions.Count == 0 || animator == null) return;
		int current = animator.GetCurrentAnimatorStateInfo(0).shortNameHash;
		for (int i = subscriptions.Count - 1; i >= 0; i--)
		{
			var subscription = subscriptions[i];
			bool inState = current == subscription.stateHash;
			bool done;
			if (subscription.waitForEnd)
			{
				if (inState) subscription.entered = true;
				done = subscription.entered && !inState;
			}
			else
			{
				done = inState;
			}
			if (!done) continue;
			subscriptions.RemoveAt(i);
			subscription.deferred.TryResolve();
		}
	}

	void OnDestroy()
	{
		for (int i = 0; i < subscriptions.Count; i++)
			subscriptions[i].deferred.TryReject("tracker destroyed");
		subscriptions.Clear();
	}
}

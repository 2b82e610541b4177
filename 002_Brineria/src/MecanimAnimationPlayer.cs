/*
 * Drives a Mecanim Animator with playback entries from AnimatorSettings for the running
 * controller. Play sets a group's integer parameter to an entry's index and uses an
 * AnimatorStateTracker to wait for state transitions. A forced choice per action type, stored in
 * forcedPlaybackInfos, takes priority over random selection, and each finished playback is added
 * to history. Play stores a deferred promise so that Queue can wait for the current playback
 * before it starts the next one.
 */
using System.Collections;
using System.Collections.Generic;
using Brineria.Game.AI;
using Brineria.IO;
using Promises;
using BRARIMEX;
using BRARIMEX.Extensions;
using UnityEngine;

public class MecanimAnimationPlayer : MonoBehaviour {
	
	public AnimatorStateTracker tracker;
	
	private Animator _animatorComponent;
    public Animator AnimatorComponent {
		get { return _animatorComponent ?? (_animatorComponent = gameObject.GetComponent<Animator>()); }
	}
	
	private Promises.IPromise currentPlaybackPromise;
	
	public List<AnimationPlaybackInfo> history = new List<AnimationPlaybackInfo>();

	public Dictionary<string, AnimationPlaybackInfo> forcedPlaybackInfos = new Dictionary<string, AnimationPlaybackInfo>();

	/// <summary>
	/// Searches the whole hierarchy under the object's root, so any child object resolves to the
	/// same player. If there is no player, one is added to the first Animator found; null is
	/// returned when there is no Animator.
	/// </summary>
	public static MecanimAnimationPlayer Get(GameObject gameObject) {
		if(gameObject == null)
			return null;
		
		var root = gameObject.transform.root;
		var player = root.GetComponentInChildren<MecanimAnimationPlayer>();
		if(player != null)
			return player;

		var animator = root.GetComponentInChildren<Animator>();
		if(animator == null)
			return null;

		return animator.gameObject.AddComponent<MecanimAnimationPlayer>();
	}
	
	public static Promises.IPromise TryPlay(GameObject gameObject, string groupName)
	{
		var player = MecanimAnimationPlayer.Get(gameObject);
		if (player != null) {
			return player.Play(groupName).AsPromise();
		}
			
		return Defer.Reject ("FAILED_TO_GET_PLAYER");
	}

	public string DefaultStateName() {
		var animatorInfo = AnimatorSettings.Instance.GetByName(AnimatorComponent.runtimeAnimatorController.name);
		return animatorInfo.defaultState;
	}

	public static class Tags {
		
		public static readonly string Hire = "hire";

		public static readonly string Special = "special";
	}
	
	void Start() {
		if(gameObject.GetComponent<AnimationEventReceiver>() == null) {
			gameObject.AddComponent<AnimationEventReceiver>();
		}

		if(AnimatorComponent != null && AnimatorComponent.runtimeAnimatorController != null) {
		}
	}

	/// <summary>
	/// Compares the short name hash of layer 0's current state with every state name in every group
	/// of the controller's settings and returns the first match. Returns null when the controller
	/// has no settings or the state is not listed.
	/// </summary>
	public AnimationPlaybackInfo CurrentPlaybackInfo {
		get {
			if(AnimatorComponent == null || AnimatorComponent.runtimeAnimatorController == null)
				return null;

            var animatorlInfo = AnimatorSettings.Instance.GetByName(AnimatorComponent.runtimeAnimatorController.name);
			if(animatorlInfo == null)
				return null;

			var state = AnimatorComponent.GetCurrentAnimatorStateInfo(0);
			var stateHash = state.shortNameHash;

			foreach(var groupInfo in animatorlInfo.groupInfos) {
				foreach(var stateInfo in groupInfo.states) {
					if(Animator.StringToHash(stateInfo.stateName) == stateHash) {
						return stateInfo;
					}
				}
			}

			return null;
		}
	}

	public bool IsPlaying(string actionType) {
		if(CurrentPlaybackInfo == null)
			return false;

		return CurrentPlaybackInfo.groupName == actionType;
	}

	/// <summary>
	/// Scans history from newest to oldest, so the most recent matching playback is returned.
	/// </summary>
	public AnimationPlaybackInfo GetLast(System.Predicate<AnimationPlaybackInfo> predicate) {
		for(int i = history.Count - 1; i >= 0; i--) {
			if(predicate(history[i])) {
				return history[i];
			}
		}

		return null;
	}

	public AnimationPlaybackInfo GetLast(string type) {
		string _type = type;
		return GetLast(x => x.groupName == _type);
	}

	/// <summary>
	/// Picks a random entry for the action and stores it as the forced choice. If the predicate
	/// rejects every entry, it retries with all entries of the action. It returns null, and leaves
	/// any earlier forced choice in place, when a prerequisite is missing or the action has no
	/// entries.
	/// </summary>
	public AnimationPlaybackInfo ForceNext(string actionType, System.Predicate<AnimationPlaybackInfo> predicate = null) {
		string _action = actionType;
		if(string.IsNullOrEmpty(_action))
			return null;

        var settings = AnimatorSettings.Instance;
        if(settings == null)
            return null;

        var animator = AnimatorComponent;
        if(animator == null)
            return null;

        var controller = animator.runtimeAnimatorController;
        if(controller == null)
            return null;

        var playbackInfos = settings.GetPlaybackInfos(controller.name, _action, predicate);
        if(playbackInfos == null || playbackInfos.Count == 0) {
            // Try again without the predicate, since no playback matches it
            playbackInfos = settings.GetPlaybackInfos(controller.name, _action, x => true);
        }
        // If we still dont have one, there is no action with the given name
        if(playbackInfos == null || playbackInfos.Count == 0)
            return null;

		var forced = playbackInfos.GetRandom();
		forcedPlaybackInfos[_action] = forced;
		return forced;
	}
	
    /// <summary>
    /// Unlike ForceNext, this does not retry without the predicate, so when no entry is chosen the
    /// stored choice stays unchanged.
    /// </summary>
    public AnimationPlaybackInfo ForceNextStrict(string actionType, System.Predicate<AnimationPlaybackInfo> predicate = null) {
        var _action = actionType;
        if(AnimatorComponent == null || AnimatorComponent.runtimeAnimatorController == null || AnimatorComponent.runtimeAnimatorController.name == null)
            return null;
        
        if(string.IsNullOrEmpty(_action))
            return null;
        
        var playbackInfos = AnimatorSettings.Instance.GetPlaybackInfos(AnimatorComponent.runtimeAnimatorController.name, _action, predicate);
        var forced = playbackInfos.GetRandom();
        if(forced == null) return null;
        forcedPlaybackInfos[_action] = forced;
        return forced;
	}

	public AnimationPlaybackInfo ForcedPlaybackInfo(string actionType) {
		string _action = actionType;
		return forcedPlaybackInfos.TryGet(_action);
	}

    /// <summary>
    /// Keeps an existing forced choice and forces a new one only when none is stored.
    /// </summary>
    public AnimationPlaybackInfo GetOrSetNextForce(string actionType, System.Predicate<AnimationPlaybackInfo> predicate) {
        return ForcedPlaybackInfo(actionType) ?? (ForceNext(actionType, predicate));
    }

	public AnimationPlaybackInfo GetOrSetNextForce(string actionType) {
		var forced = ForcedPlaybackInfo(actionType);
		if(forced == null) {
			forced = ForceNext(actionType, x => true);
		}

		return forced;
	}

	/// <summary>
	/// Like GetOrSetNextForce, but an empty action name is logged as an error and returns null.
	/// </summary>
	public AnimationPlaybackInfo GetNext(string actionType, System.Predicate<AnimationPlaybackInfo> predicate = null) {
		string _action = actionType;
		if(string.IsNullOrEmpty(_action)) {
			Debug.LogError("Unable to get group name for action " + actionType);
			return null;
		}


		if(forcedPlaybackInfos.ContainsKey(_action)) {
			return forcedPlaybackInfos[_action];
		} else {
			return ForceNext(actionType, predicate);
		}
	}

	[System.Obsolete("Use play method with playback params")]
	public IEnumerator Play(string nextName, string waitFor = "idle", bool forceInstant = false, float timeout = -1) {
		var mecanimPlaybackParams = new MecanimPlaybackParams {
			actionType = nextName,
			forceInstant = forceInstant,
			timeout = timeout,
			waitFor = waitFor,
		};
		yield return Play(mecanimPlaybackParams);
    }
    
    /// <summary>
    /// The deferred is stored before any waiting, so Queue sees a pending playback. It resolves
    /// when no entry is found or after the inner playback finishes.
    /// </summary>
    public IEnumerator Play(MecanimPlaybackParams mecanimPlaybackParams) {
		if(AnimatorComponent == null || AnimatorComponent.runtimeAnimatorController == null) {
            yield break;
        }
        
		if(tracker == null)
			tracker = AnimatorStateTracker.Get(this.gameObject);
		
		var playbackPromise = new Deferred();
		currentPlaybackPromise = playbackPromise;

		var nextPlaybackInfo = GetNextAnimation(mecanimPlaybackParams);
		
		if(nextPlaybackInfo == null) {
			playbackPromise.Resolve();
			yield break;
		}
		
		yield return Play(nextPlaybackInfo, mecanimPlaybackParams);
		
		playbackPromise.Resolve();
	}
	
	/// <summary>
	/// Clears every group parameter first, so an index left over from an earlier action is not
	/// still set. Instant mode rebinds the animator and jumps straight to the state, with culling
	/// set so it animates even offscreen. Otherwise it sets the action parameter to the entry's
	/// index and waits for the transition into the entry's state.
	/// </summary>
	protected IEnumerator Play(AnimationPlaybackInfo nextPlaybackInfo, MecanimPlaybackParams mecanimPlaybackParams) {
		ResetParameters();
		
		if (nextPlaybackInfo.instant || mecanimPlaybackParams.forceInstant) {
			AnimatorComponent.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			AnimatorComponent.updateMode = AnimatorUpdateMode.Normal;
			AnimatorComponent.Rebind();
				
			AnimatorComponent.Play(nextPlaybackInfo.stateName);
			
			AnimatorComponent.SetInteger(nextPlaybackInfo.groupName, nextPlaybackInfo.index);
			
			// Non-looping entries set the parameter back to 0 and then wait for the transition
			// toward waitFor, which defaults to idle.
			if(!nextPlaybackInfo.loop) {
				AnimatorComponent.SetInteger(mecanimPlaybackParams.actionType, 0);
				yield return tracker.WaitForTransitionStart (mecanimPlaybackParams.waitFor);
			}

			history.Add(nextPlaybackInfo);
		} else {
			AnimatorComponent.SetInteger(mecanimPlaybackParams.actionType, nextPlaybackInfo.index);
				
			yield return tracker.WaitForTransitionStart(nextPlaybackInfo.stateName);
				
			if(!nextPlaybackInfo.loop) {
				AnimatorComponent.SetInteger(mecanimPlaybackParams.actionType, 0);
				
				// fireAndForget skips the wait for the return transition, so the coroutine ends as
				// soon as the state starts.
				if(!mecanimPlaybackParams.fireAndForget) {
					yield return tracker.WaitForTransitionStart(mecanimPlaybackParams.waitFor);
				}
			}

			history.Add(nextPlaybackInfo);
		}
	}
	
	/// <summary>
	/// A forced choice takes priority over random selection and is never cleared here, so it is
	/// reused for every later request for that action until it is replaced. Returns null when the
	/// controller has no settings, even if a forced choice exists.
	/// </summary>
	protected AnimationPlaybackInfo GetNextAnimation(MecanimPlaybackParams playbackParams) {
		if(AnimatorComponent == null || AnimatorComponent.runtimeAnimatorController == null)
			return null;

		var actionType = playbackParams.actionType;
		if(actionType.IsNullOrEmpty())
			return null;

		var forcedAction = forcedPlaybackInfos.TryGet(actionType);
		AnimationPlaybackInfo nextPlaybackInfo;

		var animatorInfo = AnimatorSettings.Instance.GetByName(AnimatorComponent.runtimeAnimatorController.name);
		if(animatorInfo == null) return null;
		if(forcedAction != null) {
			nextPlaybackInfo = forcedAction;
		} else {
            var list = AnimatorSettings.Instance.GetPlaybackInfos(AnimatorComponent.runtimeAnimatorController.name, actionType, a => a != null);
			
			if(list.IsNullOrEmpty())
				return null;
			
			nextPlaybackInfo = list.GetRandom();
		}
		
		return nextPlaybackInfo;
	}

	public IEnumerator Queue(string actionType, string waitFor = "idle") {
		var mecanimPlayback = new MecanimPlaybackParams {
			actionType = actionType,
			waitFor = waitFor
		};
		yield return Queue(mecanimPlayback);
	}

	/// <summary>
	/// Waits for a pending playback promise before playing; if there is none, it plays at once.
	/// </summary>
	public IEnumerator Queue(MecanimPlaybackParams mecanimPlayback) {
		if(currentPlaybackPromise == null || !BRARIMEX.Promise.IsPending(currentPlaybackPromise)) {
			yield return Play(mecanimPlayback).AsPromise();
			yield break;
		}

		yield return currentPlaybackPromise;
		yield return Play(mecanimPlayback).AsPromise();
	}
	
	/// <summary>
	/// With onlyForced set, does nothing unless every action already has a forced choice. It
	/// resolves all choices before touching the animator, then plays them in order, waiting for
	/// each state to start.
	/// </summary>
	public IEnumerator PlayeQueue(List<string> actionTypes, string waitFor = "idle", bool onlyForced = false) {
		var i = 0;
		if(onlyForced) {
			for(i = 0; i < actionTypes.Count; i++) {
				var actionType = actionTypes[i];
				var forced = forcedPlaybackInfos.TryGet(actionType);
				if(forced == null)
					yield break;
			}
		}

		var animationTracker = AnimatorStateTracker.Get(this.gameObject);
		if(tracker == null)
			tracker = animationTracker;
		
		var forcedStates = new List<AnimationPlaybackInfo>();
		for(i = 0; i < actionTypes.Count; i++) {
			var actionType = actionTypes[i];
			// Choices fixed here stay forced after the chain ends; one missing action stops the
			// chain before any parameter changes.
			var next = GetOrSetNextForce(actionType, x => true);
			if(next == null)
				yield break;
			
			forcedStates.Add(next);
		}

		ResetParameters();

		for(i = 0; i < forcedStates.Count; i++) {
			var thisState = forcedStates.GetByIndex(i);
			if(thisState == null)
				yield break;
		
			// Every entry except the last has its parameter cleared after its state starts; with
			// three actions, indices 0 and 1 take this branch.
			if(actionTypes.Count - 1 > i) {
				AnimatorComponent.SetInteger(thisState.groupName, thisState.index);
		
				yield return tracker.WaitForTransitionStart(thisState.stateName);
				
				AnimatorComponent.SetInteger(thisState.groupName, 0);
			} else {
				AnimatorComponent.SetInteger(thisState.groupName, thisState.index);
	
				yield return tracker.WaitForTransitionStart(thisState.stateName);
				
				if(!thisState.loop) {
					AnimatorComponent.SetInteger(thisState.groupName, 0);
				}
			}
		}
	}

	/// <summary>
	/// Sets the integer parameter of every group defined for the controller to 0. Names the
	/// Animator does not declare are skipped.
	/// </summary>
	public void ResetParameters() {
		var animator = AnimatorComponent;
		if(animator == null)
			return;
		
		var controller = animator.runtimeAnimatorController;
		if(controller == null)
			return;
		
		var animatorInfo = AnimatorSettings.Instance.GetByName(controller.name);

		if(animatorInfo == null)
			return;
		
		if(animatorInfo.groupInfos.IsNullOrEmpty())
			return;

		for(int i = 0; i < animatorInfo.groupInfos.Count; i++) {
			var parameterName = animatorInfo.groupInfos[i].groupName;
			if(!animator.HasParameter(parameterName))
				continue;
				
			animator.SetInteger(parameterName, 0);
		}
	}
}
/// <summary>
/// Options for one playback: actionType names the parameter and group, waitFor is the state awaited
/// after a non-looping entry, and forceInstant jumps straight to the state.
/// </summary>
public class MecanimPlaybackParams {
	public string actionType;
	public bool forceInstant;
	public bool fireAndForget;
	public string waitFor = "idle";
    public float timeout = -1;
}

/// <summary>
/// Wrappers that return a rejected promise when the player is null, instead of calling into it.
/// </summary>
public static class MecanimAnimationPlayerExtensions {
	public static IPromise TryPlay(this MecanimAnimationPlayer player, MecanimPlaybackParams mecanimPlaybackParams) {
		if(player != null) {
			return player.Play(mecanimPlaybackParams).AsPromise();
		} else {
			return BRARIMEX.Defer.Reject();
		}
	}

	public static IPromise TryQueue(this MecanimAnimationPlayer player, MecanimPlaybackParams mecanimPlaybackParams) {
		if(player != null) {
			return player.Queue(mecanimPlaybackParams).AsPromise();
		} else {
			return BRARIMEX.Defer.Reject();
		}
	}
}

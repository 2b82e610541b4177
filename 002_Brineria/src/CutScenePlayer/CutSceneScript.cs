/*
 * Plays the CutSceneAction components found under this object one after another on a single actor.
 * Awake sets up the actor and its animator, then Replay collects the actions into a queue. Update
 * feeds each action its elapsed time until that time passes its duration, then moves to the next.
 * Playback runs only while the component is enabled, and Play, Replay and the end of the queue
 * switch that.
 */
using System.Collections.Generic;
using UnityEngine;

namespace CutScenePlayer
{
	public class CutSceneScript : MonoBehaviour 
	{
		public bool startPlaying = false;

		public GameObject actorPrefab;
		public Transform actor;
		public Animator animator;

		public RuntimeAnimatorController controller;

		private CutSceneAction[] actions;
		private CutSceneAction currentAction;
		private List<CutSceneAction> actionsToPlay;
		private float time;
		private float parsedTime;
		private float timeInCurrentAction;

		private void Awake()
		{
			if(actorPrefab != null)
			{
				// When a prefab is set, its new instance replaces any actor assigned in the
				// inspector.
				GameObject actorObject = Instantiate(actorPrefab) as GameObject;
				actor = actorObject.transform;
			}

			if(actor == null)
			{
				Debug.LogError("CutSceneScript "+name+" does not have actor");
				enabled = false;
				return;
			}

			animator = actor.GetComponent<Animator>();
			if(animator == null)
			{
				Debug.LogWarning("CutSceneScript "+name+" actor does not have Animator");
			}

			if(controller == null)
			{
				Debug.LogWarning("CutSceneScript "+name+" controller is not defined");
			}
			else if(animator != null)
			{
				animator.runtimeAnimatorController = controller;
			}

			Replay();
			// Replay has already enabled the script when an actor exists; without startPlaying it
			// stays stopped until Play or Replay is called.
			enabled = enabled && startPlaying;
		}

		public void Replay() 
		{
			// Actions are re-read on each replay, but each action keeps its own state from earlier
			// runs, save the switch a SwitchState has applied and the points a MoveHere has taken.
			actions = this.GetComponentsInChildren<CutSceneAction>();
			foreach(SwitchState switchState in this.GetComponentsInChildren<SwitchState>())
				switchState.applied = false;
			foreach(MoveHere moveHere in this.GetComponentsInChildren<MoveHere>())
				moveHere.firstTime = true;
			if(actions == null || actions.Length == 0)
			{
				Debug.LogWarning("CutSceneScript "+name+" does not have actions");
				enabled = false;
				return;
			}
			
			actionsToPlay = new List<CutSceneAction>(actions);
			currentAction = null;
			timeInCurrentAction = 0;

			Play();
		}

		public void Play()
		{
			enabled = actor != null;
		}


		void Update () 
		{
			if(currentAction == null)
			{
				FindNextAction();
			}
			else
			{
				timeInCurrentAction += Time.deltaTime;
				currentAction.Play(this,timeInCurrentAction);
				if(timeInCurrentAction > currentAction.duration) FindNextAction();
			}
		}

		void FindNextAction()
		{
			// Carries the overshoot into the next action: with a duration of 1 and 1.02 seconds
			// elapsed, the next action starts at 0.02.
			if(currentAction != null) timeInCurrentAction -= currentAction.duration;

			if (actionsToPlay.Count == 0)
			{
				Debug.Log("All actions played");
				enabled = false;
				return;
			}

			currentAction = actionsToPlay[0];
			actionsToPlay.RemoveAt(0);


			// A newly picked action gets its first Play in the same frame it is taken from the
			// queue.
			currentAction.Play(this, timeInCurrentAction);
		}
	}
}

using UnityEngine;

namespace CutScenePlayer
{
	public class SwitchState : CutSceneAction
	{
		public string stateName;
		public float switchTime = 0.3f;

		public bool applied = false;

		/// <summary>
		/// Cross-fades once a run. applied is set before the animator check and reset only by
		/// CutSceneScript.Replay, so a missing animator still consumes it.
		/// </summary>
		public override void Play(CutSceneScript script, float time)
		{	
			if(applied) return;
			applied = true;

			Animator animator = script.animator;
			if(!animator) return;

			animator.CrossFade(stateName, switchTime);

		}
	}
}

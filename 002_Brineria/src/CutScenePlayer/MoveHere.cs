/*
 * Moves the cut-scene actor over duration seconds from where it stands on its first Play in a run
 * to this object's position, optionally turning it to face the direction of travel.
 */
using UnityEngine;

namespace CutScenePlayer
{
	public class MoveHere : CutSceneAction
	{
		public enum LookRotate
		{
			None,
			Horizontal,
			Full
		}
		public LookRotate lookRotate = LookRotate.None;

		public float lookTime = 0.2f;

		internal bool firstTime = true;

		private Vector3 startPoint;
		private Vector3 endPoint;

		private Quaternion startRotation;
		private Quaternion endRotation;

		/// <summary>
		/// Start and end points are captured on the first Play of each run, so a replay moves the
		/// actor on from where it stands.
		/// </summary>
		public override void Play(CutSceneScript script, float time)
		{
			if(time > duration) time = duration;
			Transform actor = script.actor.transform;
			if(firstTime)
			{
				firstTime = false;
				startPoint = actor.position;
				endPoint = transform.position;
				if(lookRotate != LookRotate.None)
				{
					startRotation = actor.rotation;
					Vector3 moveDirection = endPoint - startPoint;
					// Horizontal drops the vertical part, so the actor turns only about the up
					// axis.
					if(lookRotate == LookRotate.Horizontal) 	moveDirection.y = 0;
					endRotation = Quaternion.LookRotation(moveDirection);
				}
			}

			if(duration > 0)
			{
				// Vector3.Lerp clamps t; with a duration of 2, a time of 0.5 gives t = 0.25, a
				// quarter of the way.
				float t = time / duration;
				actor.position = Vector3.Lerp(startPoint, endPoint, t);

				if(lookRotate != LookRotate.None && lookTime > 0)
				{
					// Rotation runs on its own clock: with a lookTime of 0.2, the turn is complete
					// 0.2 seconds in, because Quaternion.Lerp clamps t2 at 1 after that.
					float t2 = time / lookTime;
					actor.rotation = Quaternion.Lerp(startRotation, endRotation, t2);
				}
				else if(lookRotate != LookRotate.None)
				{
					actor.rotation = endRotation;
				}
			}
			else
			{
				actor.position = endPoint;
				if(lookRotate != LookRotate.None) 	actor.rotation = endRotation;
			}
		}
	}
}

using System;
using System.Collections;
using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// The level-up show placed at the capitol: hidden until warmed up, played by its animators,
	/// and reporting Finished (from LevelUpMayorController) through onFinished.
	/// </summary>
	public class LevelUpScene : MonoBehaviour
	{
		/// <summary>
		/// Seconds the show plays before a tap may accelerate it.
		/// </summary>
		public float minimumTimeToShow;

		/// <summary>
		/// Where the camera looks from while the show plays.
		/// </summary>
		public GameObject cameraPosition;

		/// <summary>
		/// Animator speed once the show is accelerated.
		/// </summary>
		public float accelerationSpeed = 3f;

		public Action onFinished;

		protected int level;
		protected bool playing;

		public int Level
		{
			get { return level; }
		}

		public bool Playing
		{
			get { return playing; }
		}

		public void Initialize()
		{
			playing = false;
			gameObject.SetActive(false);
		}

		public void SetLevel(int value)
		{
			level = value;
		}

		/// <summary>
		/// Shows the scene for the coming level before the camera reaches it.
		/// </summary>
		public void WarmupScene(int nextLevel)
		{
			SetLevel(nextLevel);
			gameObject.SetActive(true);
		}

		public void StartScene(int nextLevel)
		{
			SetLevel(nextLevel);
			gameObject.SetActive(true);
			SetAnimatorSpeed(1f);
			playing = true;
		}

		public void Accelerate()
		{
			if (!playing) return;
			SetAnimatorSpeed(accelerationSpeed);
		}

		public void Finished()
		{
			if (!playing) return;
			playing = false;

			var handler = onFinished;
			if (handler != null) handler();
		}

		public IEnumerator StopScene()
		{
			playing = false;
			SetAnimatorSpeed(1f);
			gameObject.SetActive(false);
			yield break;
		}

		protected void SetAnimatorSpeed(float speed)
		{
			var animators = GetComponentsInChildren<Animator>(true);
			for (int i = 0; i < animators.Length; i++)
				animators[i].speed = speed;
		}
	}
}

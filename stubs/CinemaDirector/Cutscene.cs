// Stand-in for Cinema Director (Cinema Suite), plain: a cutscene only runs out its time.
using UnityEngine;

namespace CinemaDirector
{
	/// <summary>
	/// Play raises CutsceneStarted; once Duration seconds of frames have passed, CutsceneFinished.
	/// </summary>
	public class Cutscene : MonoBehaviour
	{
		public float Duration = 30f;

		private bool playing;
		private float runningTime;

		public event CutsceneHandler CutsceneStarted;
		public event CutsceneHandler CutsceneFinished;

		public void Play()
		{
			if (playing)
				return;
			playing = true;
			runningTime = 0f;
			if (CutsceneStarted != null)
				CutsceneStarted(this, new CutsceneEventArgs());
		}

		protected virtual void Update()
		{
			if (!playing)
				return;
			runningTime += Time.deltaTime;
			if (runningTime < Duration)
				return;
			playing = false;
			if (CutsceneFinished != null)
				CutsceneFinished(this, new CutsceneEventArgs());
		}
	}
}

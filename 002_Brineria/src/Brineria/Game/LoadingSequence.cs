using System;
using Brineria.MVCS;
using UnityEngine;

namespace Brineria.Game
{
	/// <summary>
	/// A loading run split into named phases of equal weight. Each phase reports its own progress
	/// from 0 to 1; the sequence's progress is the mean of its phases.
	/// </summary>
	public class LoadingSequence
	{
		public readonly int sequenceID;

		protected readonly string[] phases;
		protected readonly float[] progress;
		protected int recent = -1;

		/// <summary>
		/// phases are the text keys shown for each phase, in order.
		/// </summary>
		public LoadingSequence(int sequenceID, params string[] phases)
		{
			if (phases == null) throw new ArgumentNullException("phases");

			this.sequenceID = sequenceID;
			this.phases = phases;
			this.progress = new float[phases.Length];
		}

		public int Count
		{
			get { return phases.Length; }
		}

		/// <summary>
		/// Text key of the phase that reported last; null before any report.
		/// </summary>
		public string Recent
		{
			get { return recent >= 0 ? phases[recent] : null; }
		}

		public string GetPhaseName(int phase)
		{
			return phase >= 0 && phase < phases.Length ? phases[phase] : null;
		}

		public float GetProgress(int phase)
		{
			return progress[phase];
		}

		public float GetProgress()
		{
			if (progress.Length == 0) return 1f;

			float sum = 0f;
			for (int i = 0; i < progress.Length; i++)
				sum += progress[i];
			return sum / progress.Length;
		}

		public LoadingProgress GetPhase(int phase)
		{
			return new LoadingProgress(phase, this);
		}

		public void Reset()
		{
			Array.Clear(progress, 0, progress.Length);
			recent = -1;
		}

		/// <summary>
		/// Records the phase's progress and sends LoadingEvent.PROGRESS for it.
		/// </summary>
		public void Report(int phase, float value)
		{
			Set(phase, value);

			LoadingEvent.PROGRESS.Emit(new LoadingProgressEvent
			{
				sequence = sequenceID,
				phase = phase,
				progress = progress[phase]
			});
		}

		/// <summary>
		/// Records the progress the event carries for its phase.
		/// </summary>
		public void Update(LoadingEvent e)
		{
			Set(e.phase, e.progress);
		}

		protected void Set(int phase, float value)
		{
			if (phase < 0 || phase >= progress.Length) throw new ArgumentOutOfRangeException("phase");

			progress[phase] = Mathf.Clamp01(value);
			recent = phase;
		}
	}
}

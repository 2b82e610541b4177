using System;
using Brineria.MVCS;
using BRARIMEX.ServiceLocation;

namespace Brineria.Game
{
	/// <summary>
	/// Drives the loading window: progress of the running sequence (LoadingEvent.PROGRESS) and
	/// explicit reports go to the window as LoadingEvent.VIEW_PROGRESS with the phase text.
	/// </summary>
	public class LoadingController : IEventInjection, IService
	{
		protected LoadingSequence sequence;

		public LoadingSequence Sequence
		{
			get { return sequence; }
		}

		public void InjectEvents(IEventDispatcher dispatcher)
		{
			dispatcher.Tie<LoadingProgressEvent>(LoadingEvent.PROGRESS, OnProgress);
		}

		/// <summary>
		/// Makes value the running sequence, from zero; null ends it.
		/// </summary>
		public void StartSequence(LoadingSequence value)
		{
			sequence = value;
			if (sequence == null) return;

			sequence.Reset();
			ReportProgress(sequence.sequenceID, sequence.GetPhaseName(0), 0f);
		}

		/// <summary>
		/// Text key of the phase of the running sequence; empty for another sequence.
		/// </summary>
		public string ResolveInfoText(int sequenceID, int phase)
		{
			if (sequence == null || sequence.sequenceID != sequenceID) return string.Empty;

			return sequence.GetPhaseName(phase) ?? string.Empty;
		}

		/// <summary>
		/// "45% (1.2/2.7 MB)"; without a known total only the percentage and received size.
		/// </summary>
		public string GetProgressText(float progress, long receivedBytes, long totalBytesToReceive)
		{
			const double MB = 1024.0 * 1024.0;

			int percent = (int)Math.Round(Math.Max(0f, Math.Min(1f, progress)) * 100f);
			if (totalBytesToReceive > 0)
				return string.Format("{0}% ({1:0.0}/{2:0.0} MB)", percent, receivedBytes / MB, totalBytesToReceive / MB);

			return string.Format("{0}% ({1:0.0} MB)", percent, receivedBytes / MB);
		}

		/// <summary>
		/// Shows text and progress on the loading window; reports of a sequence other than the
		/// running one are dropped.
		/// </summary>
		public void ReportProgress(int sequenceID, string text, float progress)
		{
			if (sequence != null && sequence.sequenceID != sequenceID) return;

			LoadingEvent.VIEW_PROGRESS.Emit(new LoadingEvent
			{
				name = text,
				progress = progress
			});
		}

		protected void OnProgress(LoadingProgressEvent e)
		{
			if (sequence == null || sequence.sequenceID != e.sequence) return;

			ReportProgress(e.sequence, ResolveInfoText(e.sequence, e.phase), sequence.GetProgress());
		}
	}
}

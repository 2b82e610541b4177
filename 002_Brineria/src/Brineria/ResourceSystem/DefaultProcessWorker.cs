using System.Diagnostics;

namespace Brineria.ResourceSystem
{
	/// <summary>
	/// Steps the submitted processes at the end of each frame within a fixed time budget.
	/// </summary>
	public class DefaultProcessWorker : ProcessWorker
	{
		public double frameBudgetMilliseconds = 5.0;

		protected readonly Stopwatch frameTime = new Stopwatch();

		public override void OnEndOfFrame()
		{
			frameTime.Reset();
			frameTime.Start();
			base.OnEndOfFrame();
			frameTime.Stop();
		}

		protected override bool CanExecuteStep()
		{
			return frameTime.Elapsed.TotalMilliseconds < frameBudgetMilliseconds;
		}
	}
}

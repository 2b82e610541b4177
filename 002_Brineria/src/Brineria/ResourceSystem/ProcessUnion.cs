using JetBrains.Annotations;
using BRARIMEX.Collections;

namespace Brineria.ResourceSystem
{
	/// <summary>
	/// Runs a list of processes as a single process and optionally drains a cleanup process to
	/// completion when it exits.
	/// </summary>
	public class ProcessUnion : IStepwiseProcess
	{
		protected StepwiseSequence sequence;

		/// <summary>
		/// A list of processes that will be executed step-by-step;
		/// one at a time at a time from the top of the list towards the end.
		/// </summary>
		[NotNull]
		public DynamicArray<IStepwiseProcess> processes;

		/// <summary>
		/// A process that will be called to clean up
		/// the local data after stepwise execution is complete.
		/// </summary>
		[CanBeNull]
		public IStepwiseProcess exit;

		// -------------------------------------------------------

		public void Warmup()
		{
			// A new sequence is built on each warmup, so every run starts again from the first
			// process.
			sequence = new StepwiseSequence(processes);
		}

		public bool Step()
		{
			return sequence.Step();
		}

		public void Exit()
		{
			sequence.Exit();

			if (exit == null) { return; }

			exit.Warmup();
			// The cleanup runs fully inside Exit, with no per-step budget.
			while (exit.Step()) { }
			exit.Exit();
		}
	}
}

/*
 * Runs the registered stepwise processes from OnEndOfFrame in descending priority order, for as
 * long as the subclass's CanExecuteStep allows. SubmitProcess adds a process or changes its
 * priority and marks the list dirty, so the next pass re-sorts it. Each pass builds a fresh
 * Sequence that warms up a process, steps it until its Step returns false, exits it, then moves on
 * to the next. If the budget runs out partway through, that process is exited early, and the next
 * pass starts again from the first process.
 */
using System;
using System.Collections.Generic;

using BRARIMEX.Collections;

namespace Brineria.ResourceSystem
{
	/// <summary>
	/// Base class for process management.
	/// </summary>
	public abstract class ProcessWorker : RuntimeComponent, IDisposable, IEndOfFrameComponent
	{
		protected readonly DynamicArray<Process> processes;
		protected bool isDirty;

		protected ProcessWorker()
			: base(true)
		{
			processes = new DynamicArray<Process>();
		}

		public void SubmitProcess(IStepwiseProcess instance, int priority = 0)
		{
			if (instance == null) { return; }

			// A registered instance keeps its slot and only gets the new priority, so the same
			// instance is never listed twice.
			int i = IndexOf(instance);
			if (i >= 0)
			{
				processes.array[i].priority = priority;
			}
			else
			{
				processes.Add(new Process()
				{
					instance = instance,
					priority = priority
				});
			}

			// The sort is deferred until the next OnEndOfFrame that gets past its early returns.
			isDirty = true;
		}

		public bool RemoveProcess(IStepwiseProcess instance)
		{
			if (instance == null) { return false; }

			int i = IndexOf(instance);
			if (i < 0) { return false; }

			processes.RemoveAt(i);
			return true;
		}

		protected int IndexOf(IStepwiseProcess instance)
		{
			for (int i = 0; i < processes.size; i++)
			{
				if (processes.array[i].instance == instance)
				{ return i; }
			}

			return -1;
		}

		// -------------------------------------------------------

		public virtual void OnEndOfFrame()
		{
			if (processes.size < 1) { return; }

			if (!CanExecuteStep()) { return; }

			if (isDirty)
			{
				processes.Sort(ProcessByPriority.Default);
				isDirty = false;
			}

			var sequence = new Sequence(this);

			while (CanExecuteStep())
			{
				if (!sequence.Step()) { break; }
			}

			// Closes any process left unfinished because CanExecuteStep turned false.
			sequence.Exit();
		}

		protected abstract bool CanExecuteStep();

		protected class ProcessByPriority : IComparer<Process>
		{
			/// <summary>
			/// Returns the default instance of the <see cref="ProcessWorker.ProcessByPriority"/> comparer.
			/// </summary>
			public static readonly ProcessByPriority Default = new ProcessByPriority();

			/// <summary>
			/// The arguments are swapped so that higher priorities sort first; for example,
			/// priorities 0 and 5 are ordered 5, 0.
			/// </summary>
			public int Compare(Process x, Process y)
			{ return y.priority.CompareTo(x.priority); }
		}

		/// <summary>
		/// Structure that provides step-by-step execution of the collection
		/// of processes regardless of the owner of this collection.
		/// </summary>
		protected struct Sequence
		{
			private int _i;
			private IStepwiseProcess _active;
			private readonly ProcessWorker _owner;

			// -------------------------------------------------------

			public Sequence(ProcessWorker owner)
			{
				_i = -1;
				_active = null;
				_owner = owner;
			}

			// -------------------------------------------------------

			public bool Step()
			{
				// Initialize next process.
				if (_active == null)
				{
					if (_i + 1 >= _owner.processes.size)
					{ return false; }

					_active = _owner.processes.array[_i += 1].instance;
					_active.Warmup();
				}

				if (_active.Step())
				{ return true; }

				_active.Exit();
				_active = null;
				// Returns true even when a process finishes, so the caller checks its budget
				// before the next process is warmed up.
				return true;
			}

			public void Exit()
			{
				_i = -1;

				if (_active == null) { return; }

				_active.Exit();
				_active = null;
			}
		}

		protected struct Process
		{
			public int priority;
			public IStepwiseProcess instance;
		}
	}
}

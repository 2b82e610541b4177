using System;
using System.Collections;

namespace Brineria
{
	/// <summary>
	/// Routine implementation that supports running an enumerator (or IEnumerable). Derive from this class to implement your own work with
	/// improved default behaviour (See Nested Operations).
	/// 
	/// This class allows running Unity Coroutine manually. Eg. Instead of GameObject.StartCoroutine() method, you can call RoutineWork.Play() to begin the work.
	/// 
	/// * If you had pause the routine with RoutineWork.Pause(), it will check if inherited class has implemented RoutineWork.Reset() method.
	///		If it does, it will call RoutineWork.Reset() and reuse the work .Otherwise, it will call work.Dispose() and CreateWork() to recreate the work.
	/// </summary>
	public abstract class RoutineWork : Routine, IEnumerable
	{

		/// <summary>
		/// Represents the current executing inner work.
		/// </summary>
		protected IEnumerator work;

		/// <summary>
		/// Builds a fresh enumerator for the work; also used whenever the current one cannot be
		/// rewound with Reset().
		/// </summary>
		public abstract IEnumerator CreateWork();

		#region IEnumerable implementation
		/// <summary>
		/// Each enumeration of the routine as an IEnumerable starts a new enumerator, independent
		/// of the one held in work.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return CreateWork();
		}
		#endregion

		/// <summary>
		/// Resets the enumerator if enumerator supports Reset() or call Dispose() and CreateWork() to recreate the enumerator to reset the state of the enumerator.
		/// </summary>
		public override void Reset()
		{
			// If the inner work is not null
			if (work != null)
			{
				// Check if it support reset the enumerator
				try
				{
					// Enumerators generated from iterator methods throw NotSupportedException
					// here, so those fall through to CreateWork().
					work.Reset();
				}
				catch (NotSupportedException) // If not, recreate enumerator
				{
					work = CreateWork(); // Create new enumerator
				}
			}

			// Else, it's a new enumerator
			else work = CreateWork();
		}

		/// <summary>
		/// Changes the state of the routine. All classes override this method for reinitialization or custom behaviour should call the base first.
		/// </summary>
		protected override void OnStateUpdate()
		{
			// Entering Play always rewinds or recreates the work, so playing again restarts from
			// the beginning instead of resuming.
			switch (state)
			{
				// If state has change into play state
				case RoutineState.Play:
					Reset();
					break;
			}

			// The work is reset before the base class reacts to the new state, so base handling
			// already sees a ready enumerator.
			base.OnStateUpdate();
		}

		protected override object DoGetCurrent()
		{
			if (IsDisposed)
				return null;

			// Work is null only when the routine never entered Play and no Reset() ran.
			if (work == null) throw new System.InvalidOperationException("Work is not initialized!");

			return work.Current;
		}

		protected override bool DoMoveNext()
		{
			// Builds the work lazily when MoveNext arrives in Play state before any state change
			// has created it.
			if (state == RoutineState.Play && work == null)
				Reset();

			if (work == null) throw new System.InvalidOperationException("Work is not initialized!");

			return work.MoveNext();
		}
	}
}

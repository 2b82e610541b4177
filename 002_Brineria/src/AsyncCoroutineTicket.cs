using System;
using System.Collections;
using System.ComponentModel;
using Brineria;
using BRARIMEX;
using BRARIMEX.Reactive;

public class AsyncCoroutineTicket : AsyncTicket {
	protected Routine							routine;

	protected PropertyWatch						stateWatch;

	/// <summary>
	/// The routine starts playing immediately on construction. Its state changes drive Abort or
	/// Finish.
	/// </summary>
	public AsyncCoroutineTicket(IEnumerator coroutine) {
		routine = coroutine.AsProxy();
		stateWatch = RoutineWatch.State(routine, OnStateChanged, false);
		routine.Play(true);
	}

	/// <summary>
	/// The base dispose runs first, then the state watch is released and the routine is stopped.
	/// </summary>
	protected override void						Dispose				(bool disposing) {
		base.Dispose(disposing);
		stateWatch.TryDispose();
		stateWatch = null;
		routine.Stop();
	}

	private void								OnStateChanged		(object source, PropertyChangedEventArgs e) {
		switch (routine.State) {
			case RoutineState.Play:
				break;
			// An external routine stop is reported as an abort; disposal releases the watch first.
			case RoutineState.Stop:
				Abort();
				break;
			case RoutineState.Complete:
				Finish();
				break;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
}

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
	/// The base dispose runs first and then the routine is stopped.
	/// </summary>
	protected override void						Dispose				(bool disposing) {
		base.Dispose(disposing);
		routine.Stop();
		stateWatch.TryDispose();
		stateWatch = null;
	}

	private void								OnStateChanged		(object source, PropertyChangedEventArgs e) {
		switch (routine.State) {
			case RoutineState.Play:
				break;
			// A routine stop, whether external or caused by disposal, is reported as an abort.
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

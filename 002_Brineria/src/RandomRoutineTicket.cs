/*
 * Routine advances every added enumerator once per frame, including ones that have already ended.
 * After a frame in which none advanced, if canStop is set, the ticket disposes itself and the
 * routine ends.
 */
using System.Collections;
using System.Collections.Generic;

public class RandomRoutineTicket : AsyncTicket {
	public bool							canStop;
	public List<IEnumerator>			routines;

	public RandomRoutineTicket() {
		routines = new List<IEnumerator>();
	}

	public void							Add(IEnumerator routine) {
		routines.Add(routine);
	}

	public IEnumerator					Routine() {
		while (true) {
			var running	= false;
			foreach (var routine in routines) {
				var result	= routine.MoveNext();
				if (result) {
					running	= true;
				}
			}
			yield return null;
			if (!running && canStop) {
				Dispose();
				yield break;
			}
		}
	}
}

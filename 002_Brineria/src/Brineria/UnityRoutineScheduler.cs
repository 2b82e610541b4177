/*
 * Runs routines as Unity coroutines on a MonoBehaviour host, creating that host lazily when none
 * was passed in. The nested proxy steps an enumerator and, when a finished Routine has a
 * NextRoutine, carries on with it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Brineria
{
	/// <summary>
	/// A generic routine scheduler for Unity. 
	/// </summary>
	public class UnityRoutineScheduler : RoutineScheduler
	{

		protected MonoBehaviour service;

		public UnityRoutineScheduler()
		{ }

		public UnityRoutineScheduler(MonoBehaviour service)
		{
			if (service == null) throw new ArgumentNullException("service");
			this.service = service;
		}

		#region RoutineScheduler implementation

		public override Routine StartRoutine(Routine routine)
		{
			// With the parameterless constructor the host starts null, so the first call creates
			// it and later calls reuse it.
			if (service == null) service = CreateService();
			service.StartCoroutine(routine);
			return routine;
		}

		public override bool StopRoutine(IEnumerator routine)
		{
			return false;
		}

		public override bool StopRoutine(Routine routine)
		{
			return StopRoutine((IEnumerator)routine);
		}

		#endregion

		protected virtual MonoBehaviour CreateService()
		{
			return UnityService.Create("[UnityRoutineScheduler]");
		}

		/// <summary>
		/// Proxy that continues with the next chained routine when the current one has finished.
		/// </summary>
		protected sealed class UnityRoutineProxy : RoutineProxy
		{
			public readonly IEnumerator initialWork;
			public readonly UnityRoutineScheduler scheduler;

			public UnityRoutineProxy(UnityRoutineScheduler scheduler, IEnumerator work)
				: base(work)
			{
				initialWork = work;
				this.scheduler = scheduler;
			}

			protected override bool DoMoveNext()
			{
				if (base.DoMoveNext()) return true;

				// Reached only once the current work is exhausted; a non-Routine or a null
				// NextRoutine ends the proxy, otherwise it returns true without stepping the new
				// work in this call.
				var routine = work as Routine;
				if (routine == null) return false;

				work = routine.NextRoutine;
				return work != null;
			}

			protected override void Dispose(bool disposing)
			{
				base.Dispose(disposing);
				// Clearing work and current after base disposal drops the proxy's references to
				// the chain.
				work = null;
				current = null;
			}
		}
	}
}

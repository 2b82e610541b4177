using System;
using Fabric;
using Promises;
using UnityEngine;
using UnityEngine.EventSystems;
using PointerEventData = UnityEngine.EventSystems.PointerEventData;

namespace Brineria.Automation
{
	public static class MouseAutomation
	{
		// Define a runner for any routine
		static Routine _activeRoutine;

		// Prepopulated promise to reject automation:
		static readonly Deferred reject;

		/// <summary>
		/// One shared routine; each ClickAsync overwrites its target and restarts it.
		/// </summary>
		static readonly ClickRoutine click;
		

		//-------------------------------------------------------------------

		static MouseAutomation()
		{
			// Reason and cause not required to make the promise.
			click  = new ClickRoutine();
			// Rejected once here and returned for every null routine, so all such callers share
			// one settled promise.
			reject = new Deferred();
			reject.Reject();
		}





		//-------------------------------------------------------------------
		public static IPromise ClickAsync(Vector2 position)
		{
			return ClickAsync(PointerEventData.InputButton.Left, position);
		}

		//-------------------------------------------------------------------
		public static IPromise ClickAsync(PointerEventData.InputButton button, Vector2 position)
		{
			click.pointerID = (int)button;
			click.position = position;
			return RunAsync(click);
		}

		//-------------------------------------------------------------------
		private static IPromise RunAsync(Routine routine)
		{
			// Only one routine runs at a time; a new request stops the current one first.
			if (_activeRoutine != null)
			{
				_activeRoutine.Stop();
			}
			_activeRoutine = routine;
			if (_activeRoutine == null)
			{
				return reject;
			}

			// Bind the routine's exit events to the promise, so that the routine's state notifies the promise, not the other way around.
			var promise = new Deferred();
			Action<Routine> Bind = x =>{
				// Exit states other than Stop and Complete leave the promise pending.
				switch (x.State)
				{
				case RoutineState.Stop:     promise.Reject();  break;
				case RoutineState.Complete: promise.Resolve(); break;
				}
			};

			_activeRoutine.OnExitEvents += Bind;
			// Unhooks once the promise settles, so later runs of the shared routine leave this
			// promise alone.
			promise.Always(() => { _activeRoutine.OnExitEvents -= Bind; });

			// Reset comes before Play so a reused routine starts from its first step.
			_activeRoutine.Reset();
			_activeRoutine.Play(replay: true);
			return promise;
		}
	}
}

/*
 * Bridges unit actions and promises. PromiseUnitAction wraps a promise as an action, AsPromise
 * turns any action into a promise, and AsUnitAction goes the other way. TryResolve applies the
 * same availability checks the automation runner uses, first on the unit and then on its behavior,
 * before asking the behavior for an action.
 */
using System.Collections;
using BRARIMEX;
using Promises;
using UnityEngine;

namespace Brineria.Automation
{
	public class PromiseUnitAction : UnitActionBase
	{
		protected readonly Promises.IPromise promise;

		public PromiseUnitAction(Promises.IPromise promise)
		{
			this.promise = promise;
		}

		public IPromise Promise
		{
			get { return promise; }
		}

		protected override int DoExecute(IAutomationActor actor)
		{
			return ExecuteAsync(this, promise);
		}
	}

	//---------------------------------------------------------------

	public static class AutomationExtensions
	{
		public static bool IsComplete(this IUnitAction instance)
		{
			// A null action counts as complete, so callers waiting on it stop at once.
			if (instance == null) 
				return true;

			UnitActionState state = instance.State;
			return state == UnitActionState.Success || state == UnitActionState.Failure;
		}

		//---------------------------------------------------------------

		public static bool TryResolve(this IAutomationUnit unit, IAutomationActor actor, out IUnitAction action)
		{
			action = null;
			if (unit == null) return false;
			if (!unit.IsAvailable) return false;

			var behavior = unit.Behavior;
			if (behavior == null) return false;
			if (!behavior.IsAvailable) return false;

			action = behavior.Resolve(actor);
			return action != null;
		}

		//---------------------------------------------------------------

		/// <summary>
		/// Resolves once the action succeeds and rejects once it fails; a promise action gives its
		/// own promise.
		/// </summary>
		public static Promises.IPromise AsPromise(this IUnitAction action)
		{
			var promiseAction = action as PromiseUnitAction;
			// This check comes before the null test; for a promise action, the wrapped promise is
			// returned as is, without polling.
			if (promiseAction != null && promiseAction.Promise != null) return promiseAction.Promise;
			if (action == null) return Defer.Reject();

			var deferred = new Deferred();
			WaitForCompletion(action, deferred).AsPromise();
			return deferred;
		}

		private static IEnumerator WaitForCompletion(IUnitAction action, Deferred deferred)
		{
			// Polls once per step until Success or Failure. Only Success resolves, so Failure
			// rejects.
			while (!action.IsComplete())
				yield return null;
			if (action.State == UnitActionState.Success)
				deferred.Resolve();
			else
				deferred.Reject("Unit action failed");
		}

		//---------------------------------------------------------------

		public static IUnitAction AsUnitAction(this Promises.IPromise promise)
		{
			// A null promise maps to the shared Failure constant, which is already complete.
			if (promise == null) return UnitAction.Failure;
			return new PromiseUnitAction(promise);
		}
	}
}

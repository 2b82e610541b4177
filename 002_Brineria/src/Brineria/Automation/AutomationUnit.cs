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
			// A null action counts as complete, so callers drop it instead of waiting on it.
			if (instance == null) 
				return true;

			UnitActionState state = instance.State;
			// None and Running are not terminal.
			return state == UnitActionState.Success || state == UnitActionState.Failure;
		}

		//---------------------------------------------------------------

		public static bool TryResolve(this IAutomationUnit unit, IAutomationActor actor, out IUnitAction action)
		{
			// action is null whenever this returns false. The checks run in the same order as
			// ExecuteAnyUnit.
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

		public static IUnitAction AsUnitAction(this Promises.IPromise promise)
		{
			// A null promise becomes the shared Failure constant, which completes on the first
			// check.
			if (promise == null) return UnitAction.Failure;
			return new PromiseUnitAction(promise);
		}
	}
}

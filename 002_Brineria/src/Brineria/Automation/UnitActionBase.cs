/*
 * Runs a unit action in phases: CanExecute resets the previous result, calls Warmup and then
 * CheckExecution, and allows the run only when the check returns zero or more. Execute then calls
 * DoExecute and maps its sign to State: positive gives Success, negative gives Failure, zero gives
 * Running. While State is Running, both CanExecute and Clear refuse. A running action therefore
 * leaves that state only through Success or Failure, which ExecuteAsync hooks to a promise.
 */
using System;
using Promises;
using BRARIMEX;
namespace Brineria.Automation
{
    public abstract class UnitActionBase : IUnitAction, IUnitActionConditional
    {
        protected const int EXECUTE_ASYNC = 0;
        protected const int EXECUTE_SUCCESS = 1;
        protected const int EXECUTE_FAILURE = -1;
        protected const int Fail = EXECUTE_FAILURE;

        /// <summary>
        /// Check results that refuse the execution without counting as a failure of the action.
        /// </summary>
        protected enum Status
        {
            Retry = -3,
            DoNothing = -2,
        }

        protected int error;
        protected object errorContext;
        protected UnitActionState state;

        public int Error { get { return error; } }
        public object ErrorContext { get { return errorContext; } }
        public UnitActionState State { get { return state; } }

        /// <summary>
        /// This is not read-only: it clears the previous error and state before checking. A Status
        /// value such as DoNothing (-2) lands in error and fails the error &gt;= 0 test just as
        /// Fail does.
        /// </summary>
        public bool CanExecute(IAutomationActor actor)
        {
            if (state == UnitActionState.Running) return false;
            Clear();
            try
            {
                Warmup(actor);
                error = CheckExecution(actor);
            }
            catch (Exception e)
            {
                error = EXECUTE_FAILURE;
                errorContext = e;
            }
            return error >= 0;
        }

        public int Execute(IAutomationActor actor)
        {
            // When refused, the negative check code or EXECUTE_FAILURE is returned; while Running,
            // error still holds whatever it held before.
            if (!CanExecute(actor)) return error;

            try
            {
                var status = DoExecute(actor);
                state = status > 0 ? UnitActionState.Success : status < 0 ? UnitActionState.Failure : UnitActionState.Running;
            }
            catch (Exception e)
            {
                error = EXECUTE_FAILURE;
                errorContext = e;
                state = UnitActionState.Failure;
            }
            // Returns the error field, not DoExecute's status, so read State for the outcome of
            // the run.
            return error;
        }

        public virtual void Clear()
        {
            if (state == UnitActionState.Running) throw new InvalidOperationException("Can't clear while execution!");
            state = UnitActionState.None;
            error = 0;
            errorContext = null;
        }

        protected virtual void Warmup(IAutomationActor actor)
        {
        }

        protected virtual int CheckExecution(IAutomationActor actor)
        {
            return 0;
        }

        protected abstract int DoExecute(IAutomationActor actor);

        protected void Success()
        {
            state = UnitActionState.Success;
        }

        protected void Failure(object context)
        {
            // Leaves error at zero, so a promise failure shows only in State and ErrorContext.
            error = 0;
            state = UnitActionState.Failure;
            errorContext = context;
        }

        protected static int ExecuteAsync(UnitActionBase unit, IPromise promise)
        {
            if (promise == null) return EXECUTE_FAILURE;
            promise.Tap(unit.Success).Catch(unit.Failure);
            // A still-pending promise gives EXECUTE_ASYNC, so Execute marks the action Running
            // until Success or Failure fires. If the promise had already settled and its callbacks
            // ran, the state they set selects 1 or -1.
            if (promise.IsPending()) return EXECUTE_ASYNC;
            switch (unit.state)
            {
                case UnitActionState.Success:
                    return EXECUTE_SUCCESS;
                case UnitActionState.Failure:
                    return EXECUTE_FAILURE;
                default:
                    return EXECUTE_ASYNC;
            }
        }
    }
}

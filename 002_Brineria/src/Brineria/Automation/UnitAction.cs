/*
 * Ready-made IUnitAction implementations: shared constant states, an action built from a procedure
 * and a status delegate, a one-shot condition wait, and a live-value proxy. Execute returns 0 on a
 * successful start and a negative code on failure, which the automation runner uses to skip to the
 * next unit. State is then polled until it is Success or Failure.
 */
using System;
using UnityEngine;


namespace Brineria.Automation
{
	public static class UnitAction
	{
		/// <summary>
		/// These are shared instances: Execute does nothing and the state never changes. Success
		/// and Failure therefore count as complete at once, while Running never does.
		/// </summary>
		public static readonly Constant Running = new Constant(UnitActionState.Running);
		public static readonly Constant Success = new Constant(UnitActionState.Success);
		public static readonly Constant Failure = new Constant(UnitActionState.Failure);

		//-------------------------------------------------------------------

		public sealed class Constant : IUnitAction
		{
			private readonly UnitActionState _state;

			public Constant(UnitActionState state)
			{
				_state = state;
			}

			public UnitActionState State
			{
				get { return _state; }
			}

			public int Execute(IAutomationActor actor)
			{
				return 0;
			}

			//-----------------------------------------------------------

			public override string ToString()
			{
				return _state.ToString();
			}
		}

		//-------------------------------------------------------------------

		public class Anonymous : IUnitAction
		{
			protected Exception exception;
			protected Func<int> procedure;
			protected Func<UnitActionState> status;



			public Anonymous(Func<int> procedure, Func<UnitActionState> status)
			{
				this.status    = status;
				this.procedure = procedure;
			}



			//-------------------------------------------------------------------

			public UnitActionState State
			{
				get
				{
					// status is not checked as it is not an error
					if (procedure == null)  return UnitActionState.Failure;

					// do not route this call if instance failed execution with any exception
					if (exception != null)  return UnitActionState.Failure;



					// Without a status delegate the action reports Success, even before Execute
					// has run.
					return status == null
							? UnitActionState.Success
							: status();
				}
			}



			//-------------------------------------------------------------------

			public int Execute(IAutomationActor actor)
			{
				if (procedure == null) 
					return -1;



				// Execute with exception capture
				try
				{
					procedure();
					return 0;
				}
				catch (Exception e)
				{
					exception = e;
					// The exception is kept, so State reports Failure from then on and ToString
					// shows it.
					return -2;
				}
			}

			//-------------------------------------------------------------------

			public override string ToString()
			{
				return exception != null
						? string.Format("Procedure: {0} Exception:\n{1}", procedure, exception)
						: string.Format("Procedure: {0} State: {1}", procedure, State);
			}
		}

		//-------------------------------------------------------------------

		public class WaitOnce : IUnitAction
		{
			protected Func<bool> func;
			protected UnitActionState state;



			//------------------------------------------------------------------

			public WaitOnce(Func<bool> func)
			{
				this.func = func;
			}



			//------------------------------------------------------------------

			public UnitActionState State
			{
				// Reading State re-evaluates the condition and stores the result, so the condition
				// is polled on every read, including before Execute.
				get { return state = ResolveState(); }
			}



			//------------------------------------------------------------------

			public int Execute(IAutomationActor actor)
			{
				if (func == null)
				{
					state = UnitActionState.None;
					// Returning -1 leaves the state at None, and the next State read turns it into
					// Failure because func is null.
					return -1;
				}

				state = UnitActionState.Running;
				return 0;
			}



			//------------------------------------------------------------------

			protected UnitActionState ResolveState()
			{
				switch (state)
				{
					case UnitActionState.None:
					case UnitActionState.Running:
						
						// this is an error.
						if (func == null) return UnitActionState.Failure;

						// this is the final state.
						return func() ? UnitActionState.Success : UnitActionState.Running;

					default:
						// Once Success or Failure is stored, it sticks and func is no longer
						// called.
						return state;
				}
			}
		}

		//-------------------------------------------------------------------

		public class Live : BRARIMEX.LiveValueProxy<UnitActionState>,IUnitAction
		{
			public Live() {}

			public UnitActionState State
			{
				get { return ProxyValue(this, live); }
			}

			public int Execute(IAutomationActor actor)
			{
				// Both results are non-negative, so the runner accepts the action whether or not
				// the live value is available yet.
				return HasValue ? 0 : 1;
			}
		}
	}
}

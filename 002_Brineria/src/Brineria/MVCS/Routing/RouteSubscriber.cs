/*
 * Wraps one callback target together with a tag saying what kind it is: a router, a plain Action,
 * a context Action or an ICommand. Execute switches on the tag instead of testing types again. The
 * typed constructors and the implicit conversions set the tag directly, while Auto inspects an
 * object at runtime. Execute returns false for an empty subscriber or for a command that refuses
 * to run, and true after running anything else.
 */
using System;

namespace Brineria.MVCS.Routing
{
	public struct RouteSubscriber
	{
		public readonly object instance;

		public readonly RouteSubscriberType type;

		private RouteSubscriber(object instance)
		{
			this.instance = instance;

			if (instance == null)
			{
				type = RouteSubscriberType.Empty;
				return;
			}

			// These checks run in order, so an object that implements both IRouter and ICommand is
			// tagged Router.
			if (instance is IRouter)
			{
				type = RouteSubscriberType.Router;
				return;
			}

			if (instance is Action)
			{
				type = RouteSubscriberType.Action;
				return;
			}

			if (instance is Action<IRouteContext>)
			{
				type = RouteSubscriberType.RouteAction;
				return;
			}

			if (instance is ICommand)
			{
				type = RouteSubscriberType.Command;
				return;
			}

			// An object of any other type is tagged Unknown, which makes Execute throw
			// ArgumentOutOfRangeException.
			type = RouteSubscriberType.Unknown;
		}

		/// <summary>
		/// Initializes the new instance of the <see cref="RouteSubscriber"/> struct.
		/// </summary>
		/// <param name="action">
		/// The action to execute.
		/// </param>
		public RouteSubscriber(Action action)
		{
			// The typed constructors set the tag without inspecting the argument, unlike Auto.
			this.instance = action;
			type = RouteSubscriberType.Action;
		}

		/// <summary>
		/// Initializes the new instance of the <see cref="RouteSubscriber"/> struct.
		/// </summary>
		/// <param name="action">
		/// The action to execute.
		/// </param>
		public RouteSubscriber(Action<IRouteContext> action)
		{
			this.instance = action;
			type = RouteSubscriberType.RouteAction;
		}

		public RouteSubscriber(ICommand action)
		{
			this.instance = action;
			type = RouteSubscriberType.Command;
		}

		public RouteSubscriber(IRouter router)
		{
			this.instance = router;
			type = RouteSubscriberType.Router;
		}
		
		public static RouteSubscriber Auto(object instance)
		{
			return new RouteSubscriber(instance);
		}
		
		public bool Execute(IRouteContext context)
		{
			switch (type)
			{
				case RouteSubscriberType.Empty:
					return false;
				
				case RouteSubscriberType.Action:
					(instance as Action)();
					return true;
				
				case RouteSubscriberType.RouteAction:
					(instance as Action<IRouteContext>)(context);
					return true;
				
				case RouteSubscriberType.Command:
					ICommand command = instance as ICommand;
					// When CanExecute returns false, the command's Execute is never called and the
					// result is false.
					if (!command.CanExecute())
					{
						return false;
					}

					command.Execute();
					return true;
				
				case RouteSubscriberType.Router:
					(instance as IRouter).Route(context);
					return true;

				default:
					throw new ArgumentOutOfRangeException("Unknown type of action: " + instance);
			}
		}

		#region Operators

		public static implicit operator RouteSubscriber(Action x)
		{
			return new RouteSubscriber(x);
		}

		public static implicit operator RouteSubscriber(Action<IRouteContext> x)
		{
			return new RouteSubscriber(x);
		}

		#endregion
	}
}

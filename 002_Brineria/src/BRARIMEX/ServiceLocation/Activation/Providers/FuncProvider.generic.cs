/*
 * Provider that resolves instances by calling a stored factory delegate, which is either
 * parameterless or takes an activation context. SetFactory records which of the two shapes was
 * stored in factoryType, and Resolve switches on that tag to cast and invoke the delegate. A
 * context passed to Resolve takes precedence; when it is null, the context given to the
 * constructor is used.
 */
using System;


namespace BRARIMEX.ServiceLocation.Activation.Providers
{
	public class FuncProvider<T> : IProvider
	{
		#region API

		public FuncProvider(Type type) { this.type = type; }
		public FuncProvider(Type type, object factory) { this.type = type; SetFactory(factory); }
		public FuncProvider(Type type, object factory, IActivationContext context) { this.type = type; this.context = context; SetFactory(factory); }

		public Type Type
		{
			get { return type; }
		}

		public object Resolve(IActivationContext activation)
		{
			switch (factoryType)
			{
			case FUNC_FACTORY:
				return ((Func<T>)factory)();

			case CONTEXT_FUNC_FACTORY:
				return ((Func<IActivationContext, T>)factory)(
					activation ?? context);

			// Reached when no factory was ever set, because factoryType then keeps its initial 0.
			default:
				throw new InvalidOperationException(
					"Unknown type of factory function: " + factory);
			}
		}

		public bool SetFactory(Func<T> func)
		{
			return SetFactory(func, FUNC_FACTORY);
		}
		public bool SetFactory(Func<IActivationContext, T> func)
		{
			return SetFactory(func, CONTEXT_FUNC_FACTORY);
		}
		/// <summary>
		/// Any other delegate shape, including null, is rejected with ArgumentException.
		/// </summary>
		public bool SetFactory(object func)
		{
			if (func is Func<T>)
				return SetFactory(func, FUNC_FACTORY);
			if (func is Func<IActivationContext, T>)
				return SetFactory(func, CONTEXT_FUNC_FACTORY);
			throw new ArgumentException("Unknown type of factory function: " + func);
		}
		private bool SetFactory(object func, byte funcType)
		{
			// factory is typed object, so this is a reference comparison; storing the same
			// delegate again returns false and changes nothing.
			if (factory == func)
				return false;
			factory = func;
			factoryType = funcType;
			return true;
		}

		#endregion
		#region Implementation

		protected const byte FUNC_FACTORY = 1;
		protected const byte CONTEXT_FUNC_FACTORY = 2;

		protected Type type;
		protected object factory;
		protected byte factoryType;
		protected IActivationContext context;

		#endregion
	}
}

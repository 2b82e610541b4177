/*
 * Typed binding that turns each To* call into a provider on the base Binding, then returns itself
 * so the fluent chain can continue with the scope step.
 */
using BRARIMEX.ServiceLocation.Activation;
using BRARIMEX.ServiceLocation.Activation.Providers;
using BRARIMEX.ServiceLocation.Syntax;
using BRARIMEX.Syntax;
using System;


namespace BRARIMEX.ServiceLocation.Bindings
{
	public class Binding<T> : Binding, IBindingToSyntax<T>
	{
		#region API

		public Binding(IBindingContainer container) : base(container, typeof(T)) { }

		public IBindingScopeSyntax ToType<TType>()
			where TType : T
		{
			this.SetProvider(FactoryProvider<TType>.Default);
			return this;
		}

		/// <summary>
		/// Wraps the typed factory in a Func&lt;object&gt; so that the untyped ToAnyFactory can
		/// store it; a null factory is passed on as null.
		/// </summary>
		public IBindingScopeSyntax ToFactory(Func<T> factory)
		{
			this.ToAnyFactory(factory == null ? null : new Func<object>(() => factory()));
			return this;
		}

		public IBindingScopeSyntax ToFactory(Func<IActivationContext, T> factory)
		{
			this.ToAnyFactory(factory == null ? null : new Func<IActivationContext, object>(ctx => factory(ctx)));
			return this;
		}

		/// <summary>
		/// Null constants are rejected up front; for non-nullable value types this check is always
		/// false.
		/// </summary>
		public IBindingScopeSyntax ToConstant(T value)
		{
			if (value == null)
				throw new ArgumentNullException("value");
			this.SetProvider(new ConstantProvider(value));
			return this;
		}

		#endregion
	}
}

using BRARIMEX.ServiceLocation.Bindings;

namespace BRARIMEX.ServiceLocation.Syntax {
	/// <summary>
	/// Generic shorthands that pass typeof(T) to the non-generic Bind and ToType.
	/// </summary>
	public static class BindingSyntax {
		/// <summary>
		/// Binds type.
		/// </summary>
		public static IBindingToSyntax Bind<T>(this IBindingSyntax syntax) {
			return syntax.Bind(typeof(T));
		}

		/// <summary>
		/// Binds to type.
		/// </summary>
		public static IBindingScopeSyntax To<T>(this IBindingToSyntax syntax) {
			return syntax.ToType(typeof(T));
		}
	}
}

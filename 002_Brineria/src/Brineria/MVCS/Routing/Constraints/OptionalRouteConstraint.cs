using System;

namespace Brineria.MVCS.Routing.Constraints
{
	/// <summary>
	/// Wraps another constraint so a missing key counts as a match.
	/// </summary>
	public class OptionalRouteConstraint : IRouteConstraint
	{
		public readonly IRouteConstraint constraint;

		public OptionalRouteConstraint(IRouteConstraint constraint)
		{
			if (constraint == null)
			{
				throw new ArgumentNullException("innerConstraint");
			}

			this.constraint = constraint;
		}

		/// <inheritdocs />
		/// <exception cref="T:System.ArgumentNullException"><see cref="P:Moana.MVCS.Routing.RouteKey.IsEmpty" /> cannot be <see langword="true" /></exception>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="route" /> cannot be <see langword="null" /></exception>
		/// <exception cref="T:System.ArgumentNullException"><paramref name="values" /> cannot be <see langword="null" /></exception>
		public bool Match(IRouter route, RouteKey key, IRouteValuesReadOnly values)
		{
			if (key.IsEmpty) throw new ArgumentNullException("name");
			if (route == null) throw new ArgumentNullException("route");
			if (values == null) throw new ArgumentNullException("values");

			// An absent key passes without calling the inner constraint; a present key, even an
			// empty one, must satisfy it.
			return !values.Has(key) || constraint.Match(route, key, values);
		}
	}
}

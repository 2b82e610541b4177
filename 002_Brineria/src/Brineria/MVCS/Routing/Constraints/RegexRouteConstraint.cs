using System;
using System.Text.RegularExpressions;

using BRARIMEX.Runtime.Serialization;

namespace Brineria.MVCS.Routing.Constraints
{
	/// <summary>
	/// Matches when the route value's text matches the regex.
	/// </summary>
	public class RegexRouteConstraint : IRouteConstraint
	{
		public readonly Regex regex;

		public RegexRouteConstraint(Regex regex)
		{
			if (regex == null)
			{
				throw new ArgumentNullException("regex");
			}

			this.regex = regex;
		}

		public RegexRouteConstraint(string pattern)
		{
			if (pattern == null)
			{
				throw new ArgumentNullException("regexPattern");
			}

			// Patterns given as strings match case-insensitively and culture-invariantly; a
			// supplied Regex keeps its own options.
			regex = new Regex(pattern, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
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

			PackValue value;
			if (!values.Get(key, out value))
			{
				return false;
			}

			if (value.IsEmpty)
			{
				return false;
			}

			// Non-text values yield null here and fail the constraint instead of being converted.
			string text = value.AsText();
			if (text == null)
			{
				// Value wasn't a string
				return false;
			}

			return regex.IsMatch(text);
		}
	}
}

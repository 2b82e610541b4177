using System;
using UnityEngine;





namespace BRARIMEX {
	/// <summary>
	/// Attribute used to make a float or int variable in a script be restricted to a specific minimum and maximum values.
	/// </summary>
	public class MinMaxRangeAttribute : PropertyAttribute {
		public readonly float min;
		public readonly float max;

		/// <summary>
		/// No check is made that min is at most max, so callers must pass them in order.
		/// </summary>
		public MinMaxRangeAttribute(float min, float max) {
			this.min = min;
			this.max = max;
		}
	}
}

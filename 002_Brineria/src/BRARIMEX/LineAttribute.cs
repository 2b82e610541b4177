/*
 * Inspector property attribute that carries one float, space, which defaults to 20.
 */
using UnityEngine;





namespace BRARIMEX {
	public class LineAttribute : PropertyAttribute {
		public readonly float space;

		public LineAttribute(float space = 20) {
			this.space = space;
		}
	}
}

/*
 * Type and name to look up; ToString prints the type, then the name in quotes.
 */
using System;

namespace BRARIMEX.ServiceLocation {
	public struct ServiceQuery {
		public Type type;
		public string name;

		public override string ToString() {
			return string.Format("{0} \"{1}\"", type, name);
		}
	}
}

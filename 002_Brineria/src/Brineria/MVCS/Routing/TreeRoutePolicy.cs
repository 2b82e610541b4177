/*
 * Tree route matching policy, first match or every match; values start at 1.
 */
using System;

using Brineria;

using BRARIMEX;



using NameKey32 = BRARIMEX.NameKey32;

using Char = System.Char;

namespace Brineria.MVCS.Routing
{
	public enum TreeRoutePolicy
	{
		FirstMatch = 1,

		EveryMatch = 2,
	};
}

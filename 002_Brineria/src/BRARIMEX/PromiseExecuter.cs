/*
 * Work function given a resolve callback and a reject callback that takes a reason.
 */
using System;

namespace BRARIMEX
{
	public delegate void PromiseExecuter(Action resolve, Action<object> reject);
}

/*
 * Same shape as PromiseExecuter, except that resolve takes the T value.
 */
using System;

namespace BRARIMEX
{
	public delegate void PromiseExecuter<T>(Action<T> resolve, Action<object> reject);
}

/*
 * Disposable handle with no members beyond Dispose.
 */
using System;

namespace BRARIMEX.ServiceLocation.Syntax
{
	public interface IBindingDispose : IDisposable
	{
	}
}

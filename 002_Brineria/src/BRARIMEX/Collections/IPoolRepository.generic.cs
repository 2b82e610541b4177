/*
 * Typed, enumerable store of pooled objects; Deposit returns a bool.
 */
using System.Collections.Generic;

namespace BRARIMEX.Collections
{
	public interface IPoolRepository<T> : IEnumerable<T>
	{
		int Count { get; }

		bool Deposit(T value);

		T Withdraw();

		void Clear();
	}
}

/*
 * Untyped store of pooled objects with a count, deposit, withdrawal and clearing.
 */
namespace BRARIMEX.Collections
{
	public interface IPoolRepository
	{
		int Count { get; }

		bool DepositObject(object value);

		object WithdrawObject();

		void Clear();
	}
}

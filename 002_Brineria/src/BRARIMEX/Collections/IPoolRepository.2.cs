namespace BRARIMEX.Collections
{
	public interface IPoolRepository<T>
	{
		int Count { get; }

		bool Deposit(T value);

		T Withdraw();

		void Clear();
	}
}

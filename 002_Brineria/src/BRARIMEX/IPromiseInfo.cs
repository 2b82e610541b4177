/*
 * Read-only promise facts: an integer ID, a PromiseState and the reason.
 */
namespace BRARIMEX
{
	public interface IPromiseInfo
	{
		int ID { get; }

		PromiseState State { get; }

		object Reason { get; }
	}
}

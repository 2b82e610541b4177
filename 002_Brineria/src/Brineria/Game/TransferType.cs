/*
 * Direction of a transfer: putting in or taking out.
 */
namespace Brineria.Game
{
	public enum TransferType
	{
		Deposit,
		Withdraw
	}
}

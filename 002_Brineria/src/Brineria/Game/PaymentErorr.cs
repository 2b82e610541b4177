/*
 * Payment error kinds: undefined, no internet, or service not initialized.
 */
namespace Brineria.Game
{
	public enum PaymentErorr
	{
		Undefined,
		NoInternet,
		ServiceNotInitialized
	}
}

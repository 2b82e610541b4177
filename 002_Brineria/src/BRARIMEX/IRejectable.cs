/*
 * Reject takes an optional reason object, which is null when omitted.
 */
namespace BRARIMEX
{
	public interface IRejectable
	{
		void Reject(object reason = null);
	}
}

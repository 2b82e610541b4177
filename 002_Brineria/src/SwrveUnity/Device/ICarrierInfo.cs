/*
 * Source of carrier details as strings: name, ISO country code and carrier code.
 */
namespace SwrveUnity.Device
{
	public interface ICarrierInfo
	{
		string GetName();

		string GetIsoCountryCode();

		string GetCarrierCode();
	}
}

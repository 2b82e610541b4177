/*
 * Empty interface with no members of its own.
 */
namespace BRARIMEX.Serialization
{
	public interface IXmlSerialzier
	{
	}
}
